/*
 * Base event data for routed events: the event being raised, a Handled flag any handler can set,
 * and the original and current source entities.
 */
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;
using System;

namespace CYVEREX.Framework.Events
{
    public class RoutedEventArgs : EventArgs
    {
        private readonly RoutedEvent _routedEvent;

        private bool _handled;

        private GameEntity _originalSource;

        private GameEntity _source;


        public RoutedEventArgs([NotNull] RoutedEvent routedEvent)
        {
            _routedEvent = routedEvent;
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

        public GameEntity OriginalSource
        {
            get { return _originalSource; }
        }

        /// <summary>
        /// Source and OriginalSource can only be set from within this assembly, so handlers
        /// elsewhere see them as read-only.
        /// </summary>
        internal void SetOriginalSource(GameEntity originalSource)
        {
            _originalSource = originalSource;
        }


        public RoutedEvent RoutedEvent
        {
            get { return _routedEvent; }
        }

        public GameEntity Source
        {
            get { return _source; }
        }

        internal void SetSource(GameEntity source)
        {
            _source = source;
        }
    }
}
