/*
 * Ranks a finished level as Normal, Silver or Gold, with Normal as zero.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
  public enum CompletedLevelResult
  {
    Normal,
    Silver,
    Gold
  }
}
