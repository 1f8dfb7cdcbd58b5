using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// Wraps one technique of an SAS effect. In SAS the technique's Script annotation drives the
    /// drawing; MonoGame's effect format keeps no annotation values, so each technique runs the
    /// script its kind implies: an object technique draws the primitives once with each pass, a
    /// scene technique renders the scene into the effect's render target and then draws the screen
    /// quad through its passes.
    /// </summary>
    public class SASTechnique
    {
        private SASEffect effect;
        private EffectTechnique technique;

        public void Initialize(SASEffect effect, EffectTechnique technique)
        {
            this.effect = effect;
            this.technique = technique;
        }

        public string Name
        {
            get { return technique.Name; }
        }

        public EffectTechnique Technique
        {
            get { return technique; }
        }

        /// <summary>
        /// A technique with no pass has nothing to draw with.
        /// </summary>
        public bool Valid
        {
            get { return technique.Passes.Count > 0; }
        }

        /// <summary>
        /// Draws the context's primitives once with each pass; the buffers must be bound already.
        /// </summary>
        public bool DrawMesh(ref SASScript.Context context)
        {
            GraphicsDevice device = context.device;
            for (int i = 0; i < technique.Passes.Count; i++)
            {
                context.sasPass = technique.Passes[i];
                context.sasPass.Apply();
                if (context.indexedVertices)
                    device.DrawIndexedPrimitives(context.primitiveType, context.baseVertex, context.startIndex, context.primitiveCount);
                else
                    device.DrawPrimitives(context.primitiveType, context.baseVertex, context.primitiveCount);
            }
            return true;
        }

        /// <summary>
        /// Renders the color group and then the canvas into the effect's first render-target
        /// parameter (cleared to the engine's clear color first), publishes the target as that
        /// parameter's texture, and draws the screen quad through each pass onto the back buffer.
        /// The layers are painted back to front, so geometry draws with no depth test and no
        /// culling. An effect without a render-target parameter renders straight to the back buffer.
        /// </summary>
        public bool DrawScene(GraphicsDevice device)
        {
            string target = null;
            foreach (KeyValuePair<string, SASParameter> entry in effect.Parameters)
            {
                if (entry.Value is SASRenderTargetParameter)
                {
                    target = entry.Key;
                    break;
                }
            }

            bool success = true;
            if (target != null)
                success &= effect.ActivateRenderTarget(0, target, device);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Engine.Instance.ClearColor, 1.0f, 0);
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            success &= effect.DrawExternal("COLOR", device);
            success &= effect.DrawExternal("CANVAS", device);

            if (target != null)
            {
                // Unbinding hands the finished target to its parameter as a texture.
                success &= effect.ActivateRenderTarget(0, "", device);
                for (int i = 0; i < technique.Passes.Count; i++)
                {
                    technique.Passes[i].Apply();
                    success &= effect.DrawQuad(device);
                }
            }
            return success;
        }
    }
}
