/*
 * Reports trial-conversion events (upsell screen shown or canceled, marketplace opened,
 * trial-to-full purchase) along with a one-time snapshot of device, network, locale and time-zone
 * details. Setup gathers the snapshot on a background thread and sets the set-up flag only after
 * SetupInternal returns without an exception. Every event method and Teardown checks that flag
 * under the lock first, so calls made before setup finishes are dropped. All failures are
 * swallowed so that reporting can never break the game.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using Dalvetra.FarmFrenzy2.Gameplay;
using CSLib.Net.Annotations;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;

namespace Dalvetra.FarmFrenzy2
{
    public sealed class BusinessIntelligence : IBusinessIntelligence
    {
        private readonly IGameDataManager _gameDataManager;
        /// <summary>
        /// Written by the setup worker thread and read by caller threads, so it is only touched
        /// under _syncRoot; it stays false if setup threw, which lets a later Setup call try again.
        /// </summary>
        private bool _isSetUp;
        private readonly object _syncRoot = new object();

        public BusinessIntelligence([NotNull] IGameDataManager gameDataManager)
        {
            _gameDataManager = gameDataManager;
        }

        /// <summary>
        /// Locked read, so a caller thread sees the worker thread's write.
        /// </summary>
        private bool IsSetUp
        {
            get { lock (_syncRoot) return _isSetUp; }
        }

        public void OnShowMarketplace([NotNull] string context)
        {
            LogTrialConversion("ShowMarketplace", context);
        }

        /// <summary>
        /// Detects a trial-mode change by comparing the live IsInTrialMode with WasInTrialMode,
        /// which GameDataManager.SerializeGameData copies from IsInTrialMode on every save.
        /// Example: WasInTrialMode true and IsInTrialMode false stores false and logs the
        /// conversion once; a second call then finds the two equal and returns. The same event name
        /// is logged whichever way the flag changed.
        /// </summary>
        public void OnIsInTrialModeFlagUpdated([NotNull] string context)
        {
            GameData gameData = _gameDataManager.GameData;
            // With no recorded previous value there is nothing to compare, so neither the flag is
            // updated nor an event logged.
            if (gameData.WasInTrialMode == null)
            {
                return;
            }

            if (gameData.WasInTrialMode.Value == gameData.IsInTrialMode)
            {
                return;
            }

            // Updating the stored flag before logging makes repeated calls idempotent until the
            // mode changes again; the value reaches storage only on the next SaveGameData.
            gameData.WasInTrialMode = gameData.IsInTrialMode;
            LogTrialConversion("TrialToFullConversionCompleted", context);
        }

        public void OnUpsellScreenCanceled([NotNull] string context)
        {
            LogTrialConversion("UpsellScreenCanceled", context);
        }

        public void OnUpsellScreenShown([NotNull] string context)
        {
            LogTrialConversion("UpsellScreenShown", context);
        }

        /// <summary>
        /// Returns at once if already set up; otherwise the device queries run off the calling
        /// thread. A call made while a previous worker is still running also starts a new worker,
        /// because the flag is set only when a worker completes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        public void Setup()
        {
            if (IsSetUp)
            {
                return;
            }

            var viewModelLoaderThread = new Thread(
                () =>
                {
                    try
                    {
                        bool Trial = _gameDataManager.GameData.IsInTrialMode;
                        // True for a fresh launch and false when the app is reactivated.
                        bool Tombstone = PhoneApplicationService.Current.StartupMode == StartupMode.Launch;
                        string Connection = NetworkInterface.NetworkInterfaceType.ToString();
                        string Manufacturer = (string)DeviceExtendedProperties.GetValue("DeviceManufacturer");
                        string Model = (string)DeviceExtendedProperties.GetValue("DeviceName");
                        string FirmwareVersion = (string)DeviceExtendedProperties.GetValue("DeviceFirmwareVersion");
                        string HardwareVersion = (string)DeviceExtendedProperties.GetValue("DeviceHardwareVersion");
                        // Cast to long because GetValue returns object; this property is a
                        // total-memory figure in bytes.
                        long Memory = (long)DeviceExtendedProperties.GetValue("DeviceTotalMemory");
                        string Locale = CultureInfo.CurrentUICulture.Name;
                        double UtcBaseOffset = TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
                        // Differs from the base offset while daylight saving is in effect.
                        // Example: a base of +1 hour with a current offset of +2 hours.
                        double UtcCurrentOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
                        string Experiment = String.Empty;

                        // Many arguments share a type (strings, doubles), so swapping two would
                        // still compile; the order must follow SetupInternal's parameter list.
                        SetupInternal(Trial, Tombstone, Connection, Manufacturer, Model, FirmwareVersion, HardwareVersion, Memory, Locale, UtcBaseOffset, UtcCurrentOffset, Experiment);
                        // Set only after SetupInternal returns; if it throws, the catch leaves the
                        // flag false.
                        lock (_syncRoot)
                        {
                            _isSetUp = true;
                        }
                    }
                    catch (Exception)
                    {
                        // As designed.
                    }
                });
            viewModelLoaderThread.Start();
        }

        /// <summary>
        /// Does nothing unless setup completed. The isDeactivated argument is passed on as the
        /// Tombstone parameter, and any exception is swallowed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        public void Teardown(bool isDeactivated)
        {
            if (!IsSetUp)
            {
                return;
            }

            try
            {
                TeardownInternal(isDeactivated);
            }
            catch (Exception)
            {
                // As designed.
            }
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
        private void TeardownInternal(bool Tombstone)
        {
        }

        /// <summary>
        /// Shared gate for all event methods: events are discarded until setup has completed, and
        /// exceptions from logging never reach the caller.
        /// </summary>
        private void LogTrialConversion([NotNull] string featureName, [NotNull] string context)
        {
            if (!IsSetUp)
            {
                return;
            }

            try
            {
                LogTrialConversionInternal(featureName, context);
            }
            catch (Exception)
            {
                // As designed.
            }
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
        private void LogTrialConversionInternal(string Event, string Context)
        {
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Model", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "FirmwareVersion", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "UtcCurrentOffset", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Trial", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "UtcBaseOffset", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "HardwareVersion", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Tombstone", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Memory", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Connection", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Locale", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Experiment", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "Manufacturer", Justification = "As designed.")]
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
        private void SetupInternal(bool Trial, bool Tombstone, [NotNull] string Connection, [NotNull] string Manufacturer, [NotNull] string Model, [NotNull] string FirmwareVersion, [NotNull] string HardwareVersion, long Memory, [NotNull] string Locale, double UtcBaseOffset, double UtcCurrentOffset, [CanBeNull] string Experiment)
        {
        }
    }
}
