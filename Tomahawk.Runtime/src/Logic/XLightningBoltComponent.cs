/*
 * Lightning bolt component. It holds a serialized list of emitters. On initialization, each
 * emitter builds a LightningBolt from its settings, start and end points and resource pool, then
 * attaches it to a new child of the component's scene node. Each update first counts down an
 * optional timeout that disables every emitter when it runs out. It then passes the node's world
 * matrix to each emitter, which turns the active camera's view vector into node-local space for
 * its bolt. The component reports ready only when the base resources and every emitter's bolt are
 * ready.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.LightningBolts;
using Tomahawk.Runtime.Scene;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Logic
{
    public class XLightningBoltComponent : XRenderableComponent
    {
        /// <summary>
        /// Defines an emitter of lightning bolt objects.
        /// </summary>
        public class LightningBoltEmitter
        {
            [XmlAttribute("pool")]
            public ResourceManager.ResourcePool ResourcePool;

            /// <summary>
            /// settings, startPoint and endPoint are read once, in Initialize, to build the bolt;
            /// later changes to these fields don't reach it, while Source and Destination do.
            /// </summary>
            [XmlElement("Settings")]
            public string settings;
            [XmlElement("StartPoint")]
            public Vector3 startPoint = Vector3.Zero;
            [XmlElement("EndPoint")]
            public Vector3 endPoint = Vector3.Zero;
            /// <summary>
            /// Copied onto the bolt at every Update, so a change shows on the next update; while
            /// false, Update skips the camera work and the bolt's own update.
            /// </summary>
            [XmlElement("Enabled")]
            public bool enabled;

            private SceneNode sceneNode;
            private LightningBolt lightningBolt;

            [XmlElement("RenderGroups")]
            public string RenderGroups
            {
                get { return renderGroups; }
                // The scene node exists only after Initialize; before that the value is just
                // stored and Initialize applies it.
                set
                {
                    renderGroups = value;
                    if (sceneNode != null)
                        sceneNode.RenderGroupNames = RenderGroups;
                }
            }
            protected string renderGroups = "Color"; //exploits the same geometry than "generic stuff"
            
            /// <summary>
            /// Gets the associated lightning bolt object.
            /// </summary>
            [XmlIgnore]
            public LightningBolt LightningBolt
            {
                get { return lightningBolt; }
            }

            /// <summary>
            /// Gets whether resources are ready.
            /// </summary>
            [XmlIgnore]
            public bool IsReady
            {
                // False before Initialize, and also after Initialize was given a null node, since
                // no bolt is then created.
                get { return lightningBolt != null && lightningBolt.IsReady; }
            }

            /// <summary>
            /// Reads and writes the bolt directly: before a bolt exists a read gives Vector3.Zero
            /// and a write is dropped rather than stored.
            /// </summary>
            public Vector3 Source
            {
                get 
                {
                    if (lightningBolt == null)
                        return Vector3.Zero;
                    return lightningBolt.Source; 
                }
                set 
                {
                    if (lightningBolt != null)
                        lightningBolt.Source = value;
                }
            }

            public Vector3 Destination
            {
                get
                {
                    if (lightningBolt == null)
                        return Vector3.Zero;
                    return lightningBolt.Destination;
                }
                set
                {
                    if (lightningBolt != null)
                        lightningBolt.Destination = value;
                }
            }

            /// <summary>
            /// Each call builds a new bolt and a new child node, so calling it twice leaves two
            /// child nodes.
            /// </summary>
            public void Initialize(SceneNode node)
            {
                if (node != null)
                {
                    lightningBolt = new LightningBolt(startPoint, endPoint, Vector3.Forward, settings, ResourcePool);
                    sceneNode = node.CreateChildSceneNode();
                    sceneNode.Attach(lightningBolt);
                    sceneNode.RenderGroupNames = RenderGroups;
                }
            }

            public void Update(ref Matrix worldMatrix, float elapsedTime)
            {
                lightningBolt.Enabled = enabled;
                if (enabled)
                {
                    // The inverse maps world-space directions into the node's local space, where
                    // the bolt lives.
                    Matrix mInvWorld;
                    Matrix.Invert(ref worldMatrix, out mInvWorld);

                    //Transform the view vectors from the destination of the bolt so that it looks at the camera.
                    Vector3 viewVector = Engine.Instance.CameraManager.ActiveCamera.ViewVector;
                    Vector3 localViewVector = Vector3.Zero;
                    // TransformNormal ignores translation, so only the node's rotation and scale
                    // act on the view vector; with an identity world matrix the local vector
                    // equals the view vector.
                    Vector3.TransformNormal(ref viewVector, ref mInvWorld, out localViewVector);
                    lightningBolt.CameraForward = localViewVector;
                    
                    // Runs after CameraForward is set so this frame's update uses the current
                    // camera direction.
                    lightningBolt.Update(elapsedTime);
                }
            }
        }

        [XmlElement("Emitters")]
        public SerializableList<LightningBoltEmitter> emitters =
            new SerializableList<LightningBoltEmitter>();
        public XLightningBoltComponent()
        {
            this.UpdateRequired = true;
        }

        [XmlIgnore]
        public bool Enabled
        {
            // True only when every emitter is enabled, and true for an empty list; with two
            // emitters where one is disabled it gives false.
            get
            {
                bool result = true;
                for (int i = 0; i < emitters.Count; i++)
                    result &= emitters[i].enabled;
                return result;
            }
            set
            {
                for (int i = 0; i < emitters.Count; i++)
                    emitters[i].enabled = value;
            }
        }

        /// <summary>
        /// -1 means no timeout, and OnUpdate counts down only positive values, so SetTimeout with 0
        /// or less never fires; firing disables emitters and nothing re-enables them.
        /// </summary>
        protected float timeout = -1;
        public void SetTimeout(float seconds)
        {
            timeout = seconds;
        }

        /// <summary>
        /// Determines whether the component is able to update during
        /// the Update() step of the game. This depends on whether its
        /// resources are ready or not.
        /// </summary>
        protected override bool checkResourcesReady()
        {
            // An empty emitter list leaves this true, so readiness then rests on the base class
            // alone.
            bool emittersReady = true;
            for (int i = 0; i < emitters.Count; i++)
                emittersReady &= emitters[i].IsReady;

            if (base.checkResourcesReady() == false)
                return false;
            else
                return emittersReady;
        }
        protected override void OnInitialize()
        {
            base.OnInitialize();
            for (int i = 0; i < emitters.Count; i++)
                emitters[i].Initialize(this.SceneNode);
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Update timer.
            if (timeout > 0)
            {
                timeout -= elapsedTime;
                // Example: SetTimeout(2) with 0.5 s frames goes 1.5, 1.0, 0.5, 0 and disables on
                // the fourth update; this happens before the emitter loop, so the bolts switch off
                // on that same frame.
                if (timeout <= 0)
                    this.Enabled = false;
            }

            // Update lightning bolts.
            Matrix mWorld = SceneNode.WorldMatrix;
            for (int i = 0; i < emitters.Count; i++)
                emitters[i].Update(ref mWorld, elapsedTime);
        }
    }
}
