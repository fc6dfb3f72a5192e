/*
 * Builds the status bar HUD as nested canvases: a full-screen container holds a rounded canvas,
 * which holds an inner canvas with the pause button and money label. The money label's text is
 * bound through a converter to StatusBar.Money, so it updates whenever that property changes. The
 * template also subscribes to the level's money Fail event to show an instruction. Both StatusBar
 * and GameLevel must be assigned before building, because they are dereferenced during the build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
  public class StatusBarTemplate : GameObjectTemplate<Control>
  {
    /// <summary>
    /// Binding source for the money label; it is read during BuildGameObject.
    /// </summary>
    public StatusBar StatusBar { get; set; }
    /// <summary>
    /// Its Money.Fail event is subscribed during the build, and OnMoneyFail later calls back into
    /// it.
    /// </summary>
    public GameLevel GameLevel { get; set; }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "As designed.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject,
                                                 IInstanceResolver instanceResolver)
    {
      var disposables = new List<IDisposable>();
      
      // container for child controls
      var container = new CanvasTemplate().Build<Canvas>(instanceResolver);
      container.Name = "container";
      container.Position = new Vector2(0, 0);
      container.Size = new Vector2(800, 480);
      container.LayerDepth = 0;
      container.LayerId = SpriteLayerId.UI;
      container.HorizontalAlignment = Alignment.Right;

      // rounded rectangle container
      var roundedCanvas = new CanvasTemplate().Build<Canvas>(instanceResolver);
      roundedCanvas.Name = "roundedCanvas";
      roundedCanvas.Size = new Vector2(280, 82);

      // container for all controls
      var innerContainer = new CanvasTemplate().Build<Canvas>(instanceResolver);
      innerContainer.Name = "innerContainer";
      innerContainer.Margin = new Thickness(16, 12);
      innerContainer.Size = new Vector2(71, 58);
      innerContainer.HorizontalAlignment = Alignment.Center;

      // pause button
      var clickPlaybacks = (IEnumerable<IPlayback>)null;
      var pauseButtonSkin = new CYVEREX.Framework.UI.Skins.SpriteSheetSkin(@"pause_button");
      var pauseButtonTemplate = new ButtonTemplate
      {
        Skin = pauseButtonSkin, ClickPlaybacks = clickPlaybacks
      };
      var pauseButton = pauseButtonTemplate.Build<Button>(instanceResolver);
      pauseButton.Name = "PauseButton";
      pauseButton.Margin = new Thickness(0, 0);
      pauseButton.Size = new Vector2(250, 70);
      pauseButton.Position = new Vector2(551, 12);

      // money label
      var moneyLabelTemplate = new LabelTemplate();
      var fontSkin = new FontSkin("MoneyLabelFont");
      moneyLabelTemplate.Skin = fontSkin;

      var moneyLabel = moneyLabelTemplate.Build<Label>(instanceResolver);
      moneyLabel.Name = "Money";
      // Starts the label empty; the money binding below supplies the digits.
      moneyLabel.Text.Append(string.Empty);
      moneyLabel.Margin = new Thickness(0, 33);
      moneyLabel.Color = Color.Yellow;
      moneyLabel.AutoSize = true;

      // Only the objects built here are added to the list. Children are attached innermost first:
      // button and label go into innerContainer, then roundedCanvas, then container.
      disposables.Add(container);
      disposables.Add(roundedCanvas);
      disposables.Add(innerContainer);
      disposables.Add(pauseButton);
      disposables.Add(moneyLabel);
      innerContainer.Children.Add(pauseButton);
      innerContainer.Children.Add(moneyLabel);
      roundedCanvas.Children.Add(innerContainer);
      container.Children.Add(roundedCanvas);
      
      gameObject.Children.Add(container);

      // bind the money label to the status bar
      var moneyConverter = new ValueToStringConverter<int>((observableStringBuilder, money) => observableStringBuilder.Append(money));
      moneyConverter.SetBinding(ValueConverterBase<int, ObservableStringBuilder>.InputValueProperty, StatusBar, StatusBar.MoneyProperty);
      moneyLabel.SetBinding(Label.TextProperty, moneyConverter, ValueConverterBase<int, ObservableStringBuilder>.OutputValueProperty);
      disposables.Add(moneyConverter);
      
      // Each money failure raised by the level now calls OnMoneyFail.
      GameLevel.Money.Fail += OnMoneyFail;

      return disposables;
    }

    private void OnMoneyFail(object sender, EventArgs e)
    {
      // Shows the level's instruction at (551, 100), under the pause button at y = 12. Flipping on
      // both axes draws the sprite turned by 180 degrees.
      GameLevel.ExplainInstruction(new Vector2(551, 100), SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);
    }

  }
}
