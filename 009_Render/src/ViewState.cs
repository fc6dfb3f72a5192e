/*
 * Stores the camera, viewport and two matrices used for rendering. UpdateMatrices rebuilds both
 * matrices from whatever camera and viewport are set when it is called, so the setters must run
 * first. Without a camera, a fixed default view and lens are used.
 */
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Render;

internal sealed class ViewState
{
    #region Instance Fields

    private Camera _camera;

    private Matrix _projectionMatrix;

    private Matrix _viewMatrix;

    private Viewport _viewport;

    #endregion

    #region Instance Methods

    /// <summary>
    /// Gets the camera.
    /// </summary>
    public Camera GetCamera()
    {
        return _camera;
    }

    internal void SetCamera(Camera value)
    {
        _camera = value;
    }

    /// <summary>
    /// Gets the projection matrix.
    /// </summary>
    public Matrix GetView()
    {
        return _projectionMatrix;
    }

    private void SetProjectionMatrix(Matrix value)
    {
        _projectionMatrix = value;
    }

    /// <summary>
    /// Gets the view matrix.
    /// </summary>
    public Matrix GetProjection()
    {
        return _viewMatrix;
    }

    private void SetViewMatrix(Matrix value)
    {
        _viewMatrix = value;
    }

    internal Viewport GetViewport()
    {
        return _viewport;
    }

    internal void SetViewport(Viewport value)
    {
        _viewport = value;
    }

    #endregion

    internal void UpdateMatrices()
    {
        // Fallback lens when no camera is set: a 45 degree field of view and a clip range of 1 to
        // 100000.
        float fov = MathHelper.ToRadians(45f);
        float nearClip = 1f;
        float farClip = 100000f;
        Camera camera = GetCamera();

        if (camera != null)
        {
            // Camera values replace the defaults; Fov goes straight to
            // CreatePerspectiveFieldOfView, so it must be in radians.
            fov = camera.Fov;
            nearClip = camera.NearClipPlane;
            farClip = camera.FarClipPlane;

            Quaternion cameraRotation = camera.Rotation;
            Vector3 cameraUpVector = Vector3.Up;
            Vector3.Transform(ref cameraUpVector, ref cameraRotation, out cameraUpVector);
            Vector3 cameraDirection = Vector3.Forward;
            Vector3.Transform(ref cameraDirection, ref cameraRotation, out cameraDirection);
            // The target is one unit along the rotated forward axis; with no rotation, a camera at
            // (0,0,10) looks at (0,0,9).
            Vector3 cameraLookAtPosition = camera.Position + cameraDirection;

            SetViewMatrix(Matrix.CreateLookAt(camera.Position, cameraLookAtPosition, cameraUpVector));
        }
        else
        {
            SetViewMatrix(Matrix.CreateLookAt((Vector3.Zero), (Vector3.Forward), (Vector3.Up)));
        }
        // The aspect ratio comes from the stored viewport; for example, 1280 by 720 gives about
        // 1.78.
        SetProjectionMatrix(Matrix.CreatePerspectiveFieldOfView(fov, GetViewport().AspectRatio, nearClip, farClip));
    }
}
