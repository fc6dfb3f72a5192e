/*
 * Base for templates that produce functionality entities. BuildEntity creates the entity, links it
 * to this template and hands it to the subclass's BuildFunctionality, which configures it and
 * returns the disposables the entity should own. Those are attached through a
 * ResourceDisposeManager only when there is at least one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Templates
{
    public abstract class FunctionalityTemplate<TFunctionality> : TemplateBase<TFunctionality>
        where TFunctionality : TemplatedFunctionality, new()
    {
        [NotNull]
        protected abstract IEnumerable<IDisposable> BuildFunctionality(
            [NotNull] TFunctionality functionality, [NotNull] IInstanceResolver instanceResolver);

        protected override TEntity BuildEntity<TEntity>(IInstanceResolver instanceResolver)
        {
            var functionality = new TEntity();
            functionality.SetTemplate(this);

            // The cast goes through object because the compiler cannot convert TEntity to
            // TFunctionality directly; it throws InvalidCastException if the entity is not a
            // TFunctionality.
            var templateResources = BuildFunctionality((TFunctionality)(object)functionality, instanceResolver);

            // An empty sequence leaves the entity without a disposer; a null element makes
            // ResourceDisposeManager throw.
            if (templateResources.Any())
            {
                var resourceDisposeManager = new ResourceDisposeManager(templateResources.ToArray());
                functionality.SetResourceDisposer(resourceDisposeManager);
            }

            return functionality;
        }
    }
}
