/*
 * Contract for drawing on a device with a world matrix passed by reference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Interfaces
{
    public interface IRenderable
    {
        void Render(ref Matrix worldMatrix, GraphicsDevice myDevice);
    }
}
