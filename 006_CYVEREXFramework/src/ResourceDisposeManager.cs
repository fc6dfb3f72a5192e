/*
 * Owns a fixed set of disposables and disposes them all together, at most once, when it is
 * disposed. Only an explicit Dispose call does the work; the finalizer path returns without
 * touching the resources.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

namespace CYVEREX.Framework
{
    public class ResourceDisposeManager : IDisposable
    {
        private readonly List<IDisposable> _resourcesToDispose = new List<IDisposable>();
        private bool _disposed;

        public ResourceDisposeManager([NotNull] params IDisposable[] resourcesToDispose)
        {
            foreach (var resourceToDispose in resourcesToDispose)
            {
                if (resourceToDispose == null)
                {
                    throw new InvalidOperationException("Cannot bind to null resources.");
                }

                _resourcesToDispose.Add(resourceToDispose);
            }
        }

        ~ResourceDisposeManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer calls with false; managed resources are left alone then because they
            // may already have been finalized.
            if (!disposing)
            {
                return;
            }

            if (_disposed)
            {
                return;
            }

            // Set before the loop, so a second Dispose call returns at once, even if a resource
            // throws below.
            _disposed = true;

            foreach (var resourceToDispose in _resourcesToDispose)
            {
                resourceToDispose.Dispose();
            }

            _resourcesToDispose.Clear();
        }
    }
}
