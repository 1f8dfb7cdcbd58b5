using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.Objects;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Scene;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Utils;

namespace Tomahawk.Runtime.Rendering
{
    /// <summary>
    /// Gathers visible scene nodes per frame, sorts their render commands into lists by layer and
    /// then by effect, and draws them in that order. All storage is preallocated, so a frame
    /// allocates nothing and overflow throws instead of growing.
    /// </summary>
    public class RenderManager
    {
        private static Profile RenderSceneSection = Profile.Get("RenderManager.RenderScene");
        private static Profile RenderCanvasSection = Profile.Get("RenderManager.RenderCanvas");
        private static Profile ExecuteCommandsSection = Profile.Get("RenderManager.ExecuteRenderCommands");

        //--
        // Delegates
        //--
        #region Delegates
        public delegate SASEffect.RenderGroup GenerateRenderGroupIdDelegate(string name);
        #endregion

        //--
        // Enumerations
        //--
        #region Enumerations
        public enum Layers
        {
            Background_1,
            Background_2,
            Background_3,
            Standard,
            Transparency,
            Gameplay_1,
            Gameplay_2,
            Gameplay_3,
            Foreground_1,
            Foreground_2,
            Foreground_3,
            // The layers the game draws in, back to front.
            BackgroundAbsolute,
            Background3,
            Background2,
            Background1,
            BackPlatform,
            Platform,
            Enemies3,
            ForePlatform,
            Foreground1,
            Foreground2,
            Foreground3,
            ForegroundLayer8,
            Over4,
            Shadows,
            Fog,
            Collision,
            Debug,
            Hud,
            HUDContents,

            LayerCount
        }
        #endregion

        //--
        // Helper Classes
        //--
        #region Helper Classes
        internal class CommandQueue
        {
            /// <summary>
            /// Fixed pool of reusable RenderCommand objects, handed out from the top index
            /// downward; Reset makes the whole pool available again without freeing anything.
            /// </summary>
            private RenderCommand[] CommandList;
            private int CommandCounter;

            public int MAX_RENDER_COMMANDS = 1000;

            public CommandQueue()
            {
                CommandList = new RenderCommand[MAX_RENDER_COMMANDS];
                for (int i = 0; i < MAX_RENDER_COMMANDS; i++)
                    CommandList[i] = new RenderCommand();

                // Counter points at the next free slot, so a full pool starts at index 999 and an
                // exhausted pool sits at -1.
                CommandCounter = MAX_RENDER_COMMANDS - 1;
            }

            public RenderCommand Get()
            {
                if (CommandCounter >= 0) // fastest way
                {
                    // Decrementing first and returning slot Counter + 1 hands out the slot the
                    // counter pointed at; with 1000 commands the calls return 999, 998 and so on
                    // down to 0.
                    CommandCounter--;
                    return CommandList[CommandCounter + 1];
                }

                // Reached on the 1001st Get before any Reset; the pool is never enlarged at
                // runtime.
                throw new Exception("Too many render commands in this list. Increase the limit of render command per list");
            }

            /// <summary>
            /// Commands already handed out are not cleared here, so they are reissued as they are
            /// and every field must be set again by the builder.
            /// </summary>
            public void Reset()
            {
                CommandCounter = MAX_RENDER_COMMANDS - 1;
            }
        }

        /// <summary>
        /// Visible scene nodes for one render group, filled while the scene is visited and read
        /// back when the scene shader draws that group.
        /// </summary>
        internal class RenderSceneNodeList
        {
            public SceneNode[] NodeList;
            public int NodeCounter;

            public int MAX_VISIBLE_NODES = 1000;

            public RenderSceneNodeList()
            {
                NodeList = new SceneNode[MAX_VISIBLE_NODES];
                NodeCounter = 0;
            }

