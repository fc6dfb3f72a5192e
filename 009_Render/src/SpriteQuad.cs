using Microsoft.Xna.Framework;

internal partial struct SpriteQuad
{
    #region Instance Fields

    private Rectangle _scissorRectangle;

    private Vector2 _position;

    private Vector2 _origin;

    private Vector2 _scale;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="SpriteQuad"/>.
    /// </summary>
    /// <param name="scissorRectangle"></param>
    /// <param name="position"></param>
    /// <param name="origin"></param>
    /// <param name="scale"></param>
    public SpriteQuad(Rectangle scissorRectangle, Vector2 position, Vector2 origin, Vector2 scale)
    {
        // Assigning this first sets every field, so the property setters may be called in a struct
        // constructor.
        this = new SpriteQuad();
        ScissorRectangle = scissorRectangle;
        Position = position;
        Origin = origin;
        Scale = scale;
    }

    #endregion
}
