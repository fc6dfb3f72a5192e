using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render
{
	/// <summary>
	/// 可用于渲染操作的视口类。
	/// </summary>
	[UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
	public abstract class Viewport
	{
		/// <summary>
		/// 获取此视口的宽高比。
		/// </summary>
		public float AspectRatio
		{
			// Derived from Width and Height; a viewport of 200 by 100 gives 2.0.
			get { return _Viewport.AspectRatio; }
		}

		/// <summary>
		/// 获取或设置渲染此视口时使用的摄像机。
		/// </summary>
		[CanBeNull]
		public Camera Camera
		{
			get { return _Camera; }
			set { _Camera = value; }
		}

		/// <summary>
		/// 获取或设置视口高度。
		/// </summary>
		public int Height
		{
			get { return _Viewport.Height; }
			// Only derived classes may move or resize the region, so the layout that owns a
			// viewport decides its bounds.
			protected set { _Viewport.Height = value; }
		}

		/// <summary>
		/// 获取或设置视口的最大深度。
		/// </summary>
		public float MaxDepth
		{
			get { return _Viewport.MaxDepth; }
			set { _Viewport.MaxDepth = value; }
		}

		/// <summary>
		/// 获取或设置视口的最小深度。
		/// </summary>
		public float MinDepth
		{
			get { return _Viewport.MinDepth; }
			set { _Viewport.MinDepth = value; }
		}

		/// <summary>
		/// 获取或设置渲染此视口时要渲染的场景。
		/// </summary>
		[CanBeNull]
		public GameObject Scene
		{
			get { return _Scene; }
			set { _Scene = value; }
		}

		/// <summary>
		/// 获取用于渲染 <see cref="Sprite"/> 的图层的集合。
		/// </summary>
		[NotNull]
		public SpriteLayerCollection SpriteLayers
		{
			get { return _SpriteLayers; }
		}

		/// <summary>
		/// 获取或设置视口的宽度。
		/// </summary>
		public int Width
		{
			get { return _Viewport.Width; }
			protected set { _Viewport.Width = value; }
		}

		/// <summary>
		/// 获取或设置视口左上角的 X 轴偏移位置。
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "X", Justification
			 = "It has enough meaning.")]
		public int X
		{
			get { return _Viewport.X; }
			protected set { _Viewport.X = value; }
		}

		/// <summary>
		/// 获取或设置视口左上角的 Y 轴偏移位置。
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Y", Justification
			 = "It has enough meaning.")]
		public int Y
		{
			get { return _Viewport.Y; }
			protected set { _Viewport.Y = value; }
		}

		/// <summary>
		/// 将源点从对象空间投射到屏幕空间。
		/// </summary>
		/// <param name="source">要投射的源点。</param>
		/// <param name="projection">要应用的投影矩阵。</param>
		/// <param name="view">要应用的视矩阵。</param>
		/// <param name="world">要应用的世界矩阵。</param>
		/// <returns>投射后的点。</returns>
		public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			// The screen result is offset by X and Y and its depth is mapped into MinDepth to
			// MaxDepth, so those must be set before projecting.
			return _Viewport.Project(source, projection, view, world);
		}

		/// <summary>
		/// 将源点从屏幕空间反投射到对象空间。
		/// </summary>
		/// <param name="source">要投射的源点。</param>
		/// <param name="projection">要应用的投影矩阵。</param>
		/// <param name="view">要应用的视矩阵。</param>
		/// <param name="world">要应用的世界矩阵。</param>
		/// <returns>投射后的点。</returns>
		public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			return _Viewport.Unproject(source, projection, view, world);
		}

		/// <summary>
		/// 用于更新渲染视口内容的回调。
		/// </summary>
		/// <remarks>在此方法之前将会渲染整个场景。</remarks>
		protected internal abstract void Update([NotNull]IEnumerable<RenderTarget> renderTargets);
		
		/// <summary>
		/// 初始化新的 <see cref="Viewport"/> 实例。
		/// </summary>
		protected Viewport()
		{
			// Created once and never replaced, which keeps SpriteLayers non-null for the whole
			// lifetime.
			_SpriteLayers = new SpriteLayerCollection();
		}

		[CanBeNull]
		private Camera _Camera;
		/// <summary>
		/// XNA's Viewport is a struct, so every property setter here writes into this field in
		/// place; copying it to a local first would change only the copy.
		/// </summary>
		private Microsoft.Xna.Framework.Graphics.Viewport _Viewport;
		private GameObject _Scene;
		[NotNull]
		private readonly SpriteLayerCollection _SpriteLayers;
		/// <summary>
		/// Returns a copy of the struct, so changes the caller makes to the result never reach this
		/// viewport.
		/// </summary>
		internal Microsoft.Xna.Framework.Graphics.Viewport GetXnaViewport()
		{
			return _Viewport;
		}
	}
}
