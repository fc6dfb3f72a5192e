/*
 * Holds the state of one depot box: its contents (an animal type, or a product type when IsProduct
 * is true), position, index, and a current and maximum value. Value and MaximumValue are
 * dependency properties that controls can bind to; the rest are plain auto-properties. DoEmpty
 * lets a view request emptying by raising EmptyMe.
 */
using System;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
	public class Box : GameObjectModel
	{
		[UsedImplicitly]
		public static readonly DependencyProperty<int> MaximumValueProperty = 
			DependencyProperty.Register<int>( "MaximumValue", typeof( Box ) );

		[UsedImplicitly]
		public static readonly DependencyProperty<int> ValueProperty = 
			DependencyProperty.Register<int>( "Value", typeof( Box ) );

		// ReSharper disable once InconsistentNaming
		private readonly DependencyPropertyValue<int> _maximumValue;
		// ReSharper disable once InconsistentNaming
		private readonly DependencyPropertyValue<int> _value;

		public event EventHandler EmptyMe;

		public Box()
		{
			_maximumValue = GetDependencyPropertyValue<int>( MaximumValueProperty );
			_value = GetDependencyPropertyValue<int>( ValueProperty );
		}

		public AnimalType AnimalType { get; set; }

		public Vector2 BoxPosition { get; set; }

		public int Index { get; set; }

		public bool IsProduct { get; set; }

		public int MaximumValue
		{
			get { return _maximumValue.Value; }
			set { _maximumValue.Value = value; }
		}

		public ProductType ProductType { get; set; }

		public int Value
		{
			get { return _value.Value; }
			set { _value.Value = value; }
		}

		public void DoEmpty()
		{
			// Copying the delegate first means a subscriber removed after the null check cannot
			// cause a null call; with no subscribers nothing happens.
			var handler = EmptyMe;
			if( handler != null )
				handler( this, new EventArgs() );
		}
	}
}
