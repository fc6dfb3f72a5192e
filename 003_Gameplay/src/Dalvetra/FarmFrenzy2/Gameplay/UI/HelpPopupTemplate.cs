/*
 * Builds a help dialog that points at a given screen rectangle. A full-screen dimmed overlay
 * button holds the text bubble and a pointer arrow. The bubble is a canvas with a localized text
 * block and a gold "tap to continue" label. A binding from the text's measured size to the canvas
 * scale places the bubble beside PopupPosition, and sets the overlay padding and the pointer's
 * flip and margin. A state manager tied to the dialog's visibility enables the overlay and shows
 * the label only after more than one second. Every object created is returned as the list of
 * related disposables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.UI
{
	public class HelpPopupTemplate : GameObjectTemplate<Dialog>
	{
		/// <summary>
		/// Text is copied into the static text template when the dialog is built, so later changes
		/// are not applied to an already built dialog.
		/// </summary>
		private string m_Text;
		/// <summary>
		/// Target rectangle in the 800x480 screen space that the pointer aims at; read each time
		/// the size binding reevaluates.
		/// </summary>
		private Rectangle m_PopupPosition;

		public string Text
		{
			get { return m_Text; }

			set { m_Text = value; }
		}

		public Rectangle PopupPosition
		{
			get { return m_PopupPosition; }

			set { m_PopupPosition = value; }
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "Can't do anything here.")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
			Justification = "Will be disposed later.")]
		protected override IEnumerable<IDisposable> BuildGameObject(Dialog gameObject,
			IInstanceResolver instanceResolver)
		{
			IList<IDisposable> relatedObjects = new List<IDisposable>();

			Button overlay = new ButtonTemplate
			{
				Skin = new SpriteSheetSkin(StringTable.GetString(-144775627), 800, 480)
			}.Build(instanceResolver);
			overlay.Name = StringTable.GetString(-144775678);
			// Stretches the skin sprite across the whole 800x480 screen so any tap outside the
			// bubble still hits the overlay.
			overlay.SkinSprite.Scale = new Vector2(800, 480);
			// Black at half alpha dims the game behind the popup.
			overlay.SkinSprite.Color = new Color(0, 0, 0, 0.5f);
			overlay.LayerDepth = 0.1f;
			overlay.Position = new Vector2(0.0f, 0.0f);
			overlay.LayerId = SpriteLayerId.Dialog;
			// A tap, or Back once released, closes the dialog instead of removing it.
			overlay.Click += (x, y) => gameObject.Close();
			overlay.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
			gameObject.Children.Add(overlay);
			relatedObjects.Add(overlay);

			Canvas canvas = new CanvasTemplate
			{
				Skin = new SpriteSheetSkin(StringTable.GetString(-144773982))
			}.Build<Canvas>(instanceResolver);
			canvas.Name = StringTable.GetString(-144773956);
			canvas.VerticalAlignment = Alignment.Far;
			canvas.HorizontalAlignment = Alignment.Center;
			canvas.LayerDepth = 0.95f;
			relatedObjects.Add(canvas);
			overlay.Children.Add(canvas);

			Label tap = new LabelTemplate {
				Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)))
			}.Build<Label>(instanceResolver);
			tap.Color = Color.Gold;
			tap.Text.Append(Content.GlobalResources.TapToContinue);
			tap.LayerDepth = 1.0f;
			tap.Margin = new Thickness(0, 0, 0, 10);
			// Caps the label's width at 350 so it stays inside the bubble.
			tap.MaxSize = new Vector2(350, float.NaN);
			relatedObjects.Add(tap);
			canvas.Children.Add(tap);

			VerticalStackPanel text = new StaticTextTemplate {
				Text = Text,
				Width = 340,
				Color = Color.White,
				Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)))
			}.Build<VerticalStackPanel>(instanceResolver);
			text.LayerDepth = 0.98f;
			text.Margin = new Thickness(0, 0, 0, 55);
			canvas.Children.Add(text);
			relatedObjects.Add(text);

			Canvas pointer = new CanvasTemplate
			{
				Skin = new SpriteSheetSkin(StringTable.GetString(-144773994))
			}.Build(instanceResolver);
			pointer.Name = StringTable.GetString(-144773897);
			pointer.LayerDepth = 0.97f;
			overlay.Children.Add(pointer);
			relatedObjects.Add(pointer);

			//initial parameters
			TimeSpan elapsed = new TimeSpan(0);
			// Runs whenever the text's actual size changes: it positions the bubble and pointer as
			// a side effect and returns the canvas scale.
			canvas.SetBinding(Control.ScaleProperty, text, Control.ActualSizeProperty,
				size =>
				{
					// Until the text has a valid measured size, the whole overlay stays hidden and
					// the canvas is left at unit scale.
					if (size.IsInvalid())
					{
						overlay.Visibility = false;
						return Vector2.One;
					}
					overlay.Visibility = true;
					// Bubble width is fixed at 370, and its height is the text height plus 60. For
					// example, text 100 high gives (370, 160).
					var textSize = new Vector2(370, size.Y + 60f);
					// Quadrants are tried in order: above-left, above-right, below-right, then
					// below-left as the fallback. Example: Left 500, Top 300, size (370,160) gives
					// 500-370-30=100 and 300-160-30=110, so the bubble is padded to (100,110),
					// above-left of the target.
					if (PopupPosition.Left - textSize.X - 30 >= 0 && 
						PopupPosition.Top - textSize.Y - 30 >= 0)
					{
						pointer.SkinSprite.Effects = SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;
						overlay.Padding = new Thickness(PopupPosition.Left - textSize.X - 30, PopupPosition.Top - textSize.Y - 30);
						pointer.Margin = new Thickness(textSize.X - 30, textSize.Y - 29, 0, 0);
					}
					else if (PopupPosition.Right + textSize.X + 30 <= 800 && 
						PopupPosition.Top - textSize.Y - 30 >= 0)
					{
						pointer.SkinSprite.Effects = SpriteEffects.FlipVertically;
						overlay.Padding = new Thickness(PopupPosition.Right + 30, PopupPosition.Top - textSize.Y - 30);
						pointer.Margin = new Thickness(-16, textSize.Y - 29, 0, 0);
					}
					else if (PopupPosition.Right + textSize.X + 30 <= 800 && 
						PopupPosition.Bottom + textSize.Y + 30 <= 480)
					{
						pointer.SkinSprite.Effects = SpriteEffects.None;
						overlay.Padding = new Thickness(PopupPosition.Right + 30, PopupPosition.Bottom + 30);
						pointer.Margin = new Thickness(-16, -24, 0, 0);
					}
					else
					{
						pointer.SkinSprite.Effects = SpriteEffects.FlipHorizontally;
						overlay.Padding = new Thickness(PopupPosition.Left - textSize.X - 30, PopupPosition.Bottom + 30);
						pointer.Margin = new Thickness(textSize.X - 30, -24, 0, 0);
					}
					// The X scale is constant, and the Y scale follows the bubble height. For
					// example, height 160 gives 160/61 ≈ 2.62.
					return new Vector2(6.25f, textSize.Y / 61f);
				});
			var stateManager = new StateManager<bool>();
			stateManager.RegisterNewStateSequence(true, new LambdaPlayback(()=>{},()=>{}, 
				gameTime =>
				{
					// elapsed is captured by the lambda and accumulates across frames. The
					// controls turn on only once it is strictly over one second.
					if ((elapsed += gameTime.ElapsedGameTime) > new TimeSpan(0,0,0,1))
					{
						overlay.Enabled = true;
						tap.Visibility = true;
					}
					else
						overlay.InvalidateParameters = true;
				})
			);
			// The sequence registered for true runs while the dialog is actually visible.
			stateManager.SetBinding(StateManager<bool>.StateProperty, gameObject, Control.ActualVisibilityProperty);
			gameObject.Functionalities.Add(stateManager);
			relatedObjects.Add(stateManager);
			//deactivate controls
			overlay.Enabled = false;
			tap.Visibility = false;
			return relatedObjects;
		}
	}
}