            public void Add(SceneNode node)
            {
                if (NodeCounter < MAX_VISIBLE_NODES)
                {
                    NodeList[NodeCounter] = node;
                    NodeCounter++;
                }
                else
                {
                    throw new Exception("Too many visible nodes in scene. Increase the limit of visible scene nodes");
                }
            }

            /// <summary>
            /// Keeps the node references so the array is not rewritten each frame; Clear also drops
            /// them so the nodes can be collected.
            /// </summary>
            public void Reset()
            {
                NodeCounter = 0;
            }

            public void Clear()
            {
                for (int i = 0; i < MAX_VISIBLE_NODES; i++)
                    NodeList[i] = null;

                NodeCounter = 0;
            }
        }

        /// <summary>
        /// Ordered list of commands for one layer and effect pair; commands keep the order in which
        /// the scene added them.
        /// </summary>
        internal class CommandList
        {
            public RenderCommand[] List;
            public int Counter;

            public int MAX_RENDER_COMMANDS = 1000;

            public CommandList()
            {
                List = new RenderCommand[MAX_RENDER_COMMANDS];
                Counter = 0;
            }

            public void Add(RenderCommand node)
            {
                if (Counter < MAX_RENDER_COMMANDS)
                {
                    List[Counter] = node;
                    Counter++;
                }
                else
                {
                    throw new Exception("Too many render commands were stored. Increase the limit of render commands");
                }
            }

            public void Reset()
            {
                Counter = 0;
            }

            public void Clear()
            {
                for (int i = 0; i < MAX_RENDER_COMMANDS; i++)
                    List[i] = null;

                Counter = 0;
            }
        }

        /// <summary>
        /// Per layer, up to MAX_FX_PER_LAYER effect slots, each with its own command list. Slot
        /// order is the order in which effects first appear in that layer during the frame, and
        /// that is the drawing order.
        /// </summary>
        internal class CommandListPerLayerPerEffect
        {
            public CommandList[][] List;
            public SASEffect[][] Effects;
            public int[] FxCounters;

            public int MAX_FX_PER_LAYER = 10;

            public CommandListPerLayerPerEffect()
            {
                List = new CommandList[(int)Layers.LayerCount][];
                Effects = new SASEffect[(int)Layers.LayerCount][];
                FxCounters = new int[(int)Layers.LayerCount];
                for (int i = 0; i < (int)Layers.LayerCount; i++)
                {
                    List[i] = new CommandList[MAX_FX_PER_LAYER];
                    Effects[i] = new SASEffect[MAX_FX_PER_LAYER];
                    FxCounters[i] = 0;

                    for (int j = 0; j < MAX_FX_PER_LAYER; j++)
                    {
                        List[i][j] = new CommandList();
                        Effects[i][j] = null;
                    }
                }
            }

            /// <summary>
            /// Always claims a new slot and never searches for fx. Callers must first check
            /// fx.EffectListIndex for the layer, or the same effect gets two slots and is drawn
            /// twice.
            /// </summary>
            public int GetCommandList(int layer, SASEffect fx)
            {
                if (FxCounters[layer] < MAX_FX_PER_LAYER)
                {
                    FxCounters[layer]++;
                    Effects[layer][FxCounters[layer] - 1] = fx;
                    return FxCounters[layer] - 1;
                }
                else
                {
                    throw new Exception("Too many Effects operating in the current layer. Increase the limit of Effects allowed per render layer.");
                }
            }

            /// <summary>
            /// Also sets each stored effect's EffectListIndex for that layer back to -1. Without
            /// this, an effect would keep pointing at a slot that may now belong to another effect.
            /// </summary>
            public void Clear()
            {
                for (int i = 0; i < (int)Layers.LayerCount; i++)
                {
                    FxCounters[i] = 0;

                    for (int j = 0; j < MAX_FX_PER_LAYER; j++)
                    {
                        List[i][j].Reset();
                        if (Effects[i][j] != null)
                        {
                            Effects[i][j].EffectListIndex[i] = -1;
                            Effects[i][j] = null;
                        }
                    }
                }
            }
        }
        #endregion

