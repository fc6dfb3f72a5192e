using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.Content
{
    /// <summary>
    /// Represents the asset.
    /// </summary>
    /// <typeparam name="TResource">The asset type.</typeparam>
    public abstract class Asset<TResource> : DependencyObject where TResource : class
    {
        [CanBeNull]
        private readonly IContentManager _contentManager;
        private bool _isDisposed;
        private string _resourceFileName;
        private TResource _resource;

        /// <summary>
        /// Initializes a new instance of the <see cref="Asset{TAsset}"/> class.
        /// </summary>
        /// <param name="resource">The asset.</param>
        /// <param name="resourceFileName">The asset's file name.</param>
        /// <param name="contentManager">The content manager.</param>
        protected Asset([NotNull] TResource resource, [CanBeNull] string resourceFileName, [CanBeNull] IContentManager contentManager)
        {
            _contentManager = contentManager;

            SetResourceFileName(resourceFileName);
            SetResource(resource);
        }

        /// <summary>
        /// Gets the asset's file name.
        /// </summary>
        [CanBeNull]
        public string FileName
        {
            get { return _resourceFileName; }
        }

        private void SetResourceFileName([CanBeNull] string value)
        {
            _resourceFileName = value;
        }

        /// <summary>
        /// Gets the asset.
        /// </summary>
        [NotNull]
        protected TResource Resource
        {
            get { return _resource; }
        }

        private void SetResource([NotNull] TResource value)
        {
            _resource = value;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed on every call; the release below happens only once.
            base.Dispose(disposing);

            if (_isDisposed)
            {
                return;
            }

            // The flag is set before the release, so a release that throws is not retried on a
            // later dispose.
            _isDisposed = true;

            // Only assets with a file name and a content manager release their file; assets built
            // in memory skip this step.
            if (!String.IsNullOrEmpty(FileName) && _contentManager != null)
            {
                _contentManager.Release(FileName);
            }
        }
    }
}
