using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Canvas
{
    /// <summary>
    /// Anything drawn by a canvas renderer; Visible lets it stay queued without being drawn.
    /// </summary>
    public interface ICanvasPrimitive
    {
        bool Visible { get; set; }
    }
    /// <summary>
    /// Primitives are registered and removed through AddPrimitive and RemovePrimitive; Initialize
    /// is called before rendering begins.
    /// </summary>
    public interface ICanvasPrimitiveRenderer
    {
        /// <summary>
        /// Called by the canvas layer
        /// </summary>
        void Render();
        /// <summary>
        /// Called before the rendering loop
        /// </summary>
        /// <param name="graphicsDevice"></param>
        void Initialize(GraphicsDevice graphicsDevice);
        /// <summary>
        /// Adds a primitive rendering subclass to the rendering queue
        /// </summary>
        /// <param name="newPrimitive"></param>
        void AddPrimitive(ICanvasPrimitive newPrimitive);
        /// <summary>
        /// Removes a primitive from the rendering queue
        /// </summary>
        /// <param name="primitive"></param>
        void RemovePrimitive(ICanvasPrimitive primitive);
    }
}
