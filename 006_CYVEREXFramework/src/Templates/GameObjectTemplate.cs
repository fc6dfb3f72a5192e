/*
 * Base for templates that produce game objects, in the same way as the functionality template.
 * BuildEntity creates the object, links it to this template, lets the subclass's BuildGameObject
 * configure it and attaches any returned disposables through a ResourceDisposeManager. BuildEntity
 * is sealed here, so subclasses customize only BuildGameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Templates
{
    public abstract class GameObjectTemplate<TGameObject> : TemplateBase<TGameObject>
        where TGameObject : TemplatedGameObject, new()
    {
        /// <summary>
        /// Must return a non-null sequence, possibly empty, since BuildEntity calls Any on it
        /// directly.
        /// </summary>
        [NotNull]
        protected abstract IEnumerable<IDisposable> BuildGameObject(
            [NotNull] TGameObject gameObject, [NotNull] IInstanceResolver instanceResolver);

        protected sealed override TObject BuildEntity<TObject>([NotNull] IInstanceResolver instanceResolver)
        {
            var gameObject = new TObject();
            gameObject.SetTemplate(this);

            var templateResources = BuildGameObject((TGameObject)(object)gameObject, instanceResolver);

            if (templateResources.Any())
            {
                var resourceDisposeManager = new ResourceDisposeManager(templateResources.ToArray());
                gameObject.SetResourceDisposer(resourceDisposeManager);
            }

            return gameObject;
        }
    }
}
