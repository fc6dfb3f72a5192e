/*
 * Builds one 417×50 row control for an AnimalItem: an icon for its animal type, a quantity label
 * that follows the item's Quantity through a binding, a fixed sell-price label, a border sprite,
 * "one" and "all" buttons and a bottom filler strip. AnimalItem must be assigned before Build
 * runs, because the icon, quantity and price builders read it during the build and the button
 * handlers read it on each click. Each builder adds its controls to the row's children and to the
 * shared disposable list that BuildGameObject returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
	public class AnimalItemTemplate : GameObjectTemplate<Control>
	{
        private AnimalItem _animalItem;
        /// <summary>
        /// Changing this after Build does not move the quantity binding, which keeps the instance
        /// that was passed to SetBinding at build time.
        /// </summary>
        public AnimalItem AnimalItem
        {
            get { return _animalItem; }
            set { _animalItem = value; }
        }

		[NotNull]
		protected override IEnumerable<IDisposable> BuildGameObject(
			[NotNull] Control gameObject, 
			[NotNull] IInstanceResolver instanceResolver)
		{
			// Every control and the converter created below go into this list, so the caller
			// receives them as this row's disposables.
			var result = new List<IDisposable>();
			gameObject.Size = new Vector2( 417, 50 );

            // Children are added in call order: icon, quantity, price, border, buttons, then the
            // bottom container.
            BuildAnimalIcon( gameObject, instanceResolver, result );

            BuildQuantityLabel( gameObject, instanceResolver, result );

            BuildPriceLabel( gameObject, instanceResolver, result );

            BuildBorder( gameObject, instanceResolver, result );

            BuildButtons( gameObject, instanceResolver, result );

            BuildBackground( gameObject, instanceResolver, result );

			return result;
		}

        private void BuildAnimalIcon( Control gameObject, IInstanceResolver instanceResolver, List<IDisposable> result )
        {
            // The icon is a button built from the animal's icon sprite sheet in its "Off" state
            // and then disabled, so it shows the picture rather than taking input.
            var button = new ButtonTemplate
            {
                Skin = new SpriteSheetSkin( AnimalCatalog.GetProducingProperties( AnimalItem.AnimalType ).IconFileName, "Off" )
            }.Build( instanceResolver );

            button.Enabled = false;
            button.Size = new Vector2( 32, 27 );
            // The first Thickness value grows along the row in build order: icon 15, quantity 75,
            // price 150, border 217, buttons 258 and 337.
            button.Margin = new Thickness( 15, 3 );

            result.Add( button );
            gameObject.Children.Add( button );
        }

        private static void BuildBorder( Control gameObject, IInstanceResolver instanceResolver, List< IDisposable > result )
        {
            var border = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin( "Gui/Depot1ItemBorder" ),
            }.Build( instanceResolver );

            border.Margin = new Thickness( 217, 7 );
            border.Size = new Vector2( 32, 32 );

            result.Add( border );
            gameObject.Children.Add( border );
        }

        private static void BuildBackground( Control gameObject, IInstanceResolver instanceResolver, List< IDisposable > result )
        {
            // An unskinned container named "content", aligned to the end vertically, whose only
            // child is the filler below.
            var border2 = new CanvasTemplate().Build( instanceResolver );
            border2.VerticalAlignment = Alignment.End;
            border2.Name = "content";

            result.Add( border2 );
            gameObject.Children.Add( border2 );

            var list = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin( "Gui/Depot1ItemFiller" ),
            }.Build( instanceResolver );
            list.Name = "Background";
            // Two units tall, so the filler is a thin strip spanning 290 of the row's 417 width.
            list.Size = new Vector2( 290, 2 );

            result.Add( list );
            border2.Children.Add( list );
        }

        private void BuildButtons( Control gameObject, IInstanceResolver instanceResolver, List<IDisposable> result )
        {
            // One template builds both buttons, so they share the 79×44 sprite-sheet skin and the
            // click sound; only margin, label and click handler differ.
            var template = new ButtonTemplate 
	            { 
		            Skin = new SpriteSheetSkin( "Gui/Depot1Button", 79, 44 ),
		            ClickSound = "main_button_02",
	            };

	        var button1 = template.Build( instanceResolver );
	        button1.Margin = new Thickness( 258, 3 );
	        button1.VerticalAlignment = Alignment.Center;
	        button1.HorizontalAlignment = Alignment.Center;

	        // Here the font name goes through LocalizationHelper.Localize, whereas the quantity
	        // and price labels pass "BR_Weiss" directly.
	        var oneButtonLabel = new LabelTemplate { Skin = new FontSkin( LocalizationHelper.Localize( "BR_Weiss" ) ) }.Build( instanceResolver );
	        oneButtonLabel.Text.Append( GlobalResources.One);
	        button1.Click += ButtonSelectOneClick;

	        result.Add( oneButtonLabel );
            button1.Children.Add( oneButtonLabel );

	        result.Add( button1 );
            gameObject.Children.Add( button1 );

	        var button2 = template.Build( instanceResolver );
	        button2.Margin = new Thickness( 337, 3 );
	        button2.VerticalAlignment = Alignment.Center;
	        button2.HorizontalAlignment = Alignment.Center;
			button2.Click += ButtonSelectAllClick;

	        var allButtonLabel = new LabelTemplate { Skin = new FontSkin( LocalizationHelper.Localize( "BR_Weiss" ) ) }.Build( instanceResolver );
	        allButtonLabel.Text.Append( GlobalResources.All );

	        result.Add( allButtonLabel );
            button2.Children.Add( allButtonLabel );

	        result.Add( button2 );
            gameObject.Children.Add( button2 );
        }

        private void BuildQuantityLabel( Control gameObject, IInstanceResolver instanceResolver, List<IDisposable> result )
        {
	        var label1 = new LabelTemplate { Skin = new FontSkin( "BR_Weiss" ) }.Build( instanceResolver );
	        label1.Margin = new Thickness( 75, 10 );
	        // The converter formats each Quantity value through BuildQuantityLabelText; it is
	        // disposable too, so it joins the result list next to the label.
	        var converter = new ValueToStringConverter<int>( BuildQuantityLabelText );
	        label1.SetBinding( Label.TextProperty, AnimalItem, AnimalItem.QuantityProperty, converter );
	        result.Add( converter );
	        result.Add( label1 );
            gameObject.Children.Add( label1 );
        }

        private void BuildPriceLabel( Control gameObject, IInstanceResolver instanceResolver, ICollection< IDisposable > result )
        {
            var priceLabel1 = new LabelTemplate { Skin = new FontSkin( "BR_Weiss" ) }.Build( instanceResolver );

           var animalProperties = AnimalCatalog.GetProducingProperties( AnimalItem.AnimalType );

            priceLabel1.Margin = new Thickness( 150, 10 );
            // The sell price is appended once, with the invariant culture, and is not bound, so
            // the label keeps the price read at build time.
            priceLabel1.Text.Append( animalProperties.SellPrice.ToString( CultureInfo.InvariantCulture ) );

            result.Add( priceLabel1 );
            gameObject.Children.Add( priceLabel1 );
        }

        /// <summary>
        /// Writes a fixed "[ffffff]" prefix and then the number, so a quantity of 12 gives
        /// "[ffffff]12".
        /// </summary>
        private static void BuildQuantityLabelText( ObservableStringBuilder target, int value )
        {
            target.Append( @"[ffffff]" );
            target.Append( value );
        }

        private void ButtonSelectOneClick( object sender, EventArgs e )
        {
            // Both handlers ignore sender and arguments and leave the dispatch logic to the item.
            AnimalItem.DispatchOne();
        }

        private void ButtonSelectAllClick( object sender, EventArgs e )
        {
            AnimalItem.DispatchAll();
        }
	}
}
