/*
 * Builds the depot dialog's controls from a DepotModel. The pieces are a truck picture whose level
 * images follow the car's current level, a page and frame with Price and Dispatch captions, two
 * scrolling lists (animals and products) switched by a pair of tabs, OK and Cancel buttons, and a
 * running total. The model must be set through SetDepotModel before BuildGameObject runs, since
 * every builder reads vw while creating bindings. Every control, template selector and converter
 * made here is added to one shared list that BuildGameObject returns. Each control is attached
 * under the dialog, under the frame canvas, or under another control.
 */
using System.Collections.Generic;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level.Depot;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

internal sealed class DepotDialog : GameObjectTemplate<Dialog>
{
    /// <summary>
    /// Stays null until SetDepotModel is called. The Show handler reads this field each time the
    /// dialog is shown. Bindings made during the build keep the model that was current at build
    /// time.
    /// </summary>
    DepotModel vw;

    public DepotModel GetDepotModel()
    {
        return vw;
    }

    public void SetDepotModel(DepotModel value)
    {
        vw = value;
    }

    [NotNull]
    protected override IEnumerable<System.IDisposable> BuildGameObject(Dialog parent, IInstanceResolver resolver)
    {
        // The handler runs on every Show, not only on the first one, so goods are refreshed from
        // the model each time the dialog opens.
        parent.Show += (sender, e) => vw.UpdateGoods();

        var comps = new List<System.IDisposable>();

        // The helpers run in this order, so the car, page, frame, animals list and goods list
        // become the dialog's children in that sequence. The two tabs are added after them.
        BuildCar(parent, resolver, comps);

        BuildPage(parent, resolver, comps);

        // The animals list starts hidden and the goods list visible. This matches the initial tab
        // state set below.
        var animalsGroup = CreateAnimalsGroup(parent, resolver, comps);
        animalsGroup.Visibility = false;

        var goodsGroup = CreateGoodsGroup(parent, resolver, comps);


        // Both tabs use the same sprite sheet with 400x70 frames. With positions (0,0) and (400,0)
        // they sit side by side across 800 pixels, the width of the frame canvas.
        var groupSelector = new ToggleTemplate
        {
            Skin = new SpriteSheetSkin(GlobalResources.Depot_FrameToggle, 400, 70),
            ClickSound = GlobalResources.ButtonClick,
            PlayClickSoundOnlyWhenChecked = true
        }.Build<Toggle>(resolver);
        groupSelector.Name = "GroupToggle";
        groupSelector.Position = new Vector2(0, 0);
        groupSelector.LayerDepth = 0.6f;
        groupSelector.LayerId = SpriteLayerId.Dialog;
        groupSelector.VerticalAlignment = Alignment.Center;
        groupSelector.HorizontalAlignment = Alignment.Center;
        // This tab carries the Goods caption and starts checked and disabled, as the goods list is
        // shown first. A click on either tab shows the list its caption names, checks and disables
        // that tab and frees the other one.
        groupSelector.Toggled = true;
        groupSelector.Enabled = false;
        groupSelector.AllowDragClick = false;

        // One label template serves both tab captions. Each Build call returns a separate label.
        var animalsToggleTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(GlobalResources.Depot_TextFont)) };


        var animalsLabel = animalsToggleTemplate.Build<Label>(resolver);
        animalsLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Goods);

        var productToggle = new ToggleTemplate
        {
            Skin = new SpriteSheetSkin(GlobalResources.Depot_FrameToggle, 400, 70),
            ClickSound = GlobalResources.ButtonClick,
            PlayClickSoundOnlyWhenChecked = true
        }.Build<Toggle>(resolver);
        productToggle.Name = "ProductToggle";
        productToggle.Position = new Vector2(400, 0);
        productToggle.Size = new Vector2(400, 70);
        productToggle.LayerDepth = 0.6f;
        productToggle.LayerId = SpriteLayerId.Dialog;
        productToggle.VerticalAlignment = Alignment.Center;
        productToggle.HorizontalAlignment = Alignment.Center;
        productToggle.Toggled = false;
        productToggle.AllowDragClick = false;

        // In the chained assignment, productToggle.Toggled is set to false first, then
        // groupSelector.Enabled takes that same false.
        groupSelector.Click += (sender, args) =>
            {
                animalsGroup.Visibility = false;
                goodsGroup.Visibility = true;
                groupSelector.Enabled = productToggle.Toggled = false;
                productToggle.Enabled = true;
            };

        // This mirrors the handler above with the roles swapped.
        productToggle.Click += (sender, args) =>
            {
                animalsGroup.Visibility = true;
                goodsGroup.Visibility = false;
                productToggle.Enabled = groupSelector.Toggled = false;
                groupSelector.Enabled = true;
            };

        // Despite its name, this label gets the Animals caption and is placed on productToggle,
        // the tab that reveals the animals list.
        var goodsToggleLabel = animalsToggleTemplate.Build<Label>(resolver);
        goodsToggleLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Animals);

        #region dispose

        // Each control goes into comps and is then attached. The caption label becomes a child of
        // its tab, and the tab a child of the dialog.
        comps.Add(groupSelector);
        comps.Add(animalsLabel);
        groupSelector.Children.Add(animalsLabel);
        parent.Children.Add(groupSelector);

        comps.Add(productToggle);
        comps.Add(goodsToggleLabel);
        productToggle.Children.Add(goodsToggleLabel);
        parent.Children.Add(productToggle);
        #endregion dispose

        // The list holds every disposable made by this method and its helpers, so the caller can
        // release them together.
        return comps;
    }

    /// <summary>
    /// The scroll occupies the same rectangle as the page from BuildPage, (23,108) sized 417x290,
    /// with layer depth 0.2 against the page's 0.1. Its content size is bound to the stack panel's
    /// actual size, so the scroll range follows the panel as the TemplateSelector fills it from
    /// vw.Animals.
    /// </summary>
    [NotNull]
    Control CreateAnimalsGroup(Dialog parent, IInstanceResolver resolver, ICollection<System.IDisposable> comps)
    {
        var scroll = new Scroll
            {
                Name = "AnimalsScroll",
                Position = new Vector2(23, 108),
                Size = new Vector2(417, 290),
                LayerDepth = 0.2f,
                LayerId = SpriteLayerId.Dialog
            };
        var panel = new VerticalStackPanel { Name = "Spacer00" };
        scroll.SetBinding(Scroll.ContentSizeProperty, panel, Control.ActualSizeProperty);
        var animalitems = new TemplateSelector<AnimalItem>(panel, resolver)
            {
                ItemsSource = vw.Animals,
            };

        comps.Add(animalitems);
        comps.Add(panel);
        scroll.Children.Add(panel);
        comps.Add(scroll);
        parent.Children.Add(scroll);
        return scroll;
    }

    /// <summary>
    /// The car canvas is placed at (430,65), sized 269x277, centred horizontally and aligned to the
    /// far edge vertically. It holds one image per car level plus the boxes.
    /// </summary>
    void BuildCar(Dialog parent, IInstanceResolver resolver, ICollection<System.IDisposable> comps)
    {
        var car = new CanvasTemplate().Build<Canvas>(resolver);
        car.Name = StringTable.GetString(-144772610);
        car.Position = new Vector2(430, 65);
        car.Size = new Vector2(269, 277);
        car.LayerDepth = 0.6f;
        car.LayerId = SpriteLayerId.Dialog;
        car.HorizontalAlignment = Alignment.Center;
        car.VerticalAlignment = Alignment.Far;

        // The loop runs from level 0 up to the applied level inclusive. For an applied level of 2
        // it makes three images, whose sprite names end in 1, 2 and 3, since the suffix is i + 1
        // formatted with the string table's format.
        for (int i = 0; i <= vw.Car.GetAppliedLevel(); i++)
        {
            // A C# for loop shares one variable across iterations. Each converter lambda therefore
            // needs this per-iteration copy; capturing i directly would compare against the loop's
            // final value.
            var index = i;
            var suffix = (i + 1).ToString(StringTable.GetString(-144771855), CultureInfo.InvariantCulture);
            var levelImage = new CanvasTemplate
                {
                    Skin = new SpriteSheetSkin(StringTable.GetString(-144772658) + suffix),
                }.Build<Canvas>(resolver);
            levelImage.Position = new Vector2(430, 65);
            levelImage.Scale = new Vector2(1.37f, 1.37f);
            levelImage.Size = new Vector2(269, 257);

            // An image is visible only while the car's CurrentLevel equals its index, so at most
            // one level image shows. With CurrentLevel 1, only the second image, suffix 2, is
            // visible.
            var levelConverter = new LambdaConverter<int, bool>(level => level == index, visible => 0);
            comps.Add(levelConverter);
            levelConverter.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, vw.Car, Building.CurrentLevelProperty);
            levelImage.SetBinding(Control.VisibilityProperty, levelConverter, ValueConverterBase<int, bool>.OutputValueProperty);
            comps.Add(levelImage);
            car.Children.Add(levelImage);
        }

        // The car canvas is the TemplateSelector's panel, so the Box items from vw.Boxes are
        // placed inside the car, after the level images.
        var boxes = new TemplateSelector<Box>(car, resolver)
            {
                ItemsSource = vw.Boxes,
            };
        comps.Add(boxes);
        comps.Add(car);
        parent.Children.Add(car);
    }

    /// <summary>
    /// The white page (depth 0.1) sits under the lists (depth 0.2). The full 800x480 frame (depth
    /// 0.5) carries the captions and, through BuildButtons, the buttons and the total.
    /// </summary>
    void BuildPage(Dialog parent, IInstanceResolver resolver, ICollection<System.IDisposable> comps)
    {
        var white = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin(GlobalResources.Depot_PageBack),
            }.Build<Canvas>(resolver);
        white.Name = "FRAME";
        white.Position = new Vector2(23, 108);
        white.Size = new Vector2(417, 290);
        white.LayerDepth = 0.1f;
        white.LayerId = SpriteLayerId.Dialog;
        comps.Add(white);
        parent.Children.Add(white);

        var back = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin(GlobalResources.Frame64_Back),
            }.Build<Canvas>(resolver);

        back.Name = "FRAME";
        back.Position = new Vector2(0, 0);
        back.Size = new Vector2(800, 480);
        back.LayerDepth = 0.5f;
        back.LayerId = SpriteLayerId.Dialog;

        var titlelamplTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(GlobalResources.Depot_TextFont)) };

        var priceLabel = titlelamplTemplate.Build<Label>(resolver);
        priceLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Price);
        priceLabel.Position = new Vector2(175, 75);
        // The width is capped at 100 and the height is left as NaN. The same limits apply to the
        // Dispatch caption.
        priceLabel.MaxSize = new Vector2(100, float.NaN);


        var dispatchLabel = titlelamplTemplate.Build<Label>(resolver);
        dispatchLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Dispatch);
        dispatchLabel.Position = new Vector2(310, 75);
        dispatchLabel.MaxSize = new Vector2(100, float.NaN);

        comps.Add(priceLabel);
        comps.Add(dispatchLabel);
        comps.Add(back);
        back.Children.Add(priceLabel);
        back.Children.Add(dispatchLabel);

        parent.Children.Add(back);

        // The frame is passed along so that the buttons and the total become its children.
        BuildButtons(parent, resolver, comps, back);
    }

    /// <summary>
    /// This works like CreateAnimalsGroup, in the same rectangle, but fills the list with
    /// ProductItem entries from vw.Products. It stays visible at start.
    /// </summary>
    [NotNull]
    Control CreateGoodsGroup(Dialog parent, IInstanceResolver resolver, ICollection<System.IDisposable> comps)
    {
        var scroll = new Scroll
            {
                Name = "ProductsScroll",
                Position = new Vector2(23, 108),
                Size = new Vector2(417, 290),
                LayerDepth = 0.2f,
                LayerId = SpriteLayerId.Dialog
            };
        var panel = new VerticalStackPanel { Name = "Spacer00" };
        scroll.SetBinding(Scroll.ContentSizeProperty, panel, Control.ActualSizeProperty);
        var productitems = new TemplateSelector<ProductItem>(panel, resolver)
            {
                ItemsSource = vw.Products,
            };

        comps.Add(productitems);
        comps.Add(panel);
        scroll.Children.Add(panel);
        comps.Add(scroll);
        parent.Children.Add(scroll);
        return scroll;
    }

    /// <summary>
    /// The OK button is wrapped in a 110x55 canvas at margin (290,415). The wrapper's visibility
    /// follows the model's TotalPrice being non-zero, and the button's own visibility follows the
    /// car being in the Idle state.
    /// </summary>
    void BuildButtons(Dialog parent, IInstanceResolver resolver, ICollection<System.IDisposable> comps, Control back)
    {
        var puttToSendButtonTemplate = new CanvasTemplate();
        var puttToSendButton = puttToSendButtonTemplate.Build<Canvas>(resolver);
        puttToSendButton.Size = new Vector2(110, 55);
        puttToSendButton.Margin = new Thickness(290, 415);

        var quitButtonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(GlobalResources.Depot_ButtonPutToCar, 110, 55) };
        var quitButton = quitButtonTemplate.Build<Button>(resolver);
        quitButton.VerticalAlignment = Alignment.Center;
        quitButton.HorizontalAlignment = Alignment.Center;
        quitButton.AllowDragClick = false;

        var buildingStateCoverter = new LambdaConverter<BuildingState, bool>(e => e == BuildingState.Idle);
        buildingStateCoverter.SetBinding(ValueConverterBase<BuildingState, bool>.InputValueProperty, vw.Car, Building.StateProperty);
        quitButton.SetBinding(Control.VisibilityProperty, buildingStateCoverter, ValueConverterBase<BuildingState, bool>.OutputValueProperty);
        comps.Add(buildingStateCoverter);

        var countConverter = new LambdaConverter<int, bool>(e => e != 0);
        countConverter.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, vw, DepotModel.TotalPriceProperty);
        puttToSendButton.SetBinding(Control.VisibilityProperty, countConverter, ValueConverterBase<int, bool>.OutputValueProperty);
        comps.Add(countConverter);

        comps.Add(puttToSendButton);
        comps.Add(quitButton);
        puttToSendButton.Children.Add(quitButton);
        back.Children.Add(puttToSendButton);

        quitButtonTemplate.ClickSound = GlobalResources.ButtonClick;
        // This button is built from the same template as the OK button, so it shares the 110x55
        // sprite sheet. It is placed at margin (410,415), to the right of the OK wrapper.
        var applyButton = quitButtonTemplate.Build<Button>(resolver);
        applyButton.Margin = new Thickness(410, 415);
        applyButton.VerticalAlignment = Alignment.Center;
        applyButton.HorizontalAlignment = Alignment.Center;
        applyButton.AllowDragClick = false;
        comps.Add(applyButton);
        back.Children.Add(applyButton);

        // One label template makes both button captions. A width cap of 90 keeps each caption
        // inside its 110-wide button.
        var yеstButtonTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(GlobalResources.Depot_TextFont)) };


        var yesLabel = yеstButtonTemplate.Build<Label>(resolver);
        yesLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.OK);
        yesLabel.MaxSize = new Vector2(90, float.NaN);
        yesLabel.AutoSize = true;

        var noLabel = yеstButtonTemplate.Build<Label>(resolver);
        noLabel.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Cancel);
        noLabel.MaxSize = new Vector2(90, float.NaN);
        noLabel.AutoSize = true;

        comps.Add(yesLabel);
        comps.Add(noLabel);
        quitButton.Children.Add(yesLabel);
        applyButton.Children.Add(noLabel);


        quitButton.Click += (sender, args) =>
        {
            vw.SellAll();
            parent.Close();
        };
        // The gamepad Back button is bound to the Cancel path, so pressing Back empties the boxes
        // and closes the dialog.
        applyButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

        // The handler named applyButton carries the Cancel label, yet it empties the boxes before
        // closing the dialog. The OK button sends the car with the boxes, then closes it.
        applyButton.Click += (sender, args) =>
        {
            vw.EmptyBoxes();
            parent.Close();
        };
        applyButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

        // The converter appends the integer TotalPrice to the label's text. It is bound to the
        // model below, and its output drives Label.TextProperty.
        var realConverter = new ValueToStringConverter<int>((builder, value) => builder.Append(value));
        var ordersLabelTemplate = new LabelTemplate { Skin = new FontSkin(GlobalResources.Depot_TextFont2) };
        var ordersLabel = ordersLabelTemplate.Build<Label>(resolver);
        ordersLabel.Text.Append("-999");
        ordersLabel.Scale = new Vector2(2, 2);
        // Position is derived from the label's own text size, which centres the text on x = 640. A
        // text width of 60 gives a position of (610,410).
        ordersLabel.SetBinding<Vector2, Vector2>(Control.PositionProperty, ordersLabel, Label.TextSizeProperty,
              e => new Vector2(640 - e.X / 2, 410));
        realConverter.SetBinding(ValueConverterBase<int, ObservableStringBuilder>.InputValueProperty, vw, DepotModel.TotalPriceProperty);

        ordersLabel.SetBinding(Label.TextProperty, realConverter, ValueConverterBase<int, ObservableStringBuilder>.OutputValueProperty);

       // The total label is attached to the frame canvas last, after both buttons.
       comps.Add(ordersLabel);
       back.Children.Add(ordersLabel);
    }
}
