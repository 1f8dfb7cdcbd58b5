using Tomahawk.Runtime.Rendering;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Scene component with a rendering stage, which defaults to the first value of
    /// Engine.RenderingStages.
    /// </summary>
    public abstract class XRenderableComponent : XSceneComponent
    {
        /// <summary>
        /// Gets or Sets the rendering stage.
        /// </summary>
        public Engine.RenderingStages RenderStage { get { return renderStage; } set { renderStage = value; } }

        private Engine.RenderingStages renderStage;
    }
}