        //--
        // Parameters
        //--
        #region Parameters
        // utils
        public GenerateRenderGroupIdDelegate GenerateRenderGroupId;

        // environment
        protected SASRenderEnvironment environment = new SASRenderEnvironment();

        // rendering lists
        private CommandQueue renderCommandPool = new CommandQueue();
        /// <summary>
        /// One list per render group, indexed by the SASEffect.RenderGroup value cast to int; 16
        /// entries.
        /// </summary>
        internal RenderSceneNodeList[] renderNodes;
        internal CommandListPerLayerPerEffect renderCommands;
        /// <summary>
        /// Equals the number of Layers values before LayerCount; ExecuteCommands walks this many
        /// layers.
        /// </summary>
        private int MAX_LAYER_IDX = (int)Layers.LayerCount;
        #endregion

        // shader overrides
        private SASMaterial objectShaderOverride;
        private SASMaterial sceneShader;

        //--
        // Properties
        //--
        #region Properties
        public SASRenderEnvironment Environment
        {
            get { return environment; }
        }

        public SASMaterial ObjectShaderOverride
        {
            get { return objectShaderOverride; }
            set { objectShaderOverride = value; }
        }

        public SASMaterial SceneShader
        {
            get { return sceneShader; }
            // The old shader's surfaces are released before the new one loads its own. The setter
            // assumes value is not null.
            set
            {
                // unload old
                if (sceneShader != null)
                {
                    sceneShader.Effect.UnloadSurfaces(Engine.Instance.GraphicsDevice);
                    sceneShader.Effect.OnDrawGeometry -= OnDrawGeometry;
                    sceneShader.Effect.OnDrawCanvas -= OnDrawCanvas;
                }

                // set new
                sceneShader = value;

                // hook-up material
                sceneShader.Effect.LoadSurfaces(Engine.Instance.GraphicsDevice);
                // The handlers are removed from the previous shader above, so each is added once.
                sceneShader.Effect.OnDrawGeometry += OnDrawGeometry;
                sceneShader.Effect.OnDrawCanvas += OnDrawCanvas;
            }
        }
        #endregion

        //--
        // Initialization Methods
        //--
        #region Initialization Methods
        public RenderManager()
        {
            renderCommands = new CommandListPerLayerPerEffect();

            // build list of visible nodes
            int scenechunkcnt = (int)SASEffect.RenderGroup.RenderGroupCount;
            // One list per render group; PostRender and ClearSceneNodeCache loop over the same
            // count.
            renderNodes = new RenderSceneNodeList[scenechunkcnt];

            for (int i = 0; i < scenechunkcnt; i++)
                renderNodes[i] = new RenderSceneNodeList();
        }
        #endregion

        //--
        // Methods
        //--
        #region Methods
        internal RenderCommand BuildRenderCommand(Microsoft.Xna.Framework.Graphics.ModelMesh mesh, Microsoft.Xna.Framework.Graphics.ModelMeshPart part, ref Matrix worldMatrix, SASMaterial material)
        {
            // Takes a command from the frame pool, so building more than 1000 commands between
            // pool resets throws.
            RenderCommand command = renderCommandPool.Get();

            command.indexBuffer = part.IndexBuffer;
            command.vertexBuffer = part.VertexBuffer;
            command.vertexDeclaration = part.VertexBuffer.VertexDeclaration;
            command.streamOffset = 0;
            command.context.primitiveType = PrimitiveType.TriangleList;
            // These part fields are guarded against null, but part.VertexBuffer above is read
            // without a guard.
            command.context.baseVertex = part != null ? part.VertexOffset : 0;
            command.context.numVertices = part != null ? part.NumVertices : 0;
            command.context.indexedVertices = true;
            command.context.startIndex = part != null ? part.StartIndex : 0;
            command.context.primitiveCount = part != null ? part.PrimitiveCount : 0;
            command.world = worldMatrix;
            command.material = material;

            return command;
        }

