/*
 * Builds the clickable view of one Box: a scaled button at the box's position, an icon of its
 * product or animal centred on that button, and a vertical progress bar bound to the box's Value
 * and MaximumValue. Box must be set before Build. Each click reads it again and calls Box.DoEmpty,
 * so EmptyMe subscribers do the emptying.
 */
using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
	public class BoxTemplate : GameObjectTemplate<Control>
	{
        private Box _box;
        public Box Box
        {
            get { return _box; }
            set { _box = value; }
        }

		protected override IEnumerable<IDisposable> BuildGameObject( 
			[NotNull]Control gameObject, 
			[NotNull] IInstanceResolver instanceResolver )
		{
			var result = new List<IDisposable>();

			gameObject.Position = Box.BoxPosition; 

			var button = new ButtonTemplate
            {
                Skin = new SpriteSheetSkin( "Gui/FieldButtons" ),
                ClickSound = "main_button_02",
            }.Build( instanceResolver );
			button.Size = new Vector2( 39, 35 );
			button.Scale = new Vector2( 1.37f, 1.37f );
			result.Add( button );
			gameObject.Children.Add( button );

			// IsProduct decides which catalogue supplies the picture; the type property for the
			// other kind is not read.
			var boxImageName = Box.IsProduct
				? ProductDescriptions.GetProductProperties( Box.ProductType ).SpriteSheetFileName
				: AnimalCatalog.GetProducingProperties( Box.AnimalType ).IconFileName;

			var image = new CanvasTemplate
			{
				Skin = new SpriteSheetSkin( boxImageName, "Off" )
			}.Build( instanceResolver );
			image.Name = boxImageName;
			image.Size = new Vector2( 39, 35 );
			image.Scale = new Vector2( 0.9f, 0.9f );
			// Centres the 0.9-scaled frame in a 50×47 area, so a 40×36 frame at sprite scale 1
			// gives left (50 − 36) / 2 = 7 and top (47 − 32.4) / 2 = 7.3.
			image.Margin = new Thickness(
				( 50 - 0.9f * image.SkinSprite.CurrentState.Scale.X * image.SkinSprite.CurrentState.FrameWidth ) / 2,
				( 47 - 0.9f * image.SkinSprite.CurrentState.Scale.Y * image.SkinSprite.CurrentState.FrameHeight ) / 2,
				0, 0 );

			result.Add( image );
			button.Children.Add( image );

			button.Click += ButtonClick;

			var progressBar = new ProgressBarTemplate
			{
				Skin = new SpriteSheetSkin( "Gui/FieldProgressBar" ),
			}.Build< ProgressBar >( instanceResolver );
			progressBar.IsVertical = true;
			progressBar.Scale = new Vector2( 1.37f, 1f );
			progressBar.Margin = new Thickness( 48, 0 );
			// Both bindings use the Box held at build time, so the bar shows Value against
			// MaximumValue as they change.
			progressBar.SetBinding( ProgressBar.MaximumProgressValueProperty, Box, Depot.Box.MaximumValueProperty );
			progressBar.SetBinding( ProgressBar.ProgressProperty, Box, Depot.Box.ValueProperty );

			result.Add( progressBar );
			button.Children.Add( progressBar );

			return result;
		}

		private void ButtonClick( object sender, EventArgs e )
		{
			Box.DoEmpty(); 
		}
	}
}
