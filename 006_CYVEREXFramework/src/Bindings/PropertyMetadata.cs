using System;
using System.Globalization;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// Provides property metadata for the <see cref="ReactiveObject{TObject,TValue}"/> class.
    /// </summary>
    /// <typeparam name="TValue">
    /// The type of <see cref="ReactiveObject{TObject,TValue}.Value"/>.
    /// </typeparam>
    public sealed class PropertyMetadata<TValue> : PropertyMetadataBase
    {
        #region Constants

        /// <summary>
        /// Cached fallback getter that returns default(TValue), for example 0 for int or null for
        /// reference types. It is created once per closed generic type.
        /// </summary>
        private static readonly Func<TValue> defaultDefaultValue = GetDefaultDefaultValue;
        #endregion

        #region Fields

        private Func<TValue> defaultValueGetter;
        private Func<TValue, TValue, bool> equalityComparer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyMetadata{TValue}"/> class.
        /// </summary>
        /// <param name="defaultValue">
        /// The delegate used to retrieve the default value.
        /// </param>        
        /// <param name="equalityComparer">
        /// The delegate used to compare two values of <typeparamref name="TValue"/>.
        /// </param>
        public PropertyMetadata()
            : this(null, null)
        {
        }

        public PropertyMetadata([CanBeNull] Func<TValue> defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata([CanBeNull] Func<TValue, TValue, bool> equalityComparer)
            : this(null, equalityComparer)
        {
        }

        public PropertyMetadata([CanBeNull] Func<TValue> defaultValue, [CanBeNull] Func<TValue, TValue, bool> equalityComparer)
        {
            // The getter is never null after construction, so callers can invoke DefaultValue
            // without a null check.
            SetDefaultValueGetter(defaultValue != null ? defaultValue : defaultDefaultValue);

            if (equalityComparer != null)
            {
                SetEqualityComparer(equalityComparer);
            }
            else
            {
                // The lookup falls back to the comparer registered for object. Reference types
                // therefore always get one, and an unregistered value type or struct gets null.
                Func<TValue, TValue, bool> defaultEqualityComparer = TryGetDefaultValueComparer<TValue>();
                if (defaultEqualityComparer == null)
                {
                    // Construction fails rather than leaving EqualityComparer null, because the
                    // property promises a non-null value.
                    string message = string.Format(CultureInfo.InvariantCulture, "There is no default equality comparer for " +
                                                                                 "the type '{0}'. Please specify one using the " +
                                                                                 "\"equalityComparer\" parameter.", typeof(TValue).FullName);
                    throw new InvalidOperationException(message);
                }

                SetEqualityComparer(defaultEqualityComparer);
            }
        }        

        #endregion

        #region Properties

        /// <summary>
        /// Gets the method used to retrieve the default value.
        /// </summary>        
        public Func<TValue> DefaultValue {
            get
            {
                return defaultValueGetter;
            }
        }

        private void SetDefaultValueGetter([NotNull] Func<TValue> value)
        {
            
            defaultValueGetter = value;
        }
        
        /// <summary>
        /// Gets the method used to compare two values of <typeparamref name="TValue"/>.
        /// </summary>
        [NotNull]
        public Func<TValue, TValue, bool> EqualityComparer {
            get
            {
                return equalityComparer;
            }
        }

        private void SetEqualityComparer([NotNull] Func<TValue, TValue, bool> comparer)
        {
            
            equalityComparer = comparer;
        }

        private static TValue GetDefaultDefaultValue()
        {
            return default(TValue);
        }        

        #endregion
    }
}