        internal RenderCommand BuildRenderCommand(MaterialQuad quad, ref Matrix worldMatrix, SASMaterial material)
        {
            RenderCommand command = renderCommandPool.Get();

            command.indexBuffer = quad.Indices;
            command.vertexBuffer = quad.Vertices;
            command.vertexDeclaration = quad.Declaration;
            command.streamOffset = 0;
            command.context.primitiveType = PrimitiveType.TriangleList;
            command.context.baseVertex = 0;
            // A quad is four indexed vertices drawn as two triangles.
            command.context.numVertices = 4;
            command.context.indexedVertices = true;
            command.context.startIndex = 0;
            command.context.primitiveCount = 2;
            command.world = worldMatrix;
            command.material = material;

            return command;
        }

        internal RenderCommand BuildRenderCommand(Tomahawk.Runtime.Rendering.Particles.ParticleSystem particles,
            int firstParticle, int particleCount, ref Matrix worldMatrix, Tomahawk.Runtime.Rendering.Particles.SASParticles material)
        {
            RenderCommand command = renderCommandPool.Get();

            command.indexBuffer = null;
            command.vertexBuffer = particles.VertexBuffer;
            command.vertexDeclaration = particles.VertexDeclaration;
            command.streamOffset = 0;
            // Particles are drawn unindexed, two triangles (six vertices) each, since XNA 4.0 has no
            // point sprites. baseVertex holds the first particle's first vertex.
            command.context.primitiveType = PrimitiveType.TriangleList;
            command.context.baseVertex = firstParticle * 6;
            command.context.numVertices = 1;
            command.context.indexedVertices = false;
            command.context.startIndex = 0;
            command.context.primitiveCount = particleCount * 2;
            command.world = worldMatrix;
            command.material = material;

            return command;
        }

        internal RenderCommand BuildRenderCommand(Tomahawk.Runtime.Rendering.LightningBolts.LightningBolt bolt, int vertexCount, int primitiveCount, ref Matrix worldMatrix, Tomahawk.Runtime.Rendering.LightningBolts.SASLightningBolt material)
        {
            RenderCommand command = renderCommandPool.Get();

            command.indexBuffer = bolt.IndexBuffer;
            command.vertexBuffer = bolt.VertexBuffer;
            command.vertexDeclaration = bolt.VertexDeclaration;
            command.streamOffset = 0;
            command.context.primitiveType = PrimitiveType.TriangleList;
            command.context.baseVertex = 0;
            command.context.numVertices = vertexCount;
            command.context.indexedVertices = true;
            command.context.startIndex = 0;
            command.context.primitiveCount = primitiveCount;
            command.world = worldMatrix;
            command.material = material;

            return command;
        }

        public void ClearRenderCommandPool()
        {
            renderCommandPool.Reset();
        }

        internal bool ReloadSurfaces(GraphicsDevice device)
        {
            bool ok = false;

            // reload content that isn't really managed by the content manager. should then hook itself up to the content manager for
            // easy and future loading
            if (sceneShader != null && sceneShader.Effect != null)
                ok = sceneShader.Effect.LoadSurfaces(device);

            return ok;
        }

        /// <summary>
        /// Called by the scene shader for each geometry pass: renders the nodes visited for that
        /// group, which queue commands through AddCommand, and then draws everything queued so far.
        /// </summary>
        protected bool OnDrawGeometry(
            string script, SASEffect.RenderGroup group, GraphicsDevice device)
        {
            // process command list
            if (group != SASEffect.RenderGroup.None)
            {
                // The group's enum value is used directly as the renderNodes index, so it must be
                // less than 16.
                RenderSceneNodeList list = renderNodes[(int)group];
                for (int i = 0; i < list.NodeCounter; i++)
                    list.NodeList[i].Render(device, false);
            }

            // render any commands queued up
            ExecuteCommands(device);

            // mark as handled
            return true;
        }

