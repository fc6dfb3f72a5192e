using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Defines a default template for <see cref="ProgressBar"/>s.
    /// </summary>
    public class ProgressBarTemplate : ControlTemplate<ProgressBar>
    {
        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Will be disposed later.")]
        protected override IEnumerable<IDisposable> BuildGameObject(ProgressBar gameObject, IInstanceResolver instanceResolver)
        {
            // Skin must be a SpriteSheetSkin, because the next line reads originalSkin.Path.
            SpriteSheetSkin originalSkin = this.Skin as SpriteSheetSkin;

            List<IDisposable> disposables = new List<IDisposable>();

            // The gauge comes from the "Gauge" entry of the same sprite sheet, with a layer depth
            // offset from the base skin.
            SpriteSheetSkin gaugeSpriteSheetSkin = new SpriteSheetSkin(originalSkin.Path, "Gauge") { LayerDepthOffset = 0.01f };
            
            // The cast requires the "Gauge" entry to build an ImageSprite, since clipping works on
            // ImageSprite.ClipRegion.
            ImageSprite gauge = (ImageSprite)gaugeSpriteSheetSkin.BuildSkin(gameObject, instanceResolver, disposables);

            ProgressBarClipRegionUpdater clipRegionUpdater = new ProgressBarClipRegionUpdater(gauge);

            // These four bindings feed the updater every input it uses, so the clip follows the
            // control's position, value, maximum and orientation.
            clipRegionUpdater.SetBinding(ProgressBarClipRegionUpdater.PositionProperty, gameObject, Control.ActualPositionProperty);
            clipRegionUpdater.SetBinding(ProgressBarClipRegionUpdater.ProgressBarValueProperty, gameObject, ProgressBar.ProgressProperty);
            clipRegionUpdater.SetBinding(ProgressBarClipRegionUpdater.MaximumProgressBarValueProperty, gameObject, ProgressBar.MaximumProgressValueProperty);
            clipRegionUpdater.SetBinding(ProgressBarClipRegionUpdater.IsVerticalProgressBarProperty, gameObject, ProgressBar.IsVerticalProperty);

            gameObject.Functionalities.Add(clipRegionUpdater);

            disposables.Add(clipRegionUpdater);

            // The base skin is built under the gauge.
            this.Skin.BuildSkin(gameObject, instanceResolver, disposables);

            return disposables;
        }
    }
}
