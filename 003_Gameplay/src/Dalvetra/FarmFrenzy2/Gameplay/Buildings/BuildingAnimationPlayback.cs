/*
 * Supplies an animation playback whose sprite always follows the building's current level, looking
 * it up in the building's level sprite map on every read and ignoring any assigned sprite.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using CSLib.Net.Annotations;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.UI.Managers;

    public class BuildingAnimationPlayback : AnimationPlayback
    {
        [NotNull] private readonly Building building;

        public BuildingAnimationPlayback([NotNull] Building building, [NotNull] string animationName)
            : base(animationName)
        {
            this.building = building;
        }

        public override ImageSprite Sprite
        {
            get { return building.GetSpritesByLevel()[building.CurrentLevel]; }
            set { }
        }
    }
}
