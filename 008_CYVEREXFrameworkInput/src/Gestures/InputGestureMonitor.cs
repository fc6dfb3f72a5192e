using System;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents an abstract input gesture monitor.
    /// </summary>
    public abstract class InputGestureMonitor
    {
        /// <summary>
        /// Initializes a new instance whose subclass sets the gesture itself.
        /// </summary>
        protected InputGestureMonitor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputGestureMonitor"/> class.
        /// </summary>
        /// <param name="inputGesture"> The input gesture processed by the monitor. </param>
        protected InputGestureMonitor([NotNull] InputGesture inputGesture)
        {
            SetInputGesture(inputGesture);
        }

        /// <summary>
        /// Gets a value indicates whether the gesture monitor state is changed by the last update call.
        /// </summary>
        /// <remarks>
        /// The state of a monitor of an input gesture will change by an update call,
        /// if the input state translated by the gesture changes compared to the previous update call.
        /// </remarks>
        public Boolean IsExecuted
        {
            get { return this.m_IsExecuted; }
            protected set
            {
                // A repeated false is ignored, but a repeated true raises StateChanged again, so a
                // held key reported as pressed notifies listeners on every update.
                if (m_IsExecuted == value && !value) return;
                
                m_IsExecuted = value;
                // Going from true to false also raises the event, which tells listeners that the
                // gesture has ended.
                InputGesture.RaiseStateChanged();
            }
        }

        /// <summary>
        /// Gets the input gesture processed by this instance.
        /// </summary>
        public InputGesture InputGesture => this.m_InputGesture;
        protected void SetInputGesture(InputGesture inputGesture)
        {
            this.m_InputGesture = inputGesture;
        }
        /// <summary>
        /// Update the monitor with last update input state of the device.
        /// </summary>
        /// <param name="gameTime"> The current game time. </param>
        public abstract void Update([NotNull] GameTime gameTime);

        #region Fields
        
        private Boolean m_IsExecuted;
        private InputGesture m_InputGesture;
        
        #endregion
    }
}
