/*
 * Builds the airplane depot dialog and supplies converters that tell whether an animal can be
 * bought. The dialog template builds its tree in three passes: background with prices and buttons,
 * then upgrade arrows, then product lists. Each pass adds every control, converter and selector it
 * creates to one shared list, which BuildGameObject returns. Most of what the dialog shows is
 * bound to the AirplaneModel given through SetAirplaneModel, and the build code dereferences that
 * model, so it must be set before building. CanBuyConverterFactory gives all its converters the
 * same price list and animal collection, and binds each converter's money to the AnimalButtons
 * instance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

#endregion

/// <summary>
///   Creates converters which tell whether an animal can be bought.
/// </summary>
internal sealed class CanBuyConverterFactory
{
    #region Fields

    [NotNull] private readonly ObservableCollection<AnimalType> availableAnimals;
    [NotNull] private readonly AnimalButtons buttons;
    [NotNull] private readonly Dictionary<AnimalType, int> pricelist;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Stores the references as passed, so every converter created later shares these same
    /// dictionary, collection and buttons instances.
    /// </summary>
    public CanBuyConverterFactory(
        [NotNull] Dictionary<AnimalType, int> pricelist, [NotNull] ObservableCollection<AnimalType> animals,
        [NotNull] AnimalButtons buttons)
    {
        this.buttons = buttons;
        this.availableAnimals = animals;
        this.pricelist = pricelist;
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Each call returns a new converter for one animal type. Its Money property is bound to
    /// AnimalButtons.MoneyProperty on the factory's buttons instance. The converter is not added to
    /// any disposal list here, so the caller owns it.
    /// </summary>
    [NotNull]
    public CanBuyConverter CreateCanBuyConverter(AnimalType animalType)
    {
        var converter =
            new CanBuyConverter
                {
                    Pricelist = this.pricelist,
                    AnimalType = animalType,
                    AvailableAnimals = this.availableAnimals
                };
        converter.SetBinding(CanBuyConverter.MoneyProperty, this.buttons, AnimalButtons.MoneyProperty);
        return converter;
    }

    #endregion
}

/// <summary>
///   Represents a template for building the airplane depot <see cref = "Dialog" /> game object.
/// </summary>
internal sealed class AirplaneDepotDialogTemplate : GameObjectTemplate<Dialog>
{
    #region Fields

    /// <summary>
    /// Null until SetAirplaneModel is called. Every build method reads it through GetAirplaneModel.
    /// </summary>
    private AirplaneModel airplaneModel;

    #endregion

    #region Public Methods and Operators

    /// <summary>
    ///   Gets a model of the airplane depot.
    /// </summary>
    public AirplaneModel GetAirplaneModel()
    {
        return this.airplaneModel;
    }

    /// <summary>
    ///   Sets a model of the airplane depot.
    /// </summary>
    public void SetAirplaneModel(AirplaneModel model)
    {
        this.airplaneModel = model;
    }

    #endregion

    #region Methods

    /// <summary>
    ///   Builds a <see cref = "Dialog" /> game object.
    /// </summary>
    /// <param name = "target">Parent game object where created game object will be placed.</param>
    /// <param name = "resolver">The object which allows to resolve and create game objects.</param>
    /// <returns>Created game object.</returns>
    [NotNull]
    protected override IEnumerable<IDisposable> BuildGameObject(
        [NotNull] Dialog target, [NotNull] IInstanceResolver resolver)
    {
        // Children are added to the target in this order: background canvas, arrow canvas, product
        // list, button panel. Every disposable created along the way ends up in this list.
        var list = new List<IDisposable>();
        this.BuildBackground(target, resolver, list);
        this.BuildUpgradeArrows(target, resolver, list);
        this.BuildProductLists(target, resolver, list);
        return list;
    }

    private void BuildBackground(
        [NotNull] Dialog target, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> garbage)
    {
        // A full 800x480 canvas at the dialog origin with layer depth 0.1. The other passes use
        // 0.2 for their panels. The price canvas, the labels and the buttons are children of this
        // canvas.
        var canvas =
            new CanvasTemplate { Skin = new SpriteSheetSkin(@"Backgrounds\plane_depot_background") }.Build
                <Canvas>(resolver);
        canvas.Name = @"backgroundCanvas";
        canvas.Position = new Vector2(0, 0);
        canvas.Size = new Vector2(800, 480);
        canvas.LayerDepth = 0.1f;
        canvas.LayerId = SpriteLayerId.Dialog;

        garbage.Add(canvas);
        target.Children.Add(canvas);

        var priceCanvas = new CanvasTemplate().Build<Canvas>(resolver);
        priceCanvas.Name = @"priceCanvas";
        priceCanvas.Position = new Vector2(78, 420);
        priceCanvas.Size = new Vector2(285, 40);
        priceCanvas.HorizontalAlignment = Alignment.Center;
        priceCanvas.VerticalAlignment = Alignment.Center;
        garbage.Add(priceCanvas);
        canvas.Children.Add(priceCanvas);

        // One template is reused for both labels, so both get the same localized font skin.
        var labelTemplate =
            new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(@"Fonts\NormalText")) };

        var priceLabel = labelTemplate.Build<Label>(resolver);
        priceLabel.Text.Append(GlobalResources.Price);
        priceLabel.Position = new Vector2(115, 30);
        garbage.Add(priceLabel);
        canvas.Children.Add(priceLabel);

        var dispatchLabel = labelTemplate.Build<Label>(resolver);
        dispatchLabel.Text.Append(GlobalResources.Dispatch);
        dispatchLabel.Position = new Vector2(200, 30);
        garbage.Add(dispatchLabel);
        canvas.Children.Add(dispatchLabel);

        var totalPriceLabel =
            new LabelTemplate { Skin = new FontSkin(@"Fonts\ResultsDialogMediumMoneyText") }.Build<Label>(
                resolver);
        // This is only the initial text; the label's Text property is bound to the converter
        // output a few lines below.
        totalPriceLabel.Text.Append("100");
        // Formats the model's integer TotalPrice by appending it to the label's string builder, so
        // a total of 250 becomes "250". The converter goes into the disposal list with the label.
        var totalPriceConverter =
            new ValueToStringConverter<int>((builder, value) => builder.Append(value));
        totalPriceConverter.SetBinding(
            ValueConverterBase<int, ObservableStringBuilder>.InputValueProperty,
            this.GetAirplaneModel(),
            AirplaneModel.TotalPriceProperty);
        totalPriceLabel.SetBinding(
            Label.TextProperty,
            totalPriceConverter,
            ValueConverterBase<int, ObservableStringBuilder>.OutputValueProperty);
        garbage.Add(totalPriceConverter);
        priceCanvas.Children.Add(totalPriceLabel);
        garbage.Add(totalPriceLabel);

        // The background canvas becomes the buttons' parent. The dialog itself is passed along so
        // the cancel handler can close it.
        this.BuildButtons(target, resolver, garbage, canvas);
    }

    private void BuildProductLists(
        [NotNull] GameObject target, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> garbage)
    {
        // Vertical list of product entries at (47, 62), placed directly on the dialog.
        var boxesList = new VerticalStackPanel();
        boxesList.Name = "list";
        boxesList.Position = new Vector2(47, 62);
        boxesList.LayerId = SpriteLayerId.Dialog;
        boxesList.LayerDepth = 0.2f;

        target.Children.Add(boxesList);
        garbage.Add(boxesList);

        {
            // Fills boxesList from the model's AvailableProducts collection. The braces keep the
            // selector variable local to this block.
            var boxSelector = new TemplateSelector<ProductItem>(boxesList, resolver);
            boxSelector.ItemsSource = this.GetAirplaneModel().AvailableProducts;
            garbage.Add(boxSelector);
        }

        // A 354x81 panel at (42, 327) that holds the horizontal row of boxes.
        var buttonPanel =
            new CanvasTemplate().Build<Canvas>(resolver);

        buttonPanel.Position = new Vector2(42, 327);
        buttonPanel.Size = new Vector2(354, 81);
        buttonPanel.LayerId = SpriteLayerId.Dialog;
        buttonPanel.LayerDepth = 0.2f;
        buttonPanel.HorizontalAlignment = Alignment.Center;
        buttonPanel.VerticalAlignment = Alignment.Center;

        garbage.Add(buttonPanel);
        target.Children.Add(buttonPanel);

        var boxPanel = new HorizontalStackPanel();
        boxPanel.Name = "boxList";
        boxPanel.Size = new Vector2(float.NaN, 46);
        boxPanel.Gap = 5;
        buttonPanel.Children.Add(boxPanel);
        garbage.Add(boxPanel);

        {
            // Fills the horizontal boxPanel from the model's Boxes collection, with a 5-unit gap
            // between items.
            var boxesSelector = new TemplateSelector<Box>(boxPanel, resolver);
            boxesSelector.ItemsSource = this.GetAirplaneModel().Boxes;
            garbage.Add(boxesSelector);
        }
    }

    private void BuildUpgradeArrows(
        [NotNull] GameObject target, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> garbage)
    {
        var arrowCanvas = new CanvasTemplate().Build<Canvas>(resolver);
        arrowCanvas.Name = "arrowCanvas";
        arrowCanvas.Position = new Vector2(418, 202);
        arrowCanvas.Size = new Vector2(356, 220);
        arrowCanvas.LayerId = SpriteLayerId.Dialog;
        arrowCanvas.LayerDepth = 0.2f;

        // Creates one arrow for each level from 0 up to and including the applied level. For
        // example, an applied level of 2 gives three arrows. An arrow is visible only when
        // Airplane.CurrentLevel equals its index, so if the current level is above the applied
        // level, no arrow shows.
        for (int i = 0; i <= this.GetAirplaneModel().Airplane.GetAppliedLevel(); i++)
        {
            // Pads the one-based index to three digits with invariant culture, so i = 0 selects
            // the sprite upgradearrow_001.
            string index = (i + 1).ToString("D3", CultureInfo.InvariantCulture);
            var canvasTemplate =
                new CanvasTemplate { Skin = new SpriteSheetSkin(@"FarmRenaissanceCommon\upgradearrow_" + index) };

            var arrow = canvasTemplate.Build<Canvas>(resolver);
            arrow.Size = new Vector2(356, 220);
            // The per-iteration copy matters because the for-loop variable i is shared across
            // iterations. A lambda capturing i directly would see its final value in every arrow.
            int level = i;
            // Maps CurrentLevel to visibility: with CurrentLevel 1, only the arrow with level 1
            // (upgradearrow_002) is visible. The back conversion always yields 0.
            var converter = new LambdaConverter<int, bool>(x => x == level, x => 0);
            garbage.Add(converter);
            converter.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, this.GetAirplaneModel().Airplane, Building.CurrentLevelProperty);
            arrow.SetBinding(Control.VisibilityProperty, converter, ValueConverterBase<int, bool>.OutputValueProperty);
            garbage.Add(arrow);
            arrowCanvas.Children.Add(arrow);
        }

        garbage.Add(arrowCanvas);
        target.Children.Add(arrowCanvas);
    }

    private void BuildButtons(
        [NotNull] Dialog target, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> garbage,
        [NotNull] GameObject canvas)
    {
        // A 99x55 canvas offset by a 500/420 margin that holds only the OK button. Hiding this
        // canvas hides the OK button with it.
        var buttonsCanvasTemplate = new CanvasTemplate();
        var buttonsCanvas = buttonsCanvasTemplate.Build<Canvas>(resolver);
        buttonsCanvas.Size = new Vector2(99, 55);
        buttonsCanvas.Margin = new Thickness(500, 420);

        var buttonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin("Buttons\\white", 110, 55) };

        var okButton = buttonTemplate.Build<Button>(resolver);
        okButton.VerticalAlignment = Alignment.Center;
        okButton.HorizontalAlignment = Alignment.Center;

        // The OK button is visible only while the airplane's state is Idle.
        var okEnabledCondition =
            new LambdaConverter<BuildingState, bool>(
                state => state == BuildingState.Idle, null);
        okEnabledCondition.SetBinding(ValueConverterBase<BuildingState, bool>.InputValueProperty, this.GetAirplaneModel().Airplane, Building.StateProperty);

        okButton.SetBinding(
            Control.VisibilityProperty, okEnabledCondition, ValueConverterBase<BuildingState, bool>.OutputValueProperty);

        garbage.Add(okEnabledCondition);

        // The whole buttons canvas is hidden while TotalPrice is 0. Together with the Idle check,
        // OK shows only when the total is nonzero and the airplane is idle.
        var okAirplaneCondition =
            new LambdaConverter<int, bool>(l => l != 0, null);
        okAirplaneCondition.SetBinding(
            ValueConverterBase<int, bool>.InputValueProperty,
            this.GetAirplaneModel(),
            AirplaneModel.TotalPriceProperty);

        buttonsCanvas.SetBinding(
            Control.VisibilityProperty,
            okAirplaneCondition,
            ValueConverterBase<int, bool>.OutputValueProperty);

        garbage.Add(okAirplaneCondition);
        garbage.Add(buttonsCanvas);
        garbage.Add(okButton);

        buttonsCanvas.Children.Add(okButton);
        canvas.Children.Add(buttonsCanvas);

        // The click sound is set between the two Build calls, so the cancel button is the one
        // built after it.
        buttonTemplate.ClickSound = @"UI\ok_click_21";

        var cancelButton = buttonTemplate.Build<Button>(resolver);
        cancelButton.Name = "backButton";
        // The cancel button sits directly in the background canvas, not in buttonsCanvas, so the
        // zero-total rule does not hide it.
        cancelButton.Margin = new Thickness(650, 420);
        cancelButton.VerticalAlignment = Alignment.Center;
        cancelButton.HorizontalAlignment = Alignment.Center;

        garbage.Add(cancelButton);
        canvas.Children.Add(cancelButton);

        var labelTemplate =
            new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(@"Fonts\NormalText")) };

        var okButtonLabel = labelTemplate.Build<Label>(resolver);
        okButtonLabel.Text.Append(GlobalResources.OK);
        // Caps each label at 90 units wide; only the width is constrained.
        okButtonLabel.MaxSize = new Vector2(90.0f, float.NaN);

        var backButtonLabel = labelTemplate.Build<Label>(resolver);
        backButtonLabel.Text.Append(GlobalResources.Cancel);
        backButtonLabel.MaxSize = new Vector2(90.0f, float.NaN);

        garbage.Add(okButtonLabel);
        garbage.Add(backButtonLabel);
        okButton.Children.Add(okButtonLabel);
        cancelButton.Children.Add(backButtonLabel);

        // OK only marks the airplane active. Nothing in this handler closes the dialog.
        okButton.Click += (s, e) => this.GetAirplaneModel().Airplane.Active = true;

        // Lets a gamepad Back key press act as a cancel. Cancel closes the dialog passed into
        // BuildButtons.
        cancelButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
        cancelButton.Click += (t, e) => target.Close();
    }

    #endregion
}
