/*
 * IPlayback implementation whose play, stop and update steps are delegates supplied by the caller.
 * Only the play delegate is required. A missing stop or update delegate turns that call into a
 * no-op, and NeedsUpdate reports whether an update delegate was supplied.
 */
using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Templates
{
    [UsedImplicitly]
    public class LambdaPlayback : IPlayback
    {
        private readonly Action _playAction;
        private readonly Action _stopAction;
        private readonly Action<GameTime> _updateAction;
        private bool _needsUpdate;
        private bool _playedOnStateChangesOnly;

        public LambdaPlayback([NotNull] Action playAction)
            : this(playAction, null, null)
        {
        }

        public LambdaPlayback(
            [NotNull] Action playAction, [CanBeNull] Action stopAction, [CanBeNull] Action<GameTime> updateAction)
        {
            Validate.ArgumentNotNull(playAction, "playAction");

            _playAction = playAction;
            _stopAction = stopAction;
            _updateAction = updateAction;

            // NeedsUpdate is fixed here and never changes afterwards; for example, the
            // one-argument constructor passes null and so yields false.
            SetNeedsUpdate(updateAction != null);
        }

        public bool NeedsUpdate
        {
            get { return _needsUpdate; }
        }

        private void SetNeedsUpdate(bool value)
        {
            _needsUpdate = value;
        }

        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        public bool PlayedOnStateChangesOnly
        {
            get { return _playedOnStateChangesOnly; }
            set { _playedOnStateChangesOnly = value; }
        }

        public void Play()
        {
            _playAction();
        }

        public void Stop()
        {
            if (_stopAction != null)
            {
                _stopAction();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (_updateAction != null)
            {
                _updateAction(gameTime);
            }
        }
    }
}
