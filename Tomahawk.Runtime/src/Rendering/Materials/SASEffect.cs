/*
 * Wraps an XNA Effect loaded through a ContentManager: Initialize clones it, builds name-keyed
 * tables of SASParameter and SASTechnique wrappers, and picks a preferred technique per
 * RenderGroup, either by executing the effect's SCRIPT parameter or by taking the first valid
 * technique as the Color fallback. The drawing methods read the static currentRenderGroup, look up
 * that group's preferred technique (falling back to Color), make it the effect's current technique
 * and hand a filled SASScript.Context to it. Per-frame and per-object parameters are cached at
 * load so Update refreshes only one class of them. Surface, quad, scene and external drawing
 * return false here and are overridden by SASSceneEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// This class is an extern effect wrapper for the XNA Effects. It takes any plain
    /// effect file and enhances it so that it offers technique selection, transparency
    /// and rendering support for the XEngine renderer.
    /// </summary>
    public class SASEffect
    {
        /// <summary>
        /// Shared by every SASEffect instance: the draw methods, BeginCommands, EndCommands and
        /// CurrentTechnique all read it, and SASSceneEffect.DrawExternal reassigns it, so changing
        /// it switches the group for all effects at once and it stays set until the next
        /// assignment.
        /// </summary>
        public static RenderGroup currentRenderGroup = RenderGroup.Color;

        /// <summary>
        /// Values index preferredTechniques, with Color (0) the fallback slot. None is -1 and must
        /// never be used as an index.
        /// </summary>
        public enum RenderGroup : int
        {
            None = -1,
            Color,                              //It is recommended to perform color shading in a forward-renderer
            Canvas,                             //Similar to Color, but used for screen-space rendering (screenshader)
            Depth,                              //Outputs depth information and/or stores geometry in the depth-buffer
            Custom_0,                           //Custom shading group 0
            Custom_1,                           //Custom shading group 1
            Custom_2,                           //Custom shading group 2
            Custom_3,                           //Custom shading group 3
            Custom_4,                           //Custom shading group 4
            Custom_5,                           //Custom shading group 5
            Custom_6,                           //Custom shading group 6
            Custom_7,                           //Custom shading group 7
            Custom_8,                           //Custom shading group 8
            Custom_9,                           //Custom shading group 9
            Custom_10,                          //Custom shading group 10
            Custom_11,                          //Custom shading group 11
            Custom_12,                          //Custom shading group 12
            /// <summary>
            /// RenderGroupCount follows Custom_12 and so equals 16, the length of
            /// preferredTechniques; the aliases declared after it reuse existing custom values and
            /// do not enlarge the array.
            /// </summary>
            RenderGroupCount,
            // The names the game gives to custom groups.
            User1_Composite = Custom_0,
            User2_Composite = Custom_1,
            User3_Composite = Custom_2,
            User4_Composite = Custom_3,
            User5_Composite = Custom_4,
            User6_Composite = Custom_5,
            User7_Composite = Custom_6,
            User8_Composite = Custom_7,
            /// <summary>
            /// Generic_0 shares the value 11 with Custom_8, so both names index the same
            /// preferredTechniques slot.
            /// </summary>
            Generic_0 = Custom_8
        };

        public delegate bool DrawGeometryDelegate(string script, RenderGroup group, GraphicsDevice device);
        private DrawGeometryDelegate drawGeometryHandler;

        /// <summary>
        /// A handler must be attached through OnDrawGeometry first, because the delegate is invoked
        /// without a null check; with several handlers attached, only the last one's return value
        /// comes back.
        /// </summary>
        public bool RaiseDrawGeometry(string script, RenderGroup group, GraphicsDevice device)
        {
            return drawGeometryHandler(script, group, device);
        }

        public delegate bool DrawCanvasDelegate(string script, GraphicsDevice device);
        private DrawCanvasDelegate drawCanvasHandler;

        /// <summary>
        /// Same rule as RaiseDrawGeometry: OnDrawCanvas needs a subscriber, and a multicast
        /// delegate returns its last handler's result.
        /// </summary>
        public bool RaiseDrawCanvas(string script, GraphicsDevice device)
        {
            return drawCanvasHandler(script, device);
        }

        /// <summary>
        /// Set once by Initialize; a non-null value marks the instance as already initialized, so
        /// any later Initialize call returns false without reloading.
        /// </summary>
        protected string effectFile;

        internal RenderTarget2D renderSource;

        internal RenderTarget2D renderTarget;

        protected Effect effect;

        /// <summary>
        /// Both tables are created in Initialize with StringComparer.OrdinalIgnoreCase, so
        /// technique and parameter lookups by name ignore case.
        /// </summary>
        protected Dictionary<string, SASTechnique> techniqueTable;

        protected Dictionary<string, SASParameter> parameterTable;

        /// <summary>
        /// Name-indexed wrapper over parameterTable, created in Initialize alongside it.
        /// </summary>
        protected SASEffectParametersCollection parameters;

        /// <summary>
        /// Filled in Initialize with the parameters whose UpdateMode is UpdatePerFrame, and the
        /// next list with those marked UpdatePerObject, so Update walks only one subset instead of
        /// the whole table.
        /// </summary>
        private List<SASParameter> updatePerFrameParameterCache;

        private List<SASParameter> updatePerObjectParameterCache;

        /// <summary>
        /// Leaves the effect unloaded: the tables, caches and effect stay null until Initialize
        /// runs, so it must be called before any lookup, Update or draw member is used.
        /// </summary>
        public SASEffect()
        {
            int effectListCount = (int)RenderManager.Layers.LayerCount;
            EffectListIndex = new int[effectListCount];
            for (int i = 0; i < effectListCount; ++i)
            {
                EffectListIndex[i] = -1;
            }
        }

        public SASEffect(string effectFile, ContentManager content)
        {
            // Initialize is virtual, so a subclass override such as SASSceneEffect's runs here
            // before EffectListIndex is allocated; its boolean result is not kept by the
            // constructor.
            Initialize(effectFile, content);

            int effectListCount = (int)RenderManager.Layers.LayerCount;
            EffectListIndex = new int[effectListCount];
            for (int i = 0; i < effectListCount; ++i)
            {
                EffectListIndex[i] = -1;
            }
        }

        public virtual bool Initialize(string effectFile, ContentManager content)
        {
            if (this.effectFile != null)
            {
                return false;       //Could not perform initialization because this instance was already initialized!
            }
            this.effectFile = effectFile;

            //Initialize all needed structures
            techniqueTable = new Dictionary<string, SASTechnique>(StringComparer.OrdinalIgnoreCase);
            parameterTable = new Dictionary<string, SASParameter>(StringComparer.OrdinalIgnoreCase);
            parameters = new SASEffectParametersCollection(this);
            updatePerFrameParameterCache = new List<SASParameter>();
            updatePerObjectParameterCache = new List<SASParameter>();

            // Loading, cloning and building the tables all happen under Engine.ResourceLock, so
            // the whole load is serialized with other code holding that lock.
            lock (Engine.ResourceLock)
            {
                //Load the actual hlsl Effect from the file
                //Attention: the "effect" needs to be cloned for multiple instances
                Microsoft.Xna.Framework.Graphics.Effect loadedEffect = content.Load<Microsoft.Xna.Framework.Graphics.Effect>(effectFile);
                // ContentManager.Load returns one cached Effect per asset name, so each instance
                // works on its own Clone and its technique or parameter changes stay out of other
                // instances.
                effect = loadedEffect.Clone();

                //Initialize all actual parameters inside the effect
                foreach (EffectParameter parameter in effect.Parameters)
                {
                    SASParameter sasParameter = SASParameterBuilder.Build(parameter);
                    // Dictionary.Add throws ArgumentException on a duplicate key, and because the
                    // table ignores case, two effect parameters whose names differ only in case
                    // would collide here.
                    parameterTable.Add(sasParameter.Name, sasParameter);

                    // Parameters with any other update mode are stored in parameterTable but not
                    // cached, so Update never refreshes them.
                    switch (sasParameter.UpdateMode)
                    {
                        case SASParameter.UpdateType.UpdatePerFrame:
                            {
                                updatePerFrameParameterCache.Add(sasParameter);
                                break;
                            }
                        case SASParameter.UpdateType.UpdatePerObject:
                            {
                                updatePerObjectParameterCache.Add(sasParameter);
                                break;
                            }
                    }
                }

                //Initialize all techniques in the loaded effect
                foreach (EffectTechnique technique in effect.Techniques)
                {
                    SASTechnique sasTechnique = new SASTechnique();
                    // Each technique is initialized against this effect before being stored by
                    // name; Add here has the same case-insensitive duplicate rule as the parameter
                    // table.
                    sasTechnique.Initialize(this, technique);

                    techniqueTable.Add(sasTechnique.Name, sasTechnique);
                }

                //Check if the functionally critical "@SCRIPT" parameter is available, which select
                //the first technique to be active, which is rendered since no explicit technique was selected by external calls.
                bool initialized = false;
                // Get returns null both when SCRIPT is missing and when it is not a
                // SASScriptParameter, and either case takes the else branch.
                SASScriptParameter scriptParameter = Parameters.Get<SASScriptParameter>("SCRIPT");
                if (scriptParameter != null)
                {
                    // This script result is the only thing that sets the return value: with no
                    // SCRIPT parameter, initialized stays false and the method returns false even
                    // when a Color technique was chosen below.
                    initialized = scriptParameter.Execute(this);
                    // The Color slot is read directly here, since GetPreferredTechnique(Color)
                    // falls back to itself; null means the script assigned no Color technique.
                    SASTechnique pTechnique = GetPreferredTechnique(RenderGroup.Color);
                    if (pTechnique == null)
                    {
                        // The effect's own current technique becomes the Color fallback without a
                        // Valid check; if its name is not in the table, TryGetValue yields null
                        // and the slot stays null.
                        techniqueTable.TryGetValue(effect.CurrentTechnique.Name, out pTechnique);
                        preferredTechniques[(int)RenderGroup.Color] = pTechnique;
                    }
                }
                else
                {
                    // Without a script, the first technique in effect order that is Valid becomes
                    // the Color fallback; if none is valid, every slot stays null.
                    foreach (EffectTechnique technique in effect.Techniques)
                    {
                        SASTechnique sasTechnique = null;
                        if (techniqueTable.TryGetValue(technique.Name, out sasTechnique) && sasTechnique.Valid)
                        {
                            preferredTechniques[(int)RenderGroup.Color] = sasTechnique;
                            break;
                        }
                    }
                }
                return initialized;
            }
        }

        private SASTechnique GetFirstValidTechnique(string script)
        {
            // script is a colon-separated list tried in order; for example "Fancy:Simple" returns
            // Simple when Fancy is missing or not Valid, and null when neither qualifies.
            String[] name = script.Split(':');

            foreach (String componentName in name)
            {
                SASTechnique sasTechnique = null;
                if (techniqueTable.TryGetValue(componentName, out sasTechnique) && sasTechnique.Valid)
                {
                    return sasTechnique;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetPreferredTechnique this checks only the group's own slot, with no Color
        /// fallback, so it tells whether that exact group was assigned; passing None (-1) throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool IsTechniqueAvailable(RenderGroup group)
        {
            SASTechnique sasTechnique = null;
            sasTechnique = preferredTechniques[(int)group];
            return sasTechnique != null;
        }

        /// <summary>
        /// Falls back to the Color slot when the group's slot is empty, and returns null only when
        /// both are empty; for example, asking for Depth on an effect whose script set only Color
        /// returns the Color technique.
        /// </summary>
        public SASTechnique GetPreferredTechnique(RenderGroup group)
        {
            SASTechnique sasTechnique = null;
            sasTechnique = preferredTechniques[(int)group];
            if (sasTechnique == null)
            {
                sasTechnique = preferredTechniques[(int)RenderGroup.Color];
            }
            return sasTechnique;
        }

        /// <summary>
        /// Unknown names and invalid techniques leave the slot as it was, unlike SelectTechniques,
        /// which overwrites the slot with null.
        /// </summary>
        public void SetPreferredTechnique(RenderGroup group, string technique)
        {
            SASTechnique sasTechnique = null;
            if (techniqueTable.TryGetValue(technique, out sasTechnique) && sasTechnique.Valid)
            {
                preferredTechniques[(int)group] = sasTechnique;
            }
        }

        public bool SelectTechniques(string script)
        {
            // script has the form GROUP?names, for example "DEPTH?ShadowHi:ShadowLo"; items[1]
            // must exist, so a script without '?' throws IndexOutOfRangeException, and anything
            // after a second '?' is ignored.
            string[] items = script.Split('?');
            string group = items[0];
            string name = items[1];

            // TECHNIQUE and COLOR both target the Color slot, and group names compare
            // case-insensitively; when no listed technique is valid the slot is set to null.
            if (String.Compare(group, "TECHNIQUE", true) == 0 || String.Compare(group, "COLOR", true) == 0)
            {
                preferredTechniques[(int)RenderGroup.Color] = GetFirstValidTechnique(name);
            }
            else if (String.Compare(group, "DEPTH", true) == 0)
            {
                preferredTechniques[(int)RenderGroup.Depth] = GetFirstValidTechnique(name);
            }
            else
            {
                // Any other group name goes through the render manager's GenerateRenderGroupId
                // hook; with no hook installed customGroup stays Color, so the names fill the
                // Color slot, and a hook result of None discards the entry.
                RenderGroup customGroup = RenderGroup.Color;
                if (Engine.Instance.RenderManager.GenerateRenderGroupId != null)
                {
                    customGroup = Engine.Instance.RenderManager.GenerateRenderGroupId(group);
                }

                if (customGroup != RenderGroup.None)
                {
                    preferredTechniques[(int)customGroup] = GetFirstValidTechnique(name);
                }
            }
            // Whatever group was set, the effect's current technique is then synced to the Color
            // technique; the return is true whenever the effect has a current technique, even if
            // this call assigned nothing.
            SASTechnique technique = GetPreferredTechnique(RenderGroup.Color);
            if (technique != null)
            {
                effect.CurrentTechnique = technique.Technique;
            }
            return (effect.CurrentTechnique != null);
        }

        /// <summary>
        /// Refreshes only the cached parameters of the requested class against the environment; any
        /// other UpdateType does nothing, and the result is true in every case.
        /// </summary>
        public bool Update(SASRenderEnvironment environment, SASParameter.UpdateType type)
        {
            switch (type)
            {
                case SASParameter.UpdateType.UpdatePerFrame:
                    {
                        for (int i = 0, maxCount = updatePerFrameParameterCache.Count; i < maxCount; ++i)
                        {
                            updatePerFrameParameterCache[i].Update(environment);
                        }
                        break;
                    }
                case SASParameter.UpdateType.UpdatePerObject:
                    {
                        for (int i = 0, maxCount = updatePerObjectParameterCache.Count; i < maxCount; ++i)
                        {
                            updatePerObjectParameterCache[i].Update(environment);
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Surface, depth-stencil and render-target activation do nothing in the base class and
        /// report false; SASSceneEffect overrides all four.
        /// </summary>
        virtual internal bool LoadSurfaces(GraphicsDevice gd)
        {
            return false;
        }

        virtual internal bool UnloadSurfaces(GraphicsDevice gd)
        {
            return false;
        }

        virtual internal bool ActivateDepthStencilBuffer(string name, GraphicsDevice gd)
        {
            return false;
        }

        virtual internal bool ActivateRenderTarget(int index, string name, GraphicsDevice gd)
        {
            return false;
        }

        /// <summary>
        /// Binds the given vertex and index buffers with their declaration to the device.
        /// </summary>
        public static void Begin(VertexBuffer vertices, IndexBuffer indices, int offset, VertexDeclaration declaration, GraphicsDevice device)
        {
            // For example, a byte offset of 96 with a 32-byte stride binds from vertex 3, and
            // integer division maps an offset of 100 to vertex 3 as well.
            device.Indices = indices;
            // The offset is in bytes; the buffer is bound with the vertex it lands on.
            device.SetVertexBuffer(vertices, offset / declaration.VertexStride);
        }

        public static void End()
        {

        }

        /// <summary>
        /// A base effect owns no screen quad, so this reports false; SASSceneEffect draws one once
        /// its LoadSurfaces has created it.
        /// </summary>
        virtual public bool DrawQuad(GraphicsDevice gd)
        {
            return false;
        }

        virtual public bool DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount, GraphicsDevice device)
        {
            bool success = true;
            // Returns true without drawing when neither the current group nor Color has a
            // technique; otherwise the result comes from the technique's DrawMesh.
            SASTechnique technique = GetPreferredTechnique(currentRenderGroup);
            if (technique != null)
            {
                // The effect's technique is reassigned only when it differs, so consecutive draws
                // in the same group skip the set.
                if (effect.CurrentTechnique != technique.Technique)
                {
                    effect.CurrentTechnique = technique.Technique;
                }
                // Pass handling is left to the technique, so sasPass stays null.
                //Execute the shader box associated with the current shading technique
                SASScript.Context context    = SASScript.Context.EmptyContext;
                // The environment comes from the render manager at draw time, and the technique
                // receives this effect and itself through the context passed by ref.
                context.sasEnvironment       = Engine.Instance.RenderManager.Environment;
                context.sasEffect            = this;
                context.sasTechnique         = technique;
                context.sasPass              = null;
                context.primitiveType        = primitiveType;
                context.baseVertex           = baseVertex;
                context.numVertices          = numVertices;
                context.indexedVertices      = true;
                context.startIndex           = startIndex;
                context.primitiveCount       = primitiveCount;
                context.device               = device;
                success = technique.DrawMesh(ref context);
            }
            return success;
        }

        virtual public bool DrawMesh(ModelMesh mesh, ModelMeshPart part, GraphicsDevice device)
        {
            bool success = true;
            // Same flow as DrawIndexedPrimitives, but the draw range comes from the mesh part; a
            // null part gives a zero range with offset, vertex count, start index and primitive
            // count all 0.
            SASTechnique technique = GetPreferredTechnique(currentRenderGroup);
            if (technique != null)
            {
                if (effect.CurrentTechnique != technique.Technique)
                {
                    effect.CurrentTechnique = technique.Technique;
                }
                //Execute the shader box associated with the current shading technique
                SASScript.Context context    = SASScript.Context.EmptyContext;
                context.sasEnvironment       = Engine.Instance.RenderManager.Environment;
                context.sasEffect            = this;
                context.sasTechnique         = technique;
                context.sasPass              = null;
                // Mesh parts are drawn as triangle lists here.
                context.primitiveType        = PrimitiveType.TriangleList;
                context.baseVertex           = part != null ? part.VertexOffset : 0;
                context.numVertices          = part != null ? part.NumVertices : 0;
                context.indexedVertices      = true;
                context.startIndex           = part != null ? part.StartIndex : 0;
                context.primitiveCount       = part != null ? part.PrimitiveCount : 0;
                context.device               = device;
                success = technique.DrawMesh(ref context);
            }
            return success;
        }

        /// <summary>
        /// Scene and external drawing are only available in SASSceneEffect; here they report false.
        /// </summary>
        virtual public bool DrawScene(GraphicsDevice device)
        {
            return false;
        }

        virtual public bool DrawExternal(string script, GraphicsDevice device)
        {
            return false;
        }

        /// <summary>
        /// Initializes a render block
        /// </summary>
        virtual public bool BeginCommands(GraphicsDevice device)
        {
            bool success = false;
            // Succeeds only when the current group or Color has a technique, and makes it the
            // effect's current technique before the block's draws.
            SASTechnique technique = GetPreferredTechnique(currentRenderGroup);
            if (technique != null)
            {
                if (effect.CurrentTechnique != technique.Technique)
                {
                    effect.CurrentTechnique = technique.Technique;
                }
                success = true;
            }
            return success;
        }

        virtual public bool EndCommands(GraphicsDevice device)
        {
            bool success = false;
            // The same lookup as in BeginCommands decides the result.
            SASTechnique technique = GetPreferredTechnique(currentRenderGroup);
            if (technique != null)
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Name-indexed view over the owning effect's parameterTable; enumerating it yields
        /// KeyValuePair&lt;string, SASParameter&gt; entries, which is the type SASSceneEffect's
        /// foreach loops use.
        /// </summary>
        public class SASEffectParametersCollection : IEnumerable
        {
            protected SASEffect effect;

            public SASEffectParametersCollection(SASEffect effect)
            {
                this.effect = effect;
            }

            public SASParameter this[string index]
            {
                get
                {
                    SASParameter parameter = null;
                    // A missing name gives null rather than throwing, and the lookup ignores case.
                    effect.parameterTable.TryGetValue(index, out parameter);
                    return parameter;
                }
            }

            /// <summary>
            /// Returns null both when the name is absent and when the parameter is of another type,
            /// so callers cannot tell the two cases apart, as with
            /// Get&lt;SASScriptParameter&gt;("SCRIPT").
            /// </summary>
            public T Get<T>(string index)
                where T : SASParameter
            {
                SASParameter parameter = this[index];
                if (parameter == null)
                {
                    return null;
                }
                return parameter as T;
            }

            public IEnumerator GetEnumerator()
            {
                // Enumerates the live dictionary, so adding or removing parameters while iterating
                // throws InvalidOperationException.
                return effect.parameterTable.GetEnumerator();
            }
        }
        
        /// <summary>
        /// The cloned Effect owned by this instance; null until Initialize has run.
        /// </summary>
        public Effect Effect
        {
            get { return effect; }
        }

        /// <summary>
        /// Sized RenderGroupCount (16) and indexed by (int)RenderGroup; slots stay null until
        /// Initialize, SelectTechniques or SetPreferredTechnique fill them.
        /// </summary>
        protected SASTechnique[] preferredTechniques = new SASTechnique[(int)RenderGroup.RenderGroupCount];

        /// <summary>
        /// [get] Returns a list of techniques in this effect
        /// </summary>
        public Dictionary<string, SASTechnique> TechniqueTable
        {
            get { return techniqueTable; }
        }

        /// <summary>
        /// Depends on the static currentRenderGroup, so the same effect reports different
        /// techniques depending on which group is being rendered.
        /// </summary>
        public SASTechnique CurrentTechnique
        {
            get { return GetPreferredTechnique(currentRenderGroup); }
        }

        public SASEffectParametersCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// One slot per render layer (RenderManager.Layers.LayerCount) in both constructors, not
        /// RenderGroupCount.
        /// </summary>
        public int[] EffectListIndex;

        public event DrawGeometryDelegate OnDrawGeometry
        {
            // Synchronized accessors lock the instance while handlers are combined or removed; the
            // Raise methods read the field without that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                drawGeometryHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                drawGeometryHandler -= value;
            }
        }

        public event DrawCanvasDelegate OnDrawCanvas
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                drawCanvasHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                drawCanvasHandler -= value;
            }
        }

        /// <summary>
        /// Bit-flag counterpart of RenderGroup in which each flag is 1 &lt;&lt; (int)group, for
        /// example Depth (2) is 4 and Custom_12 (15) is 32768; None is 0 here, not -1.
        /// </summary>
        [Flags]
        public enum RenderGroupFlags : int
        {
            None = 0,
            Color = 1,                             //It is recommended to perform color shading in a forward-renderer
            Canvas = 2,                            //Similar to Color, but used for screen-space rendering (screenshader)
            Depth = 4,                             //Outputs depth information and/or stores geometry in the depth-buffer
            Custom_0 = 8,                          //Custom shading group 0
            Custom_1 = 16,                         //Custom shading group 1
            Custom_2 = 32,                         //Custom shading group 2
            Custom_3 = 64,                         //Custom shading group 3
            Custom_4 = 128,                        //Custom shading group 4
            Custom_5 = 256,                        //Custom shading group 5
            Custom_6 = 512,                        //Custom shading group 6
            Custom_7 = 1024,                       //Custom shading group 7
            Custom_8 = 2048,                       //Custom shading group 8
            Custom_9 = 4096,                       //Custom shading group 9
            Custom_10 = 8192,                      //Custom shading group 10
            Custom_11 = 16384,                     //Custom shading group 11
            Custom_12 = 32768                      //Custom shading group 12
        };
    };
}
