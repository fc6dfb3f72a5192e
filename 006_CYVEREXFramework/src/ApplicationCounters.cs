/*
 * Exposes two static UpdateRateCounter instances, FpsCounter and UpsCounter, each created once
 * when the class is initialized and returned unchanged by its getter, so every caller reads and
 * updates the same two counters.
 */
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public static class ApplicationCounters
    {
        #region Fields

        private static UpdateRateCounter _fpsCounter = new UpdateRateCounter();

        private static UpdateRateCounter _upsCounter = new UpdateRateCounter();

        #endregion

        #region Public properties

        [NotNull]
        public static UpdateRateCounter FpsCounter
        {
            get { return _fpsCounter; }
        }

        [NotNull]
        public static UpdateRateCounter UpsCounter
        {
            get { return _upsCounter; }
        }

        #endregion
    }
}
