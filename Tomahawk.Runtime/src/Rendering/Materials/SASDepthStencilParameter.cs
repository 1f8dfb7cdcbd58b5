using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// A parameter with the RENDERDEPTHSTENCILTARGET semantic. Since XNA 4.0 a depth-stencil buffer
    /// cannot exist on its own: it belongs to the render target it was created with (see
    /// SASRenderTargetParameter), so there is nothing to create or release here.
    /// </summary>
    public class SASDepthStencilParameter : SASParameter
    {
        public SASDepthStencilParameter(EffectParameter parameter)
            : base(parameter)
        {
        }

        public bool LoadDepthStencilBuffer(GraphicsDevice device)
        {
            return true;
        }

        public bool UnloadDepthStencilBuffer()
        {
            return true;
        }
    }
}
