using System;

internal sealed partial class OptionsDialogTemplate
{
    private sealed partial class AboutCapture
    {
        /// <summary>
        /// About opens the help dialog over the options.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            OwnerDialog.ShowModal(null, null);
        }
    }
}
