using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// A texture parameter with the RENDERCOLORTARGET semantic: the engine makes a render target
    /// for it, draws into it, and then hands the result to the parameter as its texture. The size
    /// annotations of SAS are lost in MonoGame's effect format, so the target takes the back
    /// buffer's size, with its own depth buffer.
    /// </summary>
    public class SASRenderTargetParameter : SASParameter
    {
        private RenderTarget2D renderTarget;

        public SASRenderTargetParameter(EffectParameter parameter)
            : base(parameter)
        {
        }

        public RenderTarget2D RenderTarget
        {
            get { return renderTarget; }
        }

        public bool LoadRenderTarget(GraphicsDevice device)
        {
            PresentationParameters presentation = device.PresentationParameters;
            renderTarget = new RenderTarget2D(device, presentation.BackBufferWidth, presentation.BackBufferHeight,
                false, SurfaceFormat.Color, DepthFormat.Depth24);
            return true;
        }

        public bool UnloadRenderTarget()
        {
            if (renderTarget != null)
            {
                renderTarget.Dispose();
                renderTarget = null;
            }
            return true;
        }
    }
}
