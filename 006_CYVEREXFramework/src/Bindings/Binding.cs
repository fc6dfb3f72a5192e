using System;
using CYVEREX.Framework.Hierarchy;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// Defines a connection between the <see cref="Source"/> dependency object's dependency property and some target
    /// dependency property that is not typed and supports <see cref="IBinding"/> items.
    /// </summary>
    /// <typeparam name="TValue">
    /// The value type of the <see cref="SourceProperty"/> dependency property to bind.
    /// </typeparam>
    public sealed class Binding<TValue> : IBinding
    {
        /// <summary>
        /// The source is held weakly so that a binding kept on a target does not keep the source
        /// object alive.
        /// </summary>
        [NotNull]
        private readonly WeakReference source;
        private BindingMode mode;
        private DependencyProperty<TValue> sourceProperty;

        /// <summary>
        /// Initialises a new instance of the <see cref="Binding{TValue}"/> class.
        /// </summary>
        /// <param name="source">
        /// Indicates the source of the binding value.
        /// </param>
        /// <param name="sourceProperty">
        /// Identifies the dependency property to bind to on the <paramref name="source"/> object.
        /// </param>
        /// <param name="mode">
        /// Indicates the synchronisation mode of the binding.
        /// </param>
        public Binding([NotNull] DependencyObject source, [NotNull] DependencyProperty<TValue> sourceProperty, BindingMode mode)
        {
            // The mode and source property are fixed at construction and only exposed through
            // read-only properties, so one binding can be shared by several expressions.
            Initialise(mode);
            this.source = new WeakReference(source);
            Initialise(sourceProperty);
        }

        /// <summary>
        /// Gets the synchronisation mode of the binding.
        /// </summary>
        public BindingMode Mode { get { return mode; } }
        private void Initialise(BindingMode mode) { this.mode = mode; }

        /// <summary>
        /// Gets a dependency object where the value used to synchronise the binding is obtained.
        /// </summary>
        [CanBeNull]
        public DependencyObject Source
        {
            // This returns null once the source has been collected; callers must check for it
            // before creating an expression.
            get { return source.IsAlive ? (DependencyObject)this.source.Target : null; }
        }

        /// <summary>
        /// Gets the dependency property on the <see cref="Source"/> dependency object to bind to.
        /// </summary>
        [NotNull]
        public DependencyProperty<TValue> SourceProperty { get { return sourceProperty; } }
        private void Initialise(DependencyProperty<TValue> sourceProperty) { this.sourceProperty = sourceProperty; }

        /// <summary>
        /// The untyped interface view returns the same typed property, so both views always agree.
        /// </summary>
        DependencyProperty IBinding.SourceProperty { get { return SourceProperty; } }

        /// <summary>
        /// Creates a binding expression from the current binding for a specified target dependency object
        /// to be synchronised with a specified target dependency property.
        /// </summary>
        /// <param name="target">
        /// Indicates the target dependency object to set the binding for.
        /// </param>
        /// <param name="targetProperty">
        /// Identifies the target dependency property to set the binding for.
        /// </param>
        /// <returns>
        /// A binding expression.
        /// </returns>
        [NotNull]
        internal BindingExpression<TValue> CreateExpression([NotNull] DependencyObject target, [NotNull] DependencyProperty<TValue> targetProperty)
        {
            // Each call creates a separate expression, which activates immediately and copies the
            // source value into the target.
            return new BindingExpression<TValue>(target, targetProperty, this);
        }
    }
}
