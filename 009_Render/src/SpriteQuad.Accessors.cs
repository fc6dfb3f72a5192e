using Microsoft.Xna.Framework;

internal partial struct SpriteQuad
{
    #region Instance Properties

    /// <summary>
    /// Gets or sets the part of the texture drawn by this quad.
    /// </summary>
    public Rectangle ScissorRectangle
    {
        get { return _scissorRectangle; }
        set { _scissorRectangle = value; }
    }

    /// <summary>
    /// Gets or sets where the quad's origin is drawn.
    /// </summary>
    public Vector2 Position
    {
        get { return _position; }
        set { _position = value; }
    }

    /// <summary>
    /// Gets or sets the origin, in pixels of the source part.
    /// </summary>
    public Vector2 Origin
    {
        get { return _origin; }
        set { _origin = value; }
    }

    public Vector2 Scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    #endregion

    #region Instance Methods

    public Vector2 GetDestination()
    {
        return _position;
    }

    public Rectangle GetSource()
    {
        return _scissorRectangle;
    }

    public Vector2 GetOrigin()
    {
        return _origin;
    }

    public Vector2 GetScale()
    {
        return _scale;
    }

    #endregion
}
