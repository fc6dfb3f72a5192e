using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Defines a base template for <see cref="Control"/>s.
    /// </summary>
    /// <typeparam name="TControl">The type of the <see cref="Control"/>.</typeparam>
    public abstract class ControlTemplate<TControl> : GameObjectTemplate<TControl> where TControl : Control, new()
    {
        /// <summary>
        /// Null is allowed here. ButtonTemplate and CanvasTemplate check for it, while
        /// LabelTemplate and ProgressBarTemplate call Skin.BuildSkin without a check, so they need
        /// a skin.
        /// </summary>
        [CanBeNull]
        private SkinBase _Skin;

        /// <summary>
        /// Gets or sets the <see cref="SkinBase"/> object corresponding to this <see cref="Control"/>'s skin.
        /// </summary>
        public SkinBase Skin
        {
            get
            {
                return _Skin;
            }
            [UsedImplicitly]
            set
            {
                _Skin = value;
            }
        }
    }
}
