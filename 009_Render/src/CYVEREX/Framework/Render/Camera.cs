/*
 * Adds perspective settings to Attitude: clip planes defaulting to 1 and 1000 and a field of view
 * defaulting to 45 degrees stored in radians, all assignable without range checks.
 */
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Render
{
    public class Camera : Attitude
    {
        private float _farClipPlane = 1000;
        private float _fov = MathHelper.ToRadians(45);
        private float _nearClipPlane = 1;

        public float FarClipPlane
        {
            get => _farClipPlane;
            set => _farClipPlane = value;
        }

        public float Fov
        {
            get => _fov;
            set => _fov = value;
        }

        public float NearClipPlane
        {
            get => _nearClipPlane;
            set => _nearClipPlane = value;
        }
    }
}
