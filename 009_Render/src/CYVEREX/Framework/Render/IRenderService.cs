using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
namespace CYVEREX.Framework.Render
{
	/// <summary>
	/// 提供 CYVEREX.Framework.Render 渲染服务的实作。
	/// </summary>
	public interface IRenderService
	{
		/// <summary>
		/// 获取渲染通道的集合。
		/// </summary>
		[NotNull]
		RenderPassCollection RenderPassCollection
		{
			get;
		}

	}
}
