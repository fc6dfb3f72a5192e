/*
 * Base for services that depend on a signed-in gamer. It keeps State in a dependency property and
 * reads sign-in status from the watcher. The constructor subscribes to SignInStatusChanged and
 * forwards each event to the abstract OnGamerSignInStatusChanged, and Dispose unsubscribes.
 * Derived classes change State through the protected setter, while Disable lets any caller set
 * Disabled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
    public abstract class GamerServiceBase : DependencyObject
    {
        /// <summary>
        /// Registered with NotSynchronized as the default and plain equality as the comparer; the
        /// constructor overwrites the default right away.
        /// </summary>
        public static readonly DependencyProperty<ServiceState> StateProperty =
            DependencyProperty.Register(
                "State",
                typeof(GamerServiceBase),
                new PropertyMetadata<ServiceState>(() => ServiceState.NotSynchronized, (x, y) => x == y));


        private readonly ISignedInGamerWatcher gamerWatcher;
        private readonly DependencyPropertyValue<ServiceState> stateValue;

        protected GamerServiceBase([NotNull] ISignedInGamerWatcher gamerWatcher)
        {
            this.gamerWatcher = gamerWatcher;
            // The subscription is made in the base constructor, so the derived override can run
            // before the derived constructor or Initialize has finished.
            this.gamerWatcher.SignInStatusChanged += OnGamerSignInStatusChanged;
            stateValue = GetDependencyPropertyValue(StateProperty);
            // The service starts NotSignedIn when nobody is signed in yet.
            stateValue.Value = gamerWatcher.IsSignedIn ? ServiceState.NotSynchronized : ServiceState.NotSignedIn;
        }

        public bool IsSignedIn
        {
            get { return gamerWatcher.IsSignedIn; }
        }

        public bool IsSignedInToLive
        {
            get { return gamerWatcher.IsSignedInToLive; }
        }

        public ServiceState State
        {
            get { return stateValue.Value; }
            protected set { stateValue.Value = value; }
        }

        public void Disable()
        {
            // This writes the value directly, bypassing the protected setter; AchievementService
            // then ignores sign-in changes while Disabled.
            stateValue.Value = ServiceState.Disabled;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            gamerWatcher.SignInStatusChanged -= OnGamerSignInStatusChanged;
        }

        private void OnGamerSignInStatusChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            OnGamerSignInStatusChanged();
        }

        protected abstract void OnGamerSignInStatusChanged();
    }
}
