/*
 * Builds the on-screen panel for a money goal. It adds an icon sprite and two number labels
 * showing the current and target amounts, plus a fixed "complete" label. Each label is kept
 * horizontally centred on the x = 778 column by a converter that recalculates its position from
 * its measured text size. The goal's IsComplete value drives visibility, showing either the
 * numbers or the complete label, never both at once. Every converter, sprite and label created
 * here goes into the returned list so the caller can dispose them together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
  public class MoneyGoalTemplate : GoalTemplate
  {
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
    {
      // Collects each sprite, label and converter built below, since each holds bindings or
      // resources that must be disposed with the goal panel.
      var disposables = new List<IDisposable>();

      // Construct children controls.
      var contentService = instanceResolver.Resolve<IContentService>();

      var goalIconSpriteSheet = contentService.Load<SpriteSheet>(this.LevelGoal.GoalIconName);
      var goalIconSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(goalIconSpriteSheet);
      // First throws InvalidOperationException if the loaded sprite sheet has no state with an
      // empty name.
      goalIconSprite.CurrentState = goalIconSprite.States.First(state => state.Name == string.Empty);

      goalIconSprite.LayerId = SpriteLayerId.UI;

      // This works out to 778 minus half the scaled frame width. For example, a 40-pixel frame at
      // scale 1 gives 664 - 20 + 114 = 758. It is the same 778 column the labels below centre on.
      var x = (664 - goalIconSprite.CurrentState.FrameWidth * goalIconSprite.CurrentState.Scale.X / 2) + 114;
      goalIconSprite.Position = new Vector2(x, 403);

      goalIconSprite.LayerDepth = 1;
      gameObject.Functionalities.Add(goalIconSprite);

      disposables.Add(goalIconSprite);

      var labelTemplate = new LabelTemplate
      {
        Skin = new FontSkin(@"ButtonsNumbersFont")
      };

      // common label properties
      var moneyAmountLabel = labelTemplate.Build<Label>(instanceResolver);
      moneyAmountLabel.Color = new Color(254, 255, 164);
      moneyAmountLabel.AutoSize = true;
      moneyAmountLabel.LayerId = SpriteLayerId.UI;
      moneyAmountLabel.LayerDepth = 1;

      // The converter is bound to CurrentAmountProperty, so the label's text is rebuilt through
      // MoneyToStringConverter each time the goal's current amount changes.
      var moneyAmountToStringConverter = new LambdaConverter<int, ObservableStringBuilder>(MoneyToStringConverter.ConvertMoneyAmountToStringBuilder, null);
      moneyAmountToStringConverter.SetBinding(ValueConverterBase<int, ObservableStringBuilder>.InputValueProperty, this.LevelGoal, LevelGoal.CurrentAmountProperty);
      moneyAmountLabel.SetBinding(Label.TextProperty, moneyAmountToStringConverter, ValueConverterBase<int, ObservableStringBuilder>.OutputValueProperty);
      disposables.Add(moneyAmountToStringConverter);

      // The converter re-runs whenever the label's TextSize changes, keeping the text centred as
      // the number grows. For example, text 30 pixels wide lands at x = 763, y = 413.
      var moneyAmountPositionConverter = new LambdaConverter<Vector2, Vector2>(textSize => new Vector2(778 - textSize.X / 2, 413), null);
      moneyAmountPositionConverter.SetBinding(ValueConverterBase<Vector2, Vector2>.InputValueProperty, moneyAmountLabel, Label.TextSizeProperty);
      moneyAmountLabel.SetBinding(Control.PositionProperty, moneyAmountPositionConverter, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);
      disposables.Add(moneyAmountPositionConverter);

      gameObject.Children.Add(moneyAmountLabel);
      disposables.Add(moneyAmountLabel);

      // goal amount label
      var moneyCompleteAmountLabel = labelTemplate.Build<Label>(instanceResolver);
      moneyCompleteAmountLabel.Color = new Color(254, 255, 164);
      moneyCompleteAmountLabel.AutoSize = true;
      moneyCompleteAmountLabel.LayerId = SpriteLayerId.UI;
      moneyCompleteAmountLabel.LayerDepth = 1;

      var moneyCompleteAmountToStringConverter = new LambdaConverter<int, ObservableStringBuilder>(MoneyToStringConverter.ConvertMoneyAmountToStringBuilder, null);
      // This label follows AmountProperty, the target, rather than the current amount. It sits at
      // y = 426, just below the current amount at y = 413.
      moneyCompleteAmountToStringConverter.SetBinding(ValueConverterBase<int, ObservableStringBuilder>.InputValueProperty, this.LevelGoal, LevelGoal.AmountProperty);
      moneyCompleteAmountLabel.SetBinding(Label.TextProperty, moneyCompleteAmountToStringConverter, ValueConverterBase<int, ObservableStringBuilder>.OutputValueProperty);
      disposables.Add(moneyCompleteAmountToStringConverter);

      var moneyCompleteAmountPositionConverter = new LambdaConverter<Vector2, Vector2>(textSize => new Vector2(778 - textSize.X / 2, 426), null);
      moneyCompleteAmountPositionConverter.SetBinding(ValueConverterBase<Vector2, Vector2>.InputValueProperty, moneyCompleteAmountLabel, Label.TextSizeProperty);
      moneyCompleteAmountLabel.SetBinding(Control.PositionProperty, moneyCompleteAmountPositionConverter, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);
      disposables.Add(moneyCompleteAmountPositionConverter);

      gameObject.Children.Add(moneyCompleteAmountLabel);
      disposables.Add(moneyCompleteAmountLabel);

      // label shown when the goal is complete
      var completeLabel = labelTemplate.Build<Label>(instanceResolver);
      completeLabel.Color = new Color(254, 255, 164);
      completeLabel.AutoSize = true;
      completeLabel.LayerId = SpriteLayerId.UI;
      completeLabel.LayerDepth = 1;

      // The text is appended once and never bound, so only the position converter below reacts to
      // its size.
      completeLabel.Text.Append(Content.GlobalResources.MoneyComplete);
      // Starts hidden until the IsComplete binding further down takes over visibility.
      completeLabel.Visibility = false;

      var completeLabelPositionConverter = new LambdaConverter<Vector2, Vector2>(textSize => new Vector2(778 - textSize.X / 2, 424), null);
      completeLabelPositionConverter.SetBinding(ValueConverterBase<Vector2, Vector2>.InputValueProperty, completeLabel, Label.TextSizeProperty);
      completeLabel.SetBinding(Control.PositionProperty, completeLabelPositionConverter, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);
      disposables.Add(completeLabelPositionConverter);

      gameObject.Children.Add(completeLabel);
      disposables.Add(completeLabel);

      completeLabel.SetBinding(Control.VisibilityProperty, this.LevelGoal, LevelGoal.IsCompleteProperty);

      // Inverts IsComplete so both number labels hide exactly when the complete label shows.
      var numbersVisibilityConverter = new LambdaConverter<bool, bool>(isComplete => !isComplete, null);
      numbersVisibilityConverter.SetBinding(ValueConverterBase<bool, bool>.InputValueProperty, this.LevelGoal, LevelGoal.IsCompleteProperty);
      moneyAmountLabel.SetBinding(Control.VisibilityProperty, numbersVisibilityConverter, ValueConverterBase<bool, bool>.OutputValueProperty);
      moneyCompleteAmountLabel.SetBinding(Control.VisibilityProperty, numbersVisibilityConverter, ValueConverterBase<bool, bool>.OutputValueProperty);
      disposables.Add(numbersVisibilityConverter);

      // Passes the disposables list so the goal's sound objects are released along with everything
      // built above.
      AddSound(gameObject, instanceResolver, this.LevelGoal, contentService, disposables);

      return disposables;
    }
  }
}
