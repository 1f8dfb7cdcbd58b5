/*
 * Chooses the SASParameter class that wraps an effect parameter by comparing its semantic, or for
 * scripts its name, ignoring case. Anything unmatched gets a plain SASParameter.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// Picks the SASParameter class for an effect parameter from its name and semantic.
    /// </summary>
    public static class SASParameterBuilder
    {
        public static SASParameter Build(EffectParameter parameter)
        {
            // The tests run in order, so a parameter named SCRIPT that has a target semantic still
            // becomes a render target.
            if (String.Compare(parameter.Semantic, "RENDERCOLORTARGET", true) == 0)
                return new SASRenderTargetParameter(parameter);
            if (String.Compare(parameter.Semantic, "RENDERDEPTHSTENCILTARGET", true) == 0)
                return new SASDepthStencilParameter(parameter);
            if (String.Compare(parameter.Name, "SCRIPT", true) == 0 || String.Compare(parameter.Semantic, "STANDARDSGLOBAL", true) == 0)
                return new SASScriptParameter(parameter);
            return new SASParameter(parameter);
        }
    }
}