        protected bool OnDrawCanvas(
            string script, GraphicsDevice device)
        {
            // special case for canvases
            Engine.Instance.CanvasManager.Render();

            // mark as handled
            return true;
        }

        /// <summary>
        /// Sorts a command into the list for its layer and effect. With an object shader override,
        /// every command goes to the override's list, and the command's own material is replaced by
        /// the override.
        /// </summary>
        internal bool AddCommand(RenderCommand command, Layers layer)
        {
            // THIS METHOD ASSUMES THAT ALL OF THE PARAMETERS ARE CORRECT. THIS INCLUDES ALL THREADING AND LOCKING. 
            // CHECK THAT ALL OF THE USAGE IS CORRECT BEFORE ATTEMPTING TO MESS AROUND WITH THIS METHOD

            CommandList commandList = null;
            int _layer = (int)layer;

            // material override
            if (objectShaderOverride != null)
            {
                // get the layer for the operative effect
                int j = objectShaderOverride.Effect.EffectListIndex[_layer];
                // -1 means this effect has no slot in this layer yet for the current frame. The
                // index is cached on the effect so later commands skip the lookup.
                if (j == -1)
                {
                    j = renderCommands.GetCommandList(_layer, objectShaderOverride.Effect);
                    objectShaderOverride.Effect.EffectListIndex[_layer] = j;
                }

                // gather in list
                commandList = renderCommands.List[_layer][j];
                command.material = objectShaderOverride;
                commandList.Add(command);
            }

            // normal material
            else
            {
                // get the layer for the operative effect
                int j = command.material.Effect.EffectListIndex[_layer];
                if (j == -1)
                {
                    j = renderCommands.GetCommandList(_layer, command.material.Effect);
                    command.material.Effect.EffectListIndex[_layer] = j;
                }

                // gather in list
                commandList = renderCommands.List[_layer][j];
                commandList.Add(command);
            }

            return true;
        }

        internal void AddVisitedRenderNode(SceneNode node, int layerIdx)
        {
            renderNodes[layerIdx].Add(node);
        }

        /// <summary>
        /// Visiting the scene fills renderNodes through AddVisitedRenderNode; no drawing happens
        /// here.
        /// </summary>
        internal bool PreRender(GraphicsDevice device)
        {
            // build a command batch for rendering the current scene
            Engine.Instance.SceneManager.Visit(Tomahawk.Runtime.Scene.SceneManager.VisitSceneFlags.AllRenderableNodes);

            return true;
        }

        /// <summary>
        /// Run after drawing. Only the counters are reset, so node references and pooled commands
        /// are kept for reuse next frame.
        /// </summary>
        internal bool PostRender(GraphicsDevice device)
        {
            // reset visited scene nodes
            int scenechunkcnt = (int)SASEffect.RenderGroup.RenderGroupCount;
            for (int i = 0; i < scenechunkcnt; i++)
                renderNodes[i].Reset();

            // reset render command pool
            renderCommandPool.Reset();

            return true;
        }

        public void ClearSceneNodeCache()
        {
            int scenechunkcnt = (int)SASEffect.RenderGroup.RenderGroupCount;
            for (int i = 0; i < scenechunkcnt; i++)
                renderNodes[i].Clear();
        }

