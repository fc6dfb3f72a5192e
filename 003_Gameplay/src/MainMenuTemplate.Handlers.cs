using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CYVEREX.Framework.UI.Controls;

internal sealed partial class MainMenuTemplate
{
    /// <summary>
    /// Start or Continue ends the menu: the host's Finished picks the screen to go on to. Buy,
    /// which the menu has only in trial mode, opens the marketplace instead.
    /// </summary>
    private void LoadScreen(object sender, EventArgs e)
    {
        if (((Button)sender).Name == StringTable.GetString(-144773047))
        {
            Guide.ShowMarketplace(PlayerIndex.One);
            return;
        }

        Host().RaiseFinished();
    }

    /// <summary>
    /// Yes (button 0) to a new game drops the player's progress and the level left unfinished,
    /// and the game starts again from the map.
    /// </summary>
    private void OnNewGameConfirmed(int? selectedButton, object state)
    {
        if (selectedButton != 0)
        {
            return;
        }

        var gameDataManager = Host().GetGameDataManager();
        gameDataManager.ClearPlayerData();
        gameDataManager.DeleteCurrentPlayerGameState();
        gameDataManager.SaveGameData();
        Host().RaiseFinished();
    }
}
