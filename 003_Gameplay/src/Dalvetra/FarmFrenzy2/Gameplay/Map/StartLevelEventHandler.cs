/*
 * Declares a delegate for a level-start event whose sender is typed as the LevelDescription
 * itself.
 */
using System;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
  public delegate void StartLevelEventHandler(LevelDescription sender, EventArgs e);
}
