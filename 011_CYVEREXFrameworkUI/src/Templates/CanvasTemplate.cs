/*
 * Builds a Canvas by letting its skin, if there is one, create the visuals. It returns the
 * disposables the skin collects, which is an empty list when Skin is null.
 */
using System;
using System.Collections.Generic;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.UI.Controls;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Defines a template for the <see cref="Canvas"/> <see cref="Control"/>.
    /// </summary>
    public sealed class CanvasTemplate : ControlTemplate<Canvas>
    {
        /// <inheritdoc />
        protected override IEnumerable<IDisposable> BuildGameObject(Canvas canvas, IInstanceResolver instanceResolver)
        {
            List<IDisposable> disposables = new List<IDisposable>();

            if (Skin != null)
            {
                Skin.BuildSkin(canvas, instanceResolver, disposables);
            }

            return disposables;
        }
    }
}
