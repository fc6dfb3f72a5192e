/*
 * Abstract base for material assets. It holds the Effect that a subclass creates, requires
 * subclasses to copy their settings onto it in Apply, and disposes that effect together with the
 * asset.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
	public abstract class Material : Asset<MaterialParameters>
	{
		#region Fields

		private bool disposed;

		private Effect effect;

		#endregion
		#region Constructors (protected)

		protected Material([NotNull] MaterialParameters parameters, [CanBeNull] string fileName, [CanBeNull] IContentManager contentManager)
			: base(parameters, fileName, contentManager)
		{
		}

		#endregion
		#region Properties (protected)

		[NotNull]
		protected internal Effect Effect
		{
			get { return effect; }

			set { effect = value; }
		}

		#endregion
		#region Methods (internal)

		protected internal abstract void Apply();

		#endregion
		#region Methods (protected)

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (!disposing)
			{
				return;
			}

			if (disposed)
			{
				return;
			}

			// The flag is set before the effect is disposed, so repeated explicit disposal
			// disposes the effect only once, although base.Dispose still runs on every call.
			disposed = true;

			Effect.Dispose();
		}

		#endregion
	}
}
