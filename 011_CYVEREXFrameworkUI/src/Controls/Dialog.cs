using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Input.Gestures;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Class that implements basic dialog.
    /// </summary>
    public class Dialog : Control
    {
        /// <summary>
        /// Actions on close.
        /// </summary>
        private Action _actionOnHide;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dialog"/> class. A dialog starts hidden
        /// until it is shown; one out of view (hidden, or under a hidden parent) takes no taps.
        /// </summary>
        public Dialog()
        {
            Visibility = false;
            SetCommandHandlers<InputGesture>(UICommands.InputCommand, (sender, e) => e.ContinueRouting &= ActualVisibility, HandleCommand);
        }

        /// <summary>
        /// Occurs when dialog is shown.
        /// </summary>
        public event EventHandler Show;

        /// <summary>
        /// Gets or sets the result the dialog was closed with; <see cref="Cancel"/> sets it to
        /// false.
        /// </summary>
        [CanBeNull]
        public bool? DialogResult { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is shown modally: setting it to
        /// true shows it as <see cref="ShowModal"/> does, setting it to false closes it.
        /// </summary>
        public bool LockedVisibility
        {
            get => Visibility;
            set
            {
                if (value)
                {
                    ShowModal(null, null);
                }
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is shown: as <see cref="LockedVisibility"/>, a
        /// dialog made visible comes over the controls it was built among and takes their taps.
        /// </summary>
        public override bool Visible
        {
            get => Visibility;
            set => LockedVisibility = value;
        }

        /// <summary>
        /// Closes this instance with a false <see cref="DialogResult"/>.
        /// </summary>
        public void Cancel()
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // The dialog is hidden before the hide action runs, so the action already sees it as
            // not visible.
            Visibility = false;
            // The hide action runs at most once for each ShowModal; it is cleared after it runs,
            // so a second Close only hides. If the action throws, it is not cleared.
            if (_actionOnHide != null)
            {
                _actionOnHide();
                _actionOnHide = null;
            }
        }

        /// <summary>
        /// Starts closing this instance; the dialog stays usable and may be shown again.
        /// </summary>
        public void StartDestroying() => Close();

        /// <summary>
        /// Shows modal.
        /// </summary>
        /// <param name="actionOnShow">The action on show.</param>
        /// <param name="actionOnHide">The action on hide.</param>
        public void ShowModal([CanBeNull] Action actionOnShow, [CanBeNull] Action actionOnHide)
        {
            // Before it becomes visible, the dialog is moved from its parent to the first child
            // slot of the outermost ancestor.
            BringToTop(CalculateGlobalRoot(this));
            Visibility = true;
            // A hide action left from an earlier ShowModal that was never closed is replaced here
            // and never runs.
            _actionOnHide = actionOnHide;
            if (actionOnShow != null)
            {
                actionOnShow();
            }

            if (Show != null)
            {
                // Show is raised after actionOnShow, so handlers see any state that action set up.
                Show(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when component is disposed.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> this instance is being disposed.</param>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            if (disposing)
            {
                // Dropping the hide action and the Show subscribers releases the references the
                // dialog holds to callers.
                _actionOnHide = null;
                Show = null;
            }
        }

        /// <summary>
        /// Calculates the global root.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>Returns global root control.</returns>
        private static Control CalculateGlobalRoot(Control control)
        {
            // This follows ControlParent links up the tree. A control with no parent is its own
            // root.
            return control.ControlParent != null ? CalculateGlobalRoot(control.ControlParent) : control;
        }

        /// <summary>
        /// Handler for command preview.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PreviewExecutedEventArgs{InputGesture}" /> instance containing the event data.</param>
        private static void HandleCommandPreview(object sender, PreviewExecutedEventArgs<InputGesture> e)
        {
        }

        /// <summary>
        /// Brings to top.
        /// </summary>
        /// <param name="global">The global.</param>
        private void BringToTop(Control global)
        {
            // A control without a parent stays where it is.
            if (ControlParent == null || global == null)
            {
                return;
            }

            // The control is removed first so it is never held by two parents. This holds even
            // when the parent is the root itself.
            ControlParent.Children.Remove(this);
            global.InsertAtFirst(this);
        }

        /// <summary>
        /// Handles the command.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedEventArgs{InputGesture}" /> instance containing the event data.</param>
        private void HandleCommand(object sender, ExecutedEventArgs<InputGesture> e)
        {
            if (Visibility)
            {
                e.Handled = true;
            }
        }
    }
}
