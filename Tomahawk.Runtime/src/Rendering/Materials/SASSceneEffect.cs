/*
 * Scene-level effect: it reports successful initialization only when its SCRIPT parameter is of
 * the Scene class, creates and releases the render-target and depth-stencil surfaces its
 * parameters describe plus a screen quad, and records which named target each slot has bound.
 * Per-mesh and per-primitive draws are refused; DrawScene runs the current technique's scene
 * drawing, and DrawExternal switches the shared currentRenderGroup and forwards to the geometry or
 * canvas handlers. LoadSurfaces must run before DrawQuad can draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Tomahawk.Runtime.Rendering.Materials
{
    public class SASSceneEffect : SASEffect
    {
        internal ScreenQuad screenQuad;

        /// <summary>
        /// Holds only the name last passed to ActivateDepthStencilBuffer.
        /// </summary>
        internal string currentDepthStencilBuffer = "";

        /// <summary>
        /// Maps a render-target slot index to the parameter name last activated for it.
        /// </summary>
        internal Dictionary<int, string> currentRenderTarget = new Dictionary<int, string>();

        public SASSceneEffect()
            : base()
        {

        }

        public SASSceneEffect(string effectFile, ContentManager content)
            : base(effectFile, content)
        {

        }

        override public bool Initialize(string effectFile, ContentManager content)
        {
            // The base result is the SCRIPT execution result, so a scene effect loads only when
            // SCRIPT exists, executes successfully and is of the Scene class; a second call fails
            // in the base.
            bool success = base.Initialize(effectFile, content);
            if (success)
            {
                SASScriptParameter scriptParameter = Parameters.Get<SASScriptParameter>("SCRIPT");
                success = scriptParameter != null && scriptParameter.ScriptClass == SASScriptParameter.ScriptClassType.Scene;
            }
            return success;
        }

        override internal bool LoadSurfaces(GraphicsDevice gd)
        {
            bool success = true;
            // Every render-target and depth-stencil parameter is loaded, and success is ANDed, so
            // one failure makes the result false while the rest are still attempted; the quad is
            // created regardless.
            foreach (KeyValuePair<string, SASParameter> parameter in parameters)
            {
                if (parameter.Value is SASRenderTargetParameter)
                {
                    success &= (parameter.Value as SASRenderTargetParameter).LoadRenderTarget(gd);
                }
                if (parameter.Value is SASDepthStencilParameter)
                {
                    success &= (parameter.Value as SASDepthStencilParameter).LoadDepthStencilBuffer(gd);
                }
            }
            screenQuad = new ScreenQuad(gd);
            return success;
        }

        override internal bool UnloadSurfaces(GraphicsDevice gd)
        {
            bool success = true;
            foreach (KeyValuePair<string, SASParameter> entry in parameters)
            {
                SASParameter parameter = entry.Value;
                if (parameter is SASRenderTargetParameter)
                {
                    success &= (parameter as SASRenderTargetParameter).UnloadRenderTarget();
                }
                if (parameter is SASDepthStencilParameter)
                {
                    success &= (parameter as SASDepthStencilParameter).UnloadDepthStencilBuffer();
                }
            }
            // The quad is disposed and nulled so DrawQuad reports false until LoadSurfaces runs
            // again.
            if (screenQuad != null)
            {
                screenQuad.Dispose();
                screenQuad = null;
            }
            return success;
        }

        /// <summary>
        /// Since XNA 4.0 the depth buffer belongs to the bound render target, so there is no
        /// device buffer to swap; only the name is recorded.
        /// </summary>
        override internal bool ActivateDepthStencilBuffer(string name, GraphicsDevice gd)
        {
            bool success = true;
            currentDepthStencilBuffer = name;
            return success;
        }

        override internal bool ActivateRenderTarget(int index, string name, GraphicsDevice gd)
        {
            bool success = true;
            SASParameter parameterNew = Parameters[name];
            // A name that is not a render-target parameter binds null, which in XNA 4 restores the
            // back buffer.
            if (parameterNew != null && parameterNew is SASRenderTargetParameter)
            {
                SASRenderTargetParameter newSurface = (SASRenderTargetParameter)parameterNew;
                // SetRenderTarget binds a single target whatever index is, so index only keys the
                // bookkeeping table.
                gd.SetRenderTarget(newSurface.RenderTarget);
            }
            else
            {
                gd.SetRenderTarget(null);
            }

            string oldName = null;
            if (currentRenderTarget.TryGetValue(index, out oldName))
            {
                // Only a name that is not a parameter at all drops the entry, and the assignment after
                // this block adds it again right away.
                if (parameterNew == null)
                {
                    //If the render-target has currently no new target bound, remove it from the table.
                    currentRenderTarget.Remove(index);
                }
                // The target previously recorded for this slot has its render target handed to
                // SetTextureValue as a texture; for example, switching slot 0 from "SceneColor" to
                // "Blur" binds Blur and stores SceneColor's surface as its texture value.
                parameterNew = Parameters[oldName];
                if (parameterNew != null && parameterNew is SASRenderTargetParameter)
                {
                    SASRenderTargetParameter oldSurface = (SASRenderTargetParameter)parameterNew;
                    Texture resolvedSurface = oldSurface.RenderTarget;
                    oldSurface.SetTextureValue(ref resolvedSurface);
                }
            }
            // The slot records the new name even when it was not a render-target parameter.
            currentRenderTarget[index] = name;
            return success;
        }

        override public bool DrawQuad(GraphicsDevice gd)
        {
            if (screenQuad != null)
            {
                screenQuad.Render(Vector2.One * -1, Vector2.One * 1, gd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scene effects draw only through DrawScene and DrawQuad; per-primitive and per-mesh draws
        /// return false.
        /// </summary>
        override public bool DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount, GraphicsDevice device) { return false; }

        override public bool DrawMesh(ModelMesh mesh, ModelMeshPart part, GraphicsDevice device) { return false; }

        override public bool DrawScene(GraphicsDevice device)
        {
            bool success = true;
            // When the current technique's name is not in the table, nothing is drawn and success
            // stays true.
            SASTechnique technique = null;
            // The technique comes from the effect's current technique, not preferredTechniques;
            // per-frame parameters are refreshed before it draws.
            if (techniqueTable.TryGetValue(effect.CurrentTechnique.Name, out technique))
            {
                Update(Engine.Instance.RenderManager.Environment, SASParameter.UpdateType.UpdatePerFrame);
                //Execute the shader box associated with the current shading technique
                success = technique.DrawScene(device);
            }
            return success;
        }

        override public bool DrawExternal(string script, GraphicsDevice device)
        {
            // Names compare case-insensitively; each branch sets the static currentRenderGroup,
            // which every SASEffect's draw methods read and which stays set after this returns.
            if (String.Compare(script, "COLOR", true) == 0)
            {
                currentRenderGroup = RenderGroup.Color;
                return RaiseDrawGeometry(script, currentRenderGroup, device);
            }
            else if (String.Compare(script, "CANVAS", true) == 0)
            {
                currentRenderGroup = RenderGroup.Canvas;
                return RaiseDrawCanvas(script, device);
            }
            else if (String.Compare(script, "DEPTH", true) == 0)
            {
                currentRenderGroup = RenderGroup.Depth;
                return RaiseDrawGeometry(script, currentRenderGroup, device);
            }
            else if (Engine.Instance.RenderManager.GenerateRenderGroupId != null)
            {
                // An unrecognized name goes through the render manager's generator, which may
                // return None; without a generator the geometry handler receives Color and
                // currentRenderGroup keeps its previous value.
                currentRenderGroup = Engine.Instance.RenderManager.GenerateRenderGroupId(script);
                return RaiseDrawGeometry(script, currentRenderGroup, device);
            }
            return RaiseDrawGeometry(script, RenderGroup.Color, device);
        }
    }
}
