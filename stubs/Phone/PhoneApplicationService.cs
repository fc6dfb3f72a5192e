// Stand-in for Microsoft.Phone.Shell PhoneApplicationService, IdleDetectionMode and StartupMode (the phone
// OS's application lifetime, not available here). Current keeps the idle-detection mode it is given, and
// the process always counts as freshly launched.
namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public enum StartupMode
    {
        Launch
    }

    public sealed class PhoneApplicationService
    {
        private static readonly PhoneApplicationService _current = new PhoneApplicationService();

        private PhoneApplicationService()
        {
        }

        public static PhoneApplicationService Current
        {
            get { return _current; }
        }

        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public StartupMode StartupMode
        {
            get { return StartupMode.Launch; }
        }
    }
}
