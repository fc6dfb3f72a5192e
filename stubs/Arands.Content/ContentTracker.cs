// Stand-in for the third-party Arands.Content.ContentTracker (not available here): a small
// working replacement over MonoGame's ContentManager that counts loads per asset name, so
// that one asset can be released and unloaded once nobody holds it any more.
namespace Arands.Content
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;

    public class ContentTracker : ContentManager
    {
        private readonly Dictionary<string, int> _referenceCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public ContentTracker(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public ContentTracker(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            T asset = base.Load<T>(assetName);
            int count;
            _referenceCounts.TryGetValue(assetName, out count);
            _referenceCounts[assetName] = count + 1;
            return asset;
        }

        public void Release(string assetName)
        {
            int count;
            if (!_referenceCounts.TryGetValue(assetName, out count))
            {
                return;
            }

            if (count > 1)
            {
                _referenceCounts[assetName] = count - 1;
                return;
            }

            _referenceCounts.Remove(assetName);
            UnloadAsset(assetName);
        }

        public override void Unload()
        {
            _referenceCounts.Clear();
            base.Unload();
        }
    }
}
