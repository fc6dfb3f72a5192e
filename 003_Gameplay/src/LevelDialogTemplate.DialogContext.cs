using System;

internal sealed partial class LevelDialogTemplate
{
    private sealed partial class DialogContext
    {
        /// <summary>
        /// Yes closes the dialog and starts its level.
        /// </summary>
        public void OnYesClick(object sender, EventArgs e)
        {
            Dialog.Close();
            Template.GetLevel().OnStartLevelClick(sender, e);
        }

        /// <summary>
        /// No, or Back, closes the dialog and stays on the map.
        /// </summary>
        public void OnNoClick(object sender, EventArgs e)
        {
            Dialog.Close();
        }
    }
}
