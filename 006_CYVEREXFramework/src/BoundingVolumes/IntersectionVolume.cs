/*
 * Exposes a BoundingVolume as a dependency property and republishes its changes through one
 * Changed event. Assigning the property moves the subscription to the new volume, and a Changed
 * from the current volume or a swap raises this object's Changed with empty arguments.
 */
using System;
using System.Threading;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.BoundingVolumes {
	public class IntersectionVolume : Functionality {
		public static readonly DependencyProperty<BoundingVolume> BoundingVolumeProperty = DependencyProperty.Register<BoundingVolume>("BoundingVolume", typeof (IntersectionVolume));
		private readonly DependencyPropertyValue<BoundingVolume> boundingVolumeProperty;
		private EventHandler changedCallbacks;

		public IntersectionVolume() {
			boundingVolumeProperty = GetDependencyPropertyValue(BoundingVolumeProperty);
			// Registering here means every later assignment of the property subscribes to the
			// assigned volume.
			boundingVolumeProperty.AddValueChangedCallback(OnBoundingVolumeChanged);
		}

		public event EventHandler Changed {
			add {
				EventHandler src;
				EventHandler dst;

				// Lock-free update: read the current list, build a new combined delegate, and
				// retry if another thread replaced the field in between, so no concurrent
				// subscription is lost.
				do {
					src = changedCallbacks;
					dst = (EventHandler)Delegate.Combine(src, value);
				} while (Interlocked.CompareExchange(ref changedCallbacks, dst, src) != src);
			}
			remove {
				EventHandler src;
				EventHandler dst;

				do {
					src = changedCallbacks;
					dst = (EventHandler)Delegate.Remove(src, value);
				} while (Interlocked.CompareExchange(ref changedCallbacks, dst, src) != src);
			}
		}

		public BoundingVolume BoundingVolume {
			get { return (BoundingVolume)boundingVolumeProperty; }
			set { boundingVolumeProperty.Value = value; }
		}

		[NotNull]
		private void OnBoundingVolumeChanged([NotNull] object sender, [NotNull] EventArgs e) {
			OnBoundingVolumeChanged();
		}

		private void OnBoundingVolumeChanged() {
			if (changedCallbacks != null) {
				changedCallbacks(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unhooks the previous volume before hooking the new one so only the current volume can
		/// trigger Changed; null on either side is skipped.
		/// </summary>
		[CanBeNull]
		private void OnBoundingVolumeChanged([CanBeNull] BoundingVolume oldValue, [CanBeNull] BoundingVolume newValue) {
			if (oldValue != null) {
				oldValue.Changed -= OnBoundingVolumeChanged;
			}

			if (newValue != null) {
				newValue.Changed += OnBoundingVolumeChanged;
			}

			OnBoundingVolumeChanged();
		}
	}
}
