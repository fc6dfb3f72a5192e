using System;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using CYVEREX.Framework.UI.Controls;

internal sealed partial class MapScreenTemplate
{
    private sealed partial class HelpPopupContext
    {
        /// <summary>
        /// A closed hint leaves the map, and the next hint may follow.
        /// </summary>
        public void OnDialogClosed()
        {
            Parent.Children.Remove(Dialog);
            Tracker.ShowNextPopup();
        }
    }

    private sealed partial class BuildContext
    {
        public void OnPopupShown(object sender, [NotNull] ShowPopupEventArgs e)
        {
            ShowHelpPopup(e.Rectangle, e.PopupId, Resolver, Control, Tracker);
        }

        /// <summary>
        /// The map stops showing the tracker's hints when it goes.
        /// </summary>
        public void OnControlFinalizing(object sender, EventArgs e)
        {
            Tracker.PopupShown -= PopupShownHandler;
            Control.Finalizing -= OnControlFinalizing;
        }
    }

    private sealed partial class LevelButtonContext
    {
        public bool IsCompletedLevel([NotNull] CompletedLevelData completedLevel)
        {
            return completedLevel.LevelId == Level.Id;
        }
    }

    private sealed partial class MenuBarContext
    {
        /// <summary>
        /// Menu, or Back, leaves the map for the main menu.
        /// </summary>
        public void OnMenuClick(object sender, EventArgs e)
        {
            MapModel.RaiseQuitToMainMenu();
        }

        public void OnShopClick(object sender, EventArgs e)
        {
            MapModel.RaiseShowShop();
        }
    }

    private sealed partial class ShopContext
    {
        /// <summary>
        /// The map's model outlives the screen's controls, so its handlers go with them.
        /// </summary>
        public void OnParentFinalizing(object sender, EventArgs e)
        {
            MapModel.ShowLevelRequirements -= OnShowLevelRequirements;
            MapModel.ShowShop -= OnShowShop;
            ShopDialogsByLevel.Clear();
        }

        /// <summary>
        /// Shows the buildings the level needs from the shop.
        /// </summary>
        public void OnShowLevelRequirements([NotNull] LevelDescription level, EventArgs e)
        {
            Dialog dialog;
            if (ShopDialogsByLevel.TryGetValue(level.Id, out dialog))
            {
                dialog.ShowModal(null, null);
            }
        }

        /// <summary>
        /// Opens the shop; what was bought may open levels that needed it.
        /// </summary>
        public void OnShowShop(object sender, EventArgs e)
        {
            ShopDialog.ShowModal(null, MapModel.RecalculateShopRequirements);
        }
    }
}
