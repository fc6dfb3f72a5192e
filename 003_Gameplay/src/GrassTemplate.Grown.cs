using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Render;

internal sealed partial class GrassTemplate
{
	/// <summary>
	/// The grass has started its grow animation on its sprite; the planting sound goes with it.
	/// </summary>
	private static void OnGrassGrown(ImageSprite sprite, SoundEmitter soundEmitter, SoundEffect soundEffect)
	{
		soundEmitter.Play(soundEffect);
	}
}
