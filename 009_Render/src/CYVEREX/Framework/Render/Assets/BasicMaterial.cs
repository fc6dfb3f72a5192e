/*
 * Exposes the lighting, fog, texture and transform settings of an XNA BasicEffect as dependency
 * properties of a material asset. The static constructor registers one dependency property per
 * setting, giving some of them defaults. Each instance creates its own BasicEffect on the supplied
 * graphics device and caches one value handle per property. The public properties read and write
 * only those handles. The effect is not touched until Apply copies every cached value onto it, so
 * the base Effect must still be a BasicEffect at that point.
 */
using CYVEREX.Framework.Content;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.Render.Assets
{
	/// <summary>
	/// The attribute marks the type as accessed, assigned and created through a fixed constructor
	/// signature, so the public constructor and properties may be used by code that never names
	/// them directly.
	/// </summary>
	[UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature)]
	public sealed class BasicMaterial : Material, IRenderMatrices
	{
		#region Fields (persistent)

#pragma warning disable 1591

		/// <summary>
		/// Static descriptors shared by all instances, each assigned once in the static
		/// constructor. Each is tied to its public property through nameof, and each instance looks
		/// up its own value through it.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<float> AlphaProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Vector3> AmbientLightColorProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Vector3> DiffuseColorProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Vector3> EmissiveColorProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Vector3> FogColorProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<bool> FogEnabledProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<float> FogEndProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<float> FogStartProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<bool> LightingEnabledProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Matrix> ProjectionMatrixProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Vector3> SpecularColorProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<float> SpecularPowerProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Texture2D> TextureProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<bool> TextureEnabledProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<bool> VertexColorEnabledProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Matrix> ViewMatrixProperty;

		[UsedImplicitly]
		public static readonly DependencyProperty<Matrix> WorldMatrixProperty;

#pragma warning restore 1591

		#endregion
		#region Fields

		/// <summary>
		/// Per-instance handles fetched once in the constructor, so the getters, setters and Apply
		/// all reuse a single handle per property.
		/// </summary>
		private readonly DependencyPropertyValue<float> alpha;

		private readonly DependencyPropertyValue<Vector3> ambientLightColor;

		private readonly DependencyPropertyValue<Vector3> diffuseColor;

		private readonly DependencyPropertyValue<Vector3> emissiveColor;

		private readonly DependencyPropertyValue<Vector3> fogColor;

		private readonly DependencyPropertyValue<bool> fogEnabled;

		private readonly DependencyPropertyValue<float> fogEnd;

		private readonly DependencyPropertyValue<float> fogStart;

		private readonly DependencyPropertyValue<bool> lightingEnabled;

		private readonly DependencyPropertyValue<Matrix> projectionMatrix;

		private readonly DependencyPropertyValue<Vector3> specularColor;

		private readonly DependencyPropertyValue<float> specularPower;

		private readonly DependencyPropertyValue<Texture2D> texture;

		private readonly DependencyPropertyValue<bool> textureEnabled;

		private readonly DependencyPropertyValue<bool> vertexColorEnabled;

		private readonly DependencyPropertyValue<Matrix> viewMatrix;

		private readonly DependencyPropertyValue<Matrix> worldMatrix;

		#endregion
		#region Constructors

		/// <summary>
		/// Runs before any instance constructor, so every descriptor already exists when the
		/// instance constructor passes these static fields to GetDependencyPropertyValue.
		/// </summary>
		static BasicMaterial()
		{
			// Alpha defaults to 1, so a new material is fully opaque until changed.
			AlphaProperty = DependencyProperty.Register<float>(nameof(Alpha), typeof(BasicMaterial), () => 1);

			// Registered without a default factory, unlike Alpha, DiffuseColor, FogEnd,
			// SpecularColor and SpecularPower, so its starting value is not chosen here.
			AmbientLightColorProperty = DependencyProperty.Register<Vector3>(nameof(AmbientLightColor), typeof(BasicMaterial));

			// Diffuse and specular colors both default to Vector3.One, which is white in RGB.
			DiffuseColorProperty = DependencyProperty.Register<Vector3>(nameof(DiffuseColor), typeof(BasicMaterial), () => Vector3.One);

			EmissiveColorProperty = DependencyProperty.Register<Vector3>(nameof(EmissiveColor), typeof(BasicMaterial));

			FogColorProperty = DependencyProperty.Register<Vector3>(nameof(FogColor), typeof(BasicMaterial));

			FogEnabledProperty = DependencyProperty.Register<bool>(nameof(FogEnabled), typeof(BasicMaterial));

			// FogEnd defaults to 1 while FogStart has no factory; anyone enabling fog should set
			// both so the start distance lies below the end distance.
			FogEndProperty = DependencyProperty.Register<float>(nameof(FogEnd), typeof(BasicMaterial), () => 1);

			FogStartProperty = DependencyProperty.Register<float>(nameof(FogStart), typeof(BasicMaterial));

			LightingEnabledProperty = DependencyProperty.Register<bool>(nameof(LightingEnabled), typeof(BasicMaterial));

			ProjectionMatrixProperty = DependencyProperty.Register<Matrix>(nameof(ProjectionMatrix), typeof(BasicMaterial));

			SpecularColorProperty = DependencyProperty.Register<Vector3>(nameof(SpecularColor), typeof(BasicMaterial), () => Vector3.One);

			// Specular power defaults to 16; it is the exponent of the specular highlight, and
			// larger values give a tighter highlight.
			SpecularPowerProperty = DependencyProperty.Register<float>(nameof(SpecularPower), typeof(BasicMaterial), () => 16);

			// Nothing here supplies a texture, so Texture should be assigned before TextureEnabled
			// is turned on.
			TextureProperty = DependencyProperty.Register<Texture2D>(nameof(Texture), typeof(BasicMaterial));

			TextureEnabledProperty = DependencyProperty.Register<bool>(nameof(TextureEnabled), typeof(BasicMaterial));

			VertexColorEnabledProperty = DependencyProperty.Register<bool>(nameof(VertexColorEnabled), typeof(BasicMaterial));

			ViewMatrixProperty = DependencyProperty.Register<Matrix>(nameof(ViewMatrix), typeof(BasicMaterial));

			// The world, view and projection matrices have no default factory, unlike the Identity
			// defaults used for bones, so they should be assigned before the first Apply.
			WorldMatrixProperty = DependencyProperty.Register<Matrix>(nameof(WorldMatrix), typeof(BasicMaterial));
		}

		#endregion
		#region Constructors (public)

		/// <summary>
		/// Initializes a new instance of the <see cref="BasicMaterial"/> class.
		/// </summary>
		/// <param name="contentManager">
		/// The content manager.
		/// </param>
		/// <param name="defaultParameters">
		/// The default parameters.
		/// </param>
		/// <param name="graphicsDeviceService">
		/// The graphics device service.
		/// </param>
		public BasicMaterial([NotNull] IContentManager contentManager, [NotNull] MaterialParameters defaultParameters,
			[NotNull] IGraphicsDeviceService graphicsDeviceService)
			: base(defaultParameters, null, contentManager)
		{
			// Each material owns its own BasicEffect, built on the device's current GraphicsDevice
			// and stored in the base Effect. The base class disposes it along with the material;
			// the base constructor receives a null file name.
			CurrentEffect = new BasicEffect(graphicsDeviceService.GraphicsDevice);

			// Any property added to this class also needs a line here; otherwise its readonly
			// field stays null, and both its accessor and Apply throw NullReferenceException.
			alpha = GetDependencyPropertyValue(AlphaProperty);
			ambientLightColor = GetDependencyPropertyValue(AmbientLightColorProperty);
			diffuseColor = GetDependencyPropertyValue(DiffuseColorProperty);
			emissiveColor = GetDependencyPropertyValue(EmissiveColorProperty);
			fogColor = GetDependencyPropertyValue(FogColorProperty);
			fogEnabled = GetDependencyPropertyValue(FogEnabledProperty);
			fogEnd = GetDependencyPropertyValue(FogEndProperty);
			fogStart = GetDependencyPropertyValue(FogStartProperty);
			lightingEnabled = GetDependencyPropertyValue(LightingEnabledProperty);
			projectionMatrix = GetDependencyPropertyValue(ProjectionMatrixProperty);
			specularColor = GetDependencyPropertyValue(SpecularColorProperty);
			specularPower = GetDependencyPropertyValue(SpecularPowerProperty);
			texture = GetDependencyPropertyValue(TextureProperty);
			textureEnabled = GetDependencyPropertyValue(TextureEnabledProperty);
			vertexColorEnabled = GetDependencyPropertyValue(VertexColorEnabledProperty);
			viewMatrix = GetDependencyPropertyValue(ViewMatrixProperty);
			worldMatrix = GetDependencyPropertyValue(WorldMatrixProperty);
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets alpha.
		/// </summary>
		public float Alpha
		{
			// Reads and writes touch only the dependency value; the effect sees a change only
			// after the next Apply.
			get { return alpha.Value; }

			set { alpha.Value = value; }
		}

		/// <summary>
		/// Gets or sets ambient light color.
		/// </summary>
		public Vector3 AmbientLightColor
		{
			get { return ambientLightColor.Value; }

			set { ambientLightColor.Value = value; }
		}

		/// <summary>
		/// Gets or sets diffusive color.
		/// </summary>
		public Vector3 DiffuseColor
		{
			get { return diffuseColor.Value; }

			set { diffuseColor.Value = value; }
		}

		/// <summary>
		/// Gets or sets emissive color.
		/// </summary>
		public Vector3 EmissiveColor
		{
			get { return emissiveColor.Value; }

			set { emissiveColor.Value = value; }
		}

		/// <summary>
		/// Gets or sets fog color.
		/// </summary>
		public Vector3 FogColor
		{
			get { return fogColor.Value; }

			set { fogColor.Value = value; }
		}

		/// <summary>
		/// Gets or sets whether fog is enabled.
		/// </summary>
		public bool FogEnabled
		{
			get { return fogEnabled.Value; }

			set { fogEnabled.Value = value; }
		}

		/// <summary>
		/// Gets or sets fog ending distance.
		/// </summary>
		public float FogEnd
		{
			get { return fogEnd.Value; }

			set { fogEnd.Value = value; }
		}

		/// <summary>
		/// Gets or sets fog starting distance.
		/// </summary>
		public float FogStart
		{
			get { return fogStart.Value; }

			set { fogStart.Value = value; }
		}

		/// <summary>
		/// Gets or sets whether lighting is enabled.
		/// </summary>
		public bool LightingEnabled
		{
			get { return lightingEnabled.Value; }

			set { lightingEnabled.Value = value; }
		}

		/// <summary>
		/// Gets or sets projection transformation matrix.
		/// </summary>
		public Matrix ProjectionMatrix
		{
			get { return projectionMatrix.Value; }

			set { projectionMatrix.Value = value; }
		}

		/// <summary>
		/// Gets or sets specular color.
		/// </summary>
		public Vector3 SpecularColor
		{
			get { return specularColor.Value; }

			set { specularColor.Value = value; }
		}

		/// <summary>
		/// Gets or sets specular power.
		/// </summary>
		public float SpecularPower
		{
			get { return specularPower.Value; }

			set { specularPower.Value = value; }
		}

		/// <summary>
		/// Gets or sets material texture.
		/// </summary>
		public Texture2D Texture
		{
			get { return texture.Value; }

			set { texture.Value = value; }
		}

		/// <summary>
		/// Gets or sets whether texture is enabled.
		/// </summary>
		public bool TextureEnabled
		{
			get { return textureEnabled.Value; }

			set { textureEnabled.Value = value; }
		}

		/// <summary>
		/// Gets or sets whether vertex color is enabled.
		/// </summary>
		public bool VertexColorEnabled
		{
			get { return vertexColorEnabled.Value; }

			set { vertexColorEnabled.Value = value; }
		}

		/// <summary>
		/// Gets or sets camera view transformation matrix.
		/// </summary>
		public Matrix ViewMatrix
		{
			get { return viewMatrix.Value; }

			set { viewMatrix.Value = value; }
		}

		/// <summary>
		/// Gets or sets world transformation matrix.
		/// </summary>
		public Matrix WorldMatrix
		{
			get { return worldMatrix.Value; }

			set { worldMatrix.Value = value; }
		}

		#endregion
		#region Properties (private)

		/// <summary>
		/// Typed view of the base Effect. The getter casts, so if Effect is ever replaced by
		/// another Effect type, every access here throws InvalidCastException.
		/// </summary>
		private BasicEffect CurrentEffect
		{
			get { return (BasicEffect)Effect; }

			set { Effect = value; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Copies the current value of all seventeen properties onto the effect in one pass. It
		/// must run after the last property change and before the effect is used; values set
		/// afterwards are ignored until Apply runs again.
		/// </summary>
		protected internal override void Apply()
		{
			// Each line reads the handle's Value at the moment of the call and re-reads and casts
			// Effect through CurrentEffect.
			CurrentEffect.Alpha = alpha.Value;
			CurrentEffect.AmbientLightColor = ambientLightColor.Value;
			CurrentEffect.DiffuseColor = diffuseColor.Value;
			CurrentEffect.EmissiveColor = emissiveColor.Value;
			CurrentEffect.FogColor = fogColor.Value;
			CurrentEffect.FogEnabled = fogEnabled.Value;
			CurrentEffect.FogEnd = fogEnd.Value;
			CurrentEffect.FogStart = fogStart.Value;
			CurrentEffect.LightingEnabled = lightingEnabled.Value;
			CurrentEffect.Projection = projectionMatrix.Value;
			CurrentEffect.SpecularColor = specularColor.Value;
			CurrentEffect.SpecularPower = specularPower.Value;
			// Texture is copied even when TextureEnabled is false, so a disabled texture stays
			// attached to the effect.
			CurrentEffect.Texture = texture.Value;
			CurrentEffect.TextureEnabled = textureEnabled.Value;
			CurrentEffect.VertexColorEnabled = vertexColorEnabled.Value;
			CurrentEffect.View = viewMatrix.Value;
			// The matrices are copied in the same pass as the colors, so a per-object change to
			// WorldMatrix reaches the effect only through another Apply.
			CurrentEffect.World = worldMatrix.Value;
		}

		#endregion
	}
}
