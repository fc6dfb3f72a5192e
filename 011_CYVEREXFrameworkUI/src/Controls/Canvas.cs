namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// A plain container <see cref="Control"/>: a child with a Position keeps it, and the others
    /// are placed inside the canvas by its alignment, padding and their margins.
    /// </summary>
    public class Canvas : Control
    {
    }
}
