/*
 * Links one dependency property on a target object to a property on the binding's source object,
 * following the parent binding's mode. The constructor looks up the value holders on both sides
 * and subscribes to both objects' Finalizing events. It then registers coerce callbacks for the
 * mode, marks the expression Active, copies the source value to the target and tells the source
 * that a binding was set. ClearBinding undoes these steps and leaves the expression Detached. It
 * runs when either object finalizes.
 */
using System;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Hierarchy;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// Represents a binding instance on a target <see cref="DependencyObject"/>.
    /// </summary>
    public sealed class BindingExpression<TValue> : IBindingExpression
    {
        /// <summary>
        /// Supplies the mode and the source object, which is held weakly and can become null.
        /// </summary>
        private readonly Binding<TValue> parentBinding;
        private readonly DependencyProperty<TValue> targetProperty;
        /// <summary>
        /// Resolved once in the constructor and set to null by ClearBinding.
        /// </summary>
        private DependencyPropertyValue<TValue> sourcePropertyValue;
        private DependencyPropertyValue<TValue> targetPropertyValue;
        /// <summary>
        /// Goes from Inactive to Active at the end of the constructor, then to Detached in
        /// ClearBinding.
        /// </summary>
        private BindingStatus status = BindingStatus.Inactive;
        internal BindingExpression([NotNull] DependencyObject target, [NotNull] DependencyProperty<TValue> targetProperty, [NotNull] Binding<TValue> parentBinding)
        {
            Validate.ArgumentNotNull(target, "target");
            Validate.ArgumentNotNull(targetProperty, "targetProperty");
            Validate.ArgumentNotNull(parentBinding, "parentBinding");
            // The parent binding holds its source weakly, so this check fails if the source object
            // has already been collected.
            Validate.IsNotNull(parentBinding.Source, "A binding source must be set before creating a binding expression");
            this.targetProperty = targetProperty;
            this.parentBinding = parentBinding;
            targetPropertyValue = target.GetDependencyPropertyValue(this.targetProperty);
            sourcePropertyValue = parentBinding.Source.GetDependencyPropertyValue(parentBinding.SourceProperty);
            // Both subscriptions are removed again in ClearBinding, so whichever side finalizes
            // first tears down the link.
            target.Finalizing += OnTargetFinalizing;
            parentBinding.Source.Finalizing += OnSourceFinalizing;
            AddCallbacks();
            status = BindingStatus.Active;
            // The first sync always runs from source to target, whatever the mode, even
            // OneWayToSource.
            UpdateTarget();
            // Notify the source dependency object that a binding was set for one of its properties.
            parentBinding.Source.OnBindingSet(targetProperty, this);
        }

        /// <summary>
        /// Gets the binding item whose attributes make up the definition of
        /// this <see cref="BindingExpression{TValue}"/> instance.
        /// </summary>
        [NotNull]
        public Binding<TValue> ParentBinding { get { return parentBinding; } }
        /// <summary>
        /// The non-generic interface view returns the same property as the typed SourceProperty.
        /// </summary>
        DependencyProperty IBindingExpression.SourceProperty { get { return parentBinding.SourceProperty; } }

        /// <summary>
        /// Gets the dependency property from the <see cref="Source"/> dependency object  that is observed for a change.
        /// </summary>
        [NotNull]
        public DependencyProperty<TValue> SourceProperty { get { return parentBinding.SourceProperty; } }

        /// <summary>
        /// Gets the source of the binding value.
        /// </summary>
        [CanBeNull]
        public DependencyObject Source { get { return parentBinding.Source; } }

        /// <summary>
        /// Gets the binding status.
        /// </summary>
        public BindingStatus Status { get { return status; } }
        /// <summary>
        /// The non-generic interface view returns the same property as the typed TargetProperty.
        /// </summary>
        DependencyProperty IBindingExpression.TargetProperty { get { return targetProperty; } }

        /// <summary>
        /// Gets the target of the binding value.
        /// </summary>
        [NotNull]
        public DependencyProperty<TValue> TargetProperty { get { return targetProperty; } }

        /// <summary>
        /// Updates the binding value source immediately.
        /// </summary>
        [UsedImplicitly]
        public void UpdateSource()
        {
            // Copies in the reverse direction without checking the mode.
            sourcePropertyValue.Value = targetPropertyValue.Value;
        }

        /// <summary>
        /// Updates the <see cref="TargetProperty"/> dependency property value on the <see cref="DependencyObject"/>
        /// referred to by the current binding immediately.
        /// </summary>
        [UsedImplicitly]
        public void UpdateTarget()
        {
            targetPropertyValue.Value = sourcePropertyValue.Value;
        }

        /// <summary>
        /// Clears the binding expression.
        /// </summary>
        public void ClearBinding()
        {
            // Makes a second call, or a call on an expression that is not Active, do nothing.
            if (status != BindingStatus.Active)
                return;
            RemoveCallbacks();
            // The target is read back from its value holder rather than stored, and the null check
            // guards against it being absent.
            DependencyObject target = targetPropertyValue.DependencyObject;
            if (target != null)
            {
                target.RemoveBindingExpression(targetProperty);
                target.Finalizing -= OnTargetFinalizing;
            }
            // Each read of Source goes through the weak reference again, so the source may be gone
            // by now.
            if (Source != null)
            {
                Source.OnBindingCleared(targetProperty, this);
                Source.Finalizing -= OnSourceFinalizing;
            }
            sourcePropertyValue = null;
            targetPropertyValue = null;
            status = BindingStatus.Detached;
        }
        private void AddCallbacks()
        {
            // Default behaves like OneWay. Any mode not listed takes the default branch and adds
            // no callbacks, so the binding only gets the first sync in the constructor.
            switch (ParentBinding.Mode)
            {
                default:
                    return;
                case BindingMode.OneWay:
                case BindingMode.Default:
                    AddOneWayCallback();
                    return;
                case BindingMode.OneWayToSource:
                    AddOneWayToSourceCallback();
                    return;
                case BindingMode.TwoWay:
                    AddOneWayCallback();
                    AddOneWayToSourceCallback();
                    return;
            }
        }

        private void AddOneWayCallback()
        {
            // Passes source changes to the target by registering the target holder's SetValue as a
            // coerce callback on the source holder.
            sourcePropertyValue.AddCoerceCallback(targetPropertyValue.SetValue);
        }

        private void AddOneWayToSourceCallback()
        {
            targetPropertyValue.AddCoerceCallback(sourcePropertyValue.SetValue);
        }

        private void RemoveOneWayCallback()
        {
            // A new method-group delegate compares equal to the one added earlier because it has
            // the same target and method, so the removal matches.
            sourcePropertyValue.RemoveCoerceCallback(targetPropertyValue.SetValue);
        }

        private void RemoveOneWayToSourceCallback()
        {
            targetPropertyValue.RemoveCoerceCallback(sourcePropertyValue.SetValue);
        }

        [NotNull]
        private void OnSourceFinalizing(object sender, EventArgs e)
        {
            ClearBinding();
        }

        [NotNull]
        private void OnTargetFinalizing(object sender, EventArgs e)
        {
            // The sender is the target object being finalized. Clearing goes through its
            // ClearBinding for this property instead of calling this expression's ClearBinding
            // directly.
            var target = (DependencyObject)sender;
            target.ClearBinding(targetProperty);
        }

        private void RemoveCallbacks()
        {
            // Mirrors AddCallbacks case by case, so only the callbacks that were added for the
            // mode are removed.
            switch (ParentBinding.Mode)
            {
                default:
                    return;
                case BindingMode.OneWay:
                case BindingMode.Default:
                    RemoveOneWayCallback();
                    return;
                case BindingMode.OneWayToSource:
                    RemoveOneWayToSourceCallback();
                    return;
                case BindingMode.TwoWay:
                    RemoveOneWayCallback();
                    RemoveOneWayToSourceCallback();
                    return;
            }
        }
    }
}
