using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Scene
{
    /// <summary>
    /// A perspective camera placed with LookAt. It starts at the origin looking down -Z with Y up,
    /// so its view matrix is the identity until LookAt is called.
    /// </summary>
    public class Camera
    {
        #region Fields
        private Vector3 eyePosition = Vector3.Zero;
        private Vector3 viewVector = Vector3.Forward;
        private Vector3 yAxis = Vector3.Up;
        private Matrix viewMatrix = Matrix.Identity;
        private float fov = 45.0f;
        private float nearPlane = 1.0f;
        private float farPlane = 10000.0f;
        #endregion

        #region Properties
        /// <summary>
        /// Vertical field of view in degrees.
        /// </summary>
        public float Fov
        {
            get { return fov; }
        }

        public Vector3 EyePosition
        {
            get { return eyePosition; }
        }

        /// <summary>
        /// Normalized direction from the eye to the point looked at.
        /// </summary>
        public Vector3 ViewVector
        {
            get { return viewVector; }
        }

        /// <summary>
        /// The camera's up axis in world space.
        /// </summary>
        public Vector3 YAxis
        {
            get { return yAxis; }
        }

        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        /// <summary>
        /// Built on each read from Fov and the aspect ratio of the device's current viewport.
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get
            {
                float aspectRatio = Engine.Instance.GraphicsDevice.Viewport.AspectRatio;
                return Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fov), aspectRatio, nearPlane, farPlane);
            }
        }
        #endregion

        #region Methods
        public void LookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            eyePosition = eye;
            viewVector = Vector3.Normalize(target - eye);
            viewMatrix = Matrix.CreateLookAt(eye, target, up);
            // The second column of a view matrix is the camera's up axis in world space.
            yAxis = new Vector3(viewMatrix.M12, viewMatrix.M22, viewMatrix.M32);
        }
        #endregion
    }
}
