/*
 * Layer keys for sprites, as distinct object instances that only match themselves by reference;
 * product and shadow sprites use UI.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    public static class SpriteLayerId
    {
        public static readonly object Background = new object();

        public static readonly object Grass = new object();

        public static readonly object LevelObjects = new object();

        public static readonly object UI = new object();

        public static readonly object Dialog = new object();
    }
}
