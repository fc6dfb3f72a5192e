/*
 * Event data for showing a help popup: which popup to show and the screen rectangle it relates to.
 * The rectangle is fixed at construction, while the popup id can be changed afterward.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    public class ShowPopupEventArgs : EventArgs
    {
        private HelpPopupId popupId;
        private Rectangle rectangle;

        public ShowPopupEventArgs(Rectangle rectangle, HelpPopupId popupId)
        {
            SetRectangle(rectangle);
            this.popupId = popupId;
        }

        public HelpPopupId PopupId
        {
            get => popupId;
            set => popupId = value;
        }

        /// <summary>
        /// Read-only outside the class, since SetRectangle is private and only the constructor
        /// calls it.
        /// </summary>
        public Rectangle Rectangle => rectangle;

        private void SetRectangle(Rectangle value)
        {
            rectangle = value;
        }
    }
}
