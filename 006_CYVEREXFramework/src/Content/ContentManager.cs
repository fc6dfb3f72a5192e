/*
 * Wraps a ContentTracker that does the actual asset loading, forwarding Load, Release and Unload
 * calls and exposing its root directory. The tracker is created in the constructor and owned by
 * this class: an explicit Dispose unloads it and then disposes it, once.
 */
using Arands.Content;
using CSLib.Net.Annotations;
using System;

namespace CYVEREX.Framework.Content
{
    public class ContentManager : IContentManager
    {
        private readonly ContentTracker _injectedContentManager;

        /// <summary>
        /// A null rootDirectory selects the tracker overload that takes no directory, so the
        /// tracker is built without a directory argument at all.
        /// </summary>
        public ContentManager([NotNull] IServiceProvider serviceProvider, [CanBeNull] string rootDirectory)
        {
            if (rootDirectory == null)
            {
                _injectedContentManager = new ContentTracker(serviceProvider);
                return;
            }

            _injectedContentManager = new ContentTracker(serviceProvider, rootDirectory);
        }

        ~ContentManager()
        {
            Dispose(false);
        }

        private bool _disposed;

        #region Implementation of IContentManager

        [CanBeNull]
        public string RootDirectory
        {
            get { return _injectedContentManager.RootDirectory; }
        }

        [NotNull]
        public TAsset Load<TAsset>([NotNull] string assetName)
        {
            return _injectedContentManager.Load<TAsset>(assetName);
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public void Release([NotNull] string assetName)
        {
            _injectedContentManager.Release(assetName);
        }

        public void Unload()
        {
            _injectedContentManager.Unload();
        }

        /// <summary>
        /// Only an explicit Dispose call does work; the finalizer passes false and returns at once,
        /// and _disposed turns repeat calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing != true)
            {
                return;
            }

            if (_disposed == true)
            {
                return;
            }

            _disposed = true;

            _injectedContentManager.Unload();
            _injectedContentManager.Dispose();
        }
    }
}
