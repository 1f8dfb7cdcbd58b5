/*
 * Gives a component its own scene node, created under the scene root when the component
 * initializes and detached and destroyed in OnBeforeDestroy. SetParent and SetVisible act on that
 * node, so they only work between those two points.
 */
using Tomahawk.Runtime.Scene;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Logic
{
	public class XSceneComponent : XComponent
    {
        SceneNode sceneNode;

        public SceneNode SceneNode { get { return sceneNode; } }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UpdateRequired = true;
            sceneNode = Engine.Instance.SceneManager.RootNode.CreateChildSceneNode();
        }

        internal void PreRender()
        {
            OnPreRender();
        }

        protected virtual void OnPreRender()
        {
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            sceneNode.SetParent(null);
            sceneNode.Destroy();
            sceneNode = null;
        }

        public void SetParent(XSceneComponent xSceneComponent)
        {
            // Both this component and the given one must be initialized, or a null node is
            // dereferenced.
            sceneNode.SetParent(xSceneComponent.sceneNode);
        }

        public void SetVisible(bool value, bool propagate)
        {
            sceneNode.setVisible(value, propagate);
        }
	}
}
