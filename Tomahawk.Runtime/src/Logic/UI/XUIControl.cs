using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// A UI object holding child controls. Children read from XML are registered in the world as
    /// children of this control, so they are initialized right after it and updated by the world.
    /// </summary>
    public class XUIControl : XUIObject
    {
        #region Fields

        [XmlElement("ChildControls")]
        public SerializableList<XUIControl> ChildControls = new SerializableList<XUIControl>();

        /// <summary>
        /// Free slot for the game's own data, e.g. the answer text of a question button.
        /// </summary>
        [XmlIgnore]
        public object UserData;

        private bool visible = true;

        /// <summary>
        /// Setting it always calls OnChangeVisibility, which by default passes the value on to every
        /// child control, so hiding a scene hides all its controls.
        /// </summary>
        [XmlIgnore]
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                this.visible = value;
                this.OnChangeVisibility(value);
            }
        }

        #endregion

        #region Hierarchy

        /// <summary>
        /// The first UI scene found walking up the world parents of this control.
        /// </summary>
        protected XUIScene ParentUIScene
        {
            get
            {
                XObject current = this.parent;
                while (current != null && !(current is XUIScene))
                {
                    current = current.Parent;
                }
                return current as XUIScene;
            }
        }

        public void AddChildControl(XUIControl control)
        {
            this.ChildControls.Add(control);
            this.OnControlAddded(control);
        }

        public void RemoveChildControl(XUIControl control)
        {
            this.ChildControls.Remove(control);
            this.OnControlRemoved(control);
        }

        protected virtual void OnControlAddded(XUIControl control)
        {
        }

        protected virtual void OnControlRemoved(XUIControl control)
        {
        }

        protected override void OnRegisterChildren()
        {
            base.OnRegisterChildren();
            foreach (XUIControl child in this.ChildControls)
            {
                this.RegisterAsChildren(child);
            }
        }

        #endregion

        #region Visibility and layout

        protected virtual void OnChangeVisibility(bool newValue)
        {
            foreach (XUIControl child in this.ChildControls)
            {
                child.Visible = newValue;
            }
        }

        /// <summary>
        /// Layout pass run before every frame is drawn; placeable controls place their sprites here.
        /// </summary>
        protected virtual void OnPreRender()
        {
            foreach (XUIControl child in this.ChildControls)
            {
                child.OnPreRender();
            }
        }

        #endregion
    }
}