        // Executes the pending render commands ordered by Layer and Effect
        protected bool ExecuteCommands(GraphicsDevice device)
        {
            // Draws layer by layer, and within a layer effect by effect in slot order. Each effect
            // gets per-frame parameters once and per-object parameters once per command. One
            // failed command sets the result false but drawing goes on.
            bool ok = true;

            // renders the current render commands in a specific order. For each layer, it iterates through all the 
            // registered SAS.Effects. For each effect within the layer, it iterates and renders the registered render
            // commands (based on the order defined by the scene). There are some overrides to the behavior.
            // 
            // - if a Effect material override, the loop for rendering per Effect is ignored, instead a single loop is performed 
            //   where all the render commands are rendered

            // reset per frame stats ie. count textures..materials..render calls?
            environment.cache.ResetAll();

            // planned layout of the rendering sections
            // 
            // Background1
            // Background2
            // Background3
            // Standard
            // Transparency
            // Gameplay1
            // Gameplay2
            // Gameplay3
            // Foreground1
            // Foreground2
            // Foreground3

            // basic layout of the rendering..
            // effectA = color effect, with layer standard  240
            // effectB = wet effect, with layer standard    1
            // effectC = alpha blend, with layer standard   240
            // effectD = alpha blend, with layer foreground 120
            //
            // in this scenario, all of the standard layers will be executed before the foreground layers. the 3 different standard layer
            // will use 2 primary effects (ABC), and for each effect they will render all the corresponding render commands based on the order
            // set within the scene. so we might have the following execution stack
            // 
            // setEffectA
            //    renderCommand  layer-standard
            //       renderCommand  layer-standard
            //       renderCommand  layer-standard
            //       renderCommand  layer-standard
            // setEffectB
            //    renderCommand  layer-standard
            //       renderCommand  layer-standard
            // setEffectC
            //    renderCommand  layer-standard
            //       renderCommand  layer-standard
            //    renderCommand  layer-foreground
            //    renderCommand  layer-foreground
            //
            // this means that all of the effect shaders have to be updated only twice per frame, once for the standard batch and once for the
            // foreground batch. there is no need to force the material to switch shaders, because that state is resolved in the ordering of
            // the commands by Effect in the beginning.


            // for all of the layers..
            for (int cLayer = 0; cLayer < MAX_LAYER_IDX; cLayer++)
            {
                // for all the effects in the current layer..
                for (int cEffect = 0; cEffect < renderCommands.FxCounters[cLayer]; cEffect++)
                {
                    // update per scene parameters in assigned shader
                    SASEffect fx = renderCommands.Effects[cLayer][cEffect];
                    // Per-frame parameters are set once for each layer and effect pair, before
                    // that effect's commands begin.
                    fx.Update(environment, SASParameter.UpdateType.UpdatePerFrame);

                    // init commands
                    fx.BeginCommands(device);

                    // process command list
                    CommandList list = renderCommands.List[cLayer][cEffect];
                    for (int cRender = 0; cRender < list.Counter; cRender++)
                    {
                        RenderCommand command = list.List[cRender];


                        // update per frame parameters in assigned shader
                        environment.cache.ResetPerObjectMatrices();
                        // The environment carries one command's material maps and world matrix at
                        // a time, so it must be filled before the per-object update for that
                        // command.
                        environment.DiffuseMap = command.material.DiffuseMap;
                        environment.NormalMap = command.material.NormalMap;
                        environment.SpecularMap = command.material.SpecularMap;
                        environment.EnvironmentMap = command.material.EnvironmentMap;
                        environment.LightMap = command.material.LightMap;
                        environment.world = command.world;
                        fx.Update(environment, SASParameter.UpdateType.UpdatePerObject);

                        // render
                        ok &= command.Execute(environment, device);
                        // Each command is cleared and each list reset right after drawing, so
                        // queued commands are drawn only once. Effect slots stay assigned until
                        // ClearCommands.
                        command.Clear();
                    }
                    list.Reset();

                    // close off shader
                    fx.EndCommands(device);
                }
            }

            // reset all
            environment.cache.ResetBuffers();
            return ok;
        }

        /// <summary>
        /// Frees every layer and effect slot and resets each effect's cached index, then returns
        /// all pooled commands.
        /// </summary>
        internal bool ClearCommands()
        {
            renderCommands.Clear();
            renderCommandPool.Reset();

            return true;
        }
        #endregion
    }
}
