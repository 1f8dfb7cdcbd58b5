using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// An object placed in the scene. On initialize it creates its scene component at the default
    /// location, scale and rotation; its components are owned by it, and those read from an
    /// archetype are registered as its children.
    /// </summary>
    public class XActor : XObject
    {
        #region Fields

        [XmlElement("DefaultLocation")]
        public Vector3 DefaultLocation = Vector3.Zero;

        [XmlElement("DefaultScale")]
        public Vector3 DefaultScale = Vector3.One;

        [XmlElement("DefaultRotation")]
        public Quaternion DefaultRotation = Quaternion.Identity;

        private SerializableList<XComponent> components = new SerializableList<XComponent>();

        private XSceneComponent sceneComponent;

        #endregion

        #region Getters/Setters

        [XmlElement("Components")]
        public SerializableList<XComponent> Components
        {
            get { return components; }
            set { components = value; }
        }

        /// <summary>
        /// The component that holds the actor's scene node; null until the actor is initialized.
        /// </summary>
        public XSceneComponent SceneComponent
        {
            get { return sceneComponent; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Makes this actor the owner of the component and adds it to Components.
        /// </summary>
        public void AddComponent(XComponent component)
        {
            if (components == null)
            {
                components = new SerializableList<XComponent>();
            }
            component.SetOwner(this);
            components.Add(component);
            // A scene component added to the actor hangs under the actor's own node, so it moves,
            // scales and hides with the actor.
            XSceneComponent sceneChild = component as XSceneComponent;
            if (sceneChild != null && sceneComponent != null && sceneChild != sceneComponent && sceneChild.SceneNode != null)
                sceneChild.SetParent(sceneComponent);
        }

        public void SetLocation(Vector3 location)
        {
            sceneComponent.SceneNode.Position = location;
        }

        public void SetRotation(Quaternion rotation)
        {
            sceneComponent.SceneNode.Rotation = rotation;
        }

        #endregion

        #region Engine methods

        /// <summary>
        /// Components read from the archetype are not in the world yet: they are registered as
        /// children, so they initialize with the actor.
        /// </summary>
        protected override void OnRegisterChildren()
        {
            base.OnRegisterChildren();
            if (components != null)
            {
                foreach (XComponent component in components)
                {
                    if (component.Name == "")
                    {
                        component.SetOwner(this);
                        RegisterAsChildren(component);
                    }
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            sceneComponent = (XSceneComponent)XWorld.Instance.CreateObject(typeof(XSceneComponent), this);
            AddComponent(sceneComponent);

            sceneComponent.SceneNode.Position = DefaultLocation;
            sceneComponent.SceneNode.Scale = DefaultScale;
            sceneComponent.SceneNode.Rotation = DefaultRotation;
        }

        #endregion
    }
}
