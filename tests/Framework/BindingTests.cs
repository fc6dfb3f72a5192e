using System;
using System.Collections.Generic;
using System.Globalization;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Collections;
using Microsoft.Xna.Framework;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Framework
{
    public class BindingTests
    {
        private sealed class Model : DependencyObject
        {
            /// <summary>
            /// The factory gives every Model a Count of 5, which is why the first recorded change
            /// is "5&gt;8".
            /// </summary>
            public static readonly DependencyProperty<int> CountProperty = DependencyProperty.Register<int>("Count", typeof(Model), () => 5);

            public static readonly DependencyProperty<string> TextProperty = DependencyProperty.Register<string>("Text", typeof(Model));

            public static readonly DependencyProperty<Vector3> PlaceProperty = DependencyProperty.Register<Vector3>("Place", typeof(Model));

            public DependencyPropertyValue<int> Count => GetDependencyPropertyValue(CountProperty);

            public DependencyPropertyValue<string> Text => GetDependencyPropertyValue(TextProperty);

            public DependencyPropertyValue<Vector3> Place => GetDependencyPropertyValue(PlaceProperty);
        }

        [Fact]
        public void OneWayAndTwoWayBindingsCarryValuesUntilCleared()
        {
            var source = new Model();
            var oneWay = new Model();
            var twoWay = new Model();
            var changes = new List<string>();
            oneWay.SetBinding(Model.CountProperty, source, Model.CountProperty);
            // Two-way: writes to twoWay also reach source, and from there oneWay.
            twoWay.SetBinding(Model.CountProperty, source, Model.CountProperty, BindingMode.TwoWay);
            oneWay.Count.AddValueChangedCallback((oldValue, newValue) => changes.Add(oldValue + ">" + newValue));
            source.Count.Value = 8;
            source.Count.Value = 8;
            Assert.Equal(8, oneWay.Count.Value);

            // A write to a one-way target stays there and does not end the binding.
            oneWay.Count.Value = 9;
            Assert.Equal(8, source.Count.Value);
            // 10 goes back to source and on to oneWay, which records "9>10".
            twoWay.Count.Value = 10;
            Assert.Equal(10, source.Count.Value);

            // Writing an equal value changes nothing.
            Assert.Equal(new[] { "5>8", "8>9", "9>10" }, changes);

            oneWay.ClearBinding(Model.CountProperty);
            source.Count.Value = 11;
            Assert.False(oneWay.IsDataBound(Model.CountProperty));
            // Clearing the binding keeps the last value that was carried, 10.
            Assert.Equal(10, oneWay.Count.Value);
        }

        [Fact]
        public void ConvertersTranslateBothWays()
        {
            var source = new Model();
            var label = new Model();
            var editor = new Model();

            // A plain function converts one way only; label is never written back.
            label.SetBinding(Model.TextProperty, source, Model.CountProperty, count => "n" + count);
            Assert.Equal("n5", label.Text.Value);
            var converter = new LambdaConverter<int, string>(
                count => count.ToString(CultureInfo.InvariantCulture), text => int.Parse(text, CultureInfo.InvariantCulture), null, true);
            editor.SetBinding(Model.TextProperty, source, Model.CountProperty, converter);

            source.Count.Value = 8;
            Assert.Equal("n8", label.Text.Value);
            Assert.Equal("8", editor.Text.Value);
            editor.Text.Value = "42";
            Assert.Equal(42, source.Count.Value);
            // Editor's write reaches label through source.
            Assert.Equal("n42", label.Text.Value);
        }

        [Fact]
        public void BindingToACoercedPropertyMovesTheBox()
        {
            var box = new Box(Vector3.Zero, new Vector3(2));
            var model = new Model();
            model.SetBinding(Model.PlaceProperty, box, Box.PositionProperty, BindingMode.TwoWay);
            // The box runs from 0 to 2 on each axis, so its position, the centre, is (1, 1, 1).
            Assert.Equal(Vector3.One, model.Place.Value);

            // Writing the position is coerced into new corners of the same size, and moving a
            // corner comes back through the binding.
            model.Place.Value = new Vector3(10, 0, 0);
            // The size of 2 is kept around the new centre (10, 0, 0): from 10 - 1 to 10 + 1 on x,
            // and from -1 to 1 on y and z.
            Assert.Equal(new Vector3(9, -1, -1), box.Min);
            Assert.Equal(new Vector3(11, 1, 1), box.Max);
            box.Min = new Vector3(7, -1, -1);
            // Min (7, -1, -1) and max (11, 1, 1) have the centre (9, 0, 0); moving a corner
            // changes the size, unlike writing the position.
            Assert.Equal(new Vector3(9, 0, 0), model.Place.Value);
        }

        [Fact]
        public void CollectionCannotChangeInsideItsOwnChangeHandler()
        {
            var collection = new ObservableCollection<int>();
            var caught = new List<Exception>();
            EventHandler<NotifyCollectionChangedEventArgs<int>> handler = (s, e) =>
                caught.Add(Record.Exception(() => collection.Add(2)));
            collection.CollectionChanged += handler;

            collection.Add(1);
            collection.CollectionChanged -= handler;
            collection.Add(3);

            Assert.IsType<InvalidOperationException>(Assert.Single(caught));
            // 2 is never added, and 1 stays even though the handler's change failed.
            Assert.Equal(new[] { 1, 3 }, collection);
        }
    }
}
