/*
 * Identifies four background music tracks, with MainMenu as the default zero value.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
  public enum BackgroundMusicTrackId
  {
    MainMenu,
    Game,
    LevelComplete,
    Award
  }
}
