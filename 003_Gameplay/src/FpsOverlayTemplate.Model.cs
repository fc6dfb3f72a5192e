using Dalvetra.FarmFrenzy2.Gameplay;

internal sealed partial class FpsOverlayTemplate
{
	/// <summary>
	/// Gets or sets the counters the overlay shows; the build hands them its two text sprites.
	/// </summary>
	public DebugInfo Model
	{
		get { return _model; }
		set { _model = value; }
	}
}
