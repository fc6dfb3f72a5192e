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
}
