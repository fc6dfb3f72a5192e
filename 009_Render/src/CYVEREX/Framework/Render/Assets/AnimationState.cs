namespace CYVEREX.Framework.Render.Assets
{
	/// <summary>
	/// 标识动画的状态。
	/// </summary>
	public enum AnimationState
	{
		/// <summary>
		/// 动画在第一帧或者停止时的状态。
		/// </summary>
		Stopped,
		/// <summary>
		/// 动画正在状态之后，正常的播放动画序列。
		/// </summary>
		Playing,
		/// <summary>
		/// 动画保持状态，但是已经被暂停的状态。
		/// </summary>
		Paused
	}
}
