using Microsoft.Xna.Framework;
namespace CYVEREX.Framework.Render
{
	/// <summary>
	/// 提供一组对渲染矩阵的访问作为一个重要属性。
	/// </summary>
	public interface IRenderMatrices
	{
		/// <summary>
		/// 获取或设置渲染使用的世界矩阵。
		/// </summary>
		Matrix WorldMatrix
		{
			get;
			set;
		}
		/// <summary>
		/// 获取或设置渲染使用的投影矩阵。
		/// </summary>
		Matrix ProjectionMatrix
		{
			get;
			set;
		}
		/// <summary>
		/// 获取或设置渲染使用的视图矩阵。
		/// </summary>
		Matrix ViewMatrix
		{
			get;
			set;
		}

	}
}
