using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;

namespace CYVEREX.Framework.Render
{
	/// <summary>
	/// 表示一个承载并维护多个 <see cref="Viewport" /> 实例的对象。
	/// </summary>
	public abstract class ViewportLayout : IDisposable
	{
		/// <summary>
		/// 获取所有绑定的视口的列表。
		/// </summary>
		[NotNull]
		public ReadOnlyObservableCollection<Viewport> Viewports
		{
			get { return _ViewportsReadOnly; }
		}

		/// <summary>
		/// 获取视图集合的内部实例。
		/// </summary>
		[NotNull]
		protected ObservableCollection<Viewport> ViewportsCollection
		{
			get { return _Viewports; }
		}
		/// <summary>
		/// 更新视图集合中所有视图内的内容。
		/// </summary>
		/// <param name="renderTargets">包含执行渲染时使用的渲染目标。</param>
		[NotNull]
		internal void UpdateViewports(IEnumerable<RenderTarget> renderTargets)
		{
			// Iterates the live collection, so a viewport's Update must not add or remove
			// viewports during this loop.
			foreach (Viewport viewport in Viewports)
			{
				viewport.Update(renderTargets);
			}
		}

		/// <summary>
		/// 释放由该对象占用的非托管资源。
		/// </summary>
		/// <remarks>不要重写此方法，请重写另一个以 <c>bool</c> 参数的保护方法。</remarks>
		public void Dispose()
		{
			Dispose(true);
			// Cleanup has already run, so the finalizer is skipped to avoid a second pass.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 释放由该对象占用的非托管资源。
		/// </summary>
		/// <param name="disposing">释放托管资源时为 <c>true</c>；仅释放非托管资源时为 <c>false</c>。</param>
		protected virtual void Dispose(bool disposing)
		{
			// When reached from the finalizer, the collection may already be finalized, so it is
			// only touched on an explicit Dispose.
			if (!disposing)
			{
				return;
			}
			_Viewports.Dispose();
		}
		/// <summary>
		/// 初始化新的 <see cref="ViewportLayout" /> 实例。
		/// </summary>
		protected ViewportLayout()
		{
			// The read-only view wraps the same collection instance, so items that derived classes
			// add through ViewportsCollection show up in Viewports at once.
			_ViewportsReadOnly = new ReadOnlyObservableCollection<Viewport>(_Viewports);
		}

		/// <summary>
		/// 析构函数。
		/// </summary>
		~ViewportLayout()
		{
			Dispose(false);
		}

		[NotNull]
		private readonly ObservableCollection<Viewport> _Viewports = new ObservableCollection<Viewport>();

		[NotNull]
		private readonly ReadOnlyObservableCollection<Viewport> _ViewportsReadOnly;

		/// <summary>
		/// 获取视图集合的内部实例。
		/// </summary>
		internal ObservableCollection<Viewport> GetViewportsCollection()
		{
			return _Viewports;
		}
	}
}
