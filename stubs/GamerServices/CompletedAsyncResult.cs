// Part of the stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE and the phone's Guide, not
// available here): the IAsyncResult that the stand-in's Begin methods hand back. Every call completes at
// once on the caller's thread, and the callback runs before Begin returns.
namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Threading;

    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private readonly object _result;
        private readonly object _asyncState;
        private ManualResetEvent _asyncWaitHandle;

        private CompletedAsyncResult(object result, object asyncState)
        {
            _result = result;
            _asyncState = asyncState;
        }

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _asyncWaitHandle ?? (_asyncWaitHandle = new ManualResetEvent(true)); }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        public static IAsyncResult Complete(object result, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new CompletedAsyncResult(result, asyncState);
            if (callback != null)
            {
                callback(asyncResult);
            }

            return asyncResult;
        }

        public static T End<T>(IAsyncResult asyncResult)
        {
            return (T)((CompletedAsyncResult)asyncResult)._result;
        }
    }
}
