/*
 * IPlayback that drives one dependency property: Play writes a value into the property's value
 * object, and Stop writes a fallback back. The value object is fetched once at construction, so
 * every later Play and Stop acts on that same object. Values come either from delegates, evaluated
 * on each call, or from fixed values captured once.
 */
using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.Templates
{
    public class PropertyValuePlayback<TPropertyValue> : IPlayback
    {
        private readonly DependencyObject _dependencyObject;
        private readonly Func<TPropertyValue> _fallbackValue;
        private readonly DependencyProperty<TPropertyValue> _property;
        private readonly DependencyPropertyValue<TPropertyValue> _propertyValue;
        private readonly Func<TPropertyValue> _value;
        private bool _playedOnStateChangesOnly;

        /// <summary>
        /// In this delegate overload, value and fallbackValue are evaluated again on every Play and
        /// Stop, so they can reflect current state. They are not checked for null here, so a null
        /// delegate fails only when it is invoked.
        /// </summary>
        public PropertyValuePlayback(
            [NotNull] DependencyObject dependencyObject,
            [NotNull] DependencyProperty<TPropertyValue> property,
            [NotNull] Func<TPropertyValue> value,
            [NotNull] Func<TPropertyValue> fallbackValue)
        {
            Validate.ArgumentNotNull(dependencyObject, "dependencyObject");
            Validate.ArgumentNotNull(property, "property");

            _dependencyObject = dependencyObject;
            _property = property;
            _value = value;
            _fallbackValue = fallbackValue;

            _propertyValue = _dependencyObject.GetDependencyPropertyValue<TPropertyValue>(_property);
        }

        /// <summary>
        /// Sets the value on Play and keeps it when stopped.
        /// </summary>
        public PropertyValuePlayback(
            [NotNull] DependencyObject dependencyObject,
            [NotNull] DependencyProperty<TPropertyValue> property,
            TPropertyValue value)
            : this(dependencyObject, property, value, value)
        {
        }

        /// <summary>
        /// In this fixed-value overload, both values are captured in closures, so later Play and
        /// Stop calls always write the same two values.
        /// </summary>
        public PropertyValuePlayback(
            [NotNull] DependencyObject dependencyObject,
            [NotNull] DependencyProperty<TPropertyValue> property,
            TPropertyValue value,
            TPropertyValue fallbackValue)
        {
            Validate.ArgumentNotNull(dependencyObject, "dependencyObject");
            Validate.ArgumentNotNull(property, "property");

            _dependencyObject = dependencyObject;
            _property = property;
            _value = () => value;
            _fallbackValue = () => fallbackValue;

            _propertyValue = _dependencyObject.GetDependencyPropertyValue<TPropertyValue>(_property);
        }

        /// <summary>
        /// Always false, which matches the empty Update below.
        /// </summary>
        public bool NeedsUpdate
        {
            get { return false; }
        }

        public bool PlayedOnStateChangesOnly
        {
            get { return _playedOnStateChangesOnly; }
            set { _playedOnStateChangesOnly = value; }
        }

        public void Play()
        {
            _propertyValue.Value = _value();
        }

        public void Stop()
        {
            // Stop returns without writing once the value object is disposed; Play has no such
            // check.
            if (_propertyValue.IsDisposed)
            {
                return;
            }

            _propertyValue.Value = _fallbackValue();
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}
