using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.Objects;
using Tomahawk.Runtime.Rendering.Interfaces;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Scene
{
    public class SceneNode
    {

        #region Enums

        public enum RenderOrders
        {
            ParentFirst,
            ChildrenFirst,
        }
        
        public enum VisitOrders
        {
            ParentFirst,
            ChildrenFirst,
        }

        #endregion

        #region Private

        // Parent of this node
        protected SceneNode parentSceneNode;
        // The attached child nodes
        private Collection<SceneNode> childSceneNodes;
        protected Entity attachedEntity;
        /// <summary>
        /// Despite the name, CheckVisitScene tests bits 0 through 16 inclusive, i.e. seventeen
        /// groups.
        /// </summary>
        private int MAX_RENDERG = 16;
        private bool visible = true;
        private string renderGroupNames = "";
        private SASEffect.RenderGroupFlags renderGroups = SASEffect.RenderGroupFlags.Color;
        private int renderGroupsInt = 1;
        private bool dirtyPosition = true;
        private Vector3 position = Vector3.Zero;
        private bool dirtyScale = true;
        private Vector3 scale = Vector3.One;
        private bool dirtyRotation = true;
        private Quaternion rotation = Quaternion.Identity;
        private Matrix worldMatrix = Matrix.Identity;
        private Matrix localMatrix = Matrix.Identity;

        #endregion


        #region Creation

        protected SceneNode()
        {
            childSceneNodes = new Collection<SceneNode>();

            RenderOrder = RenderOrders.ParentFirst;
            VisitOrder = VisitOrders.ParentFirst;
        }

        /// <summary>
        /// Static flag, so only one root node can ever be created per process.
        /// </summary>
        static bool rootSceneNodeCreated = false;

        /// <summary>
        /// Creates the root scene node, only used by the internal system
        /// </summary>
        /// <returns></returns>
        internal static SceneNode CreateRootSceneNode()
        {
            if (!rootSceneNodeCreated)
            {
                rootSceneNodeCreated = true;
                return new SceneNode();
            }

            throw new Exception("Root Scene Node already created!");
        }

        #endregion

        #region Visible property

        /// <summary>
        /// The visible state of this node
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        #endregion

        #region RenderGroup property

        public SASEffect.RenderGroupFlags RenderGroups
        {
            get { return renderGroups; }
        }

        public int RenderGroupsInt
        {
            get { return renderGroupsInt; }
        }

        /// <summary>
        /// The Group operations for this node
        /// </summary>
        public string RenderGroupNames
        {
            get { return renderGroupNames; }
            set
            {
                // Setting the names replaces every group, including the default Color group, so an
                // empty string leaves the node in no group.
                renderGroups = SASEffect.RenderGroupFlags.None;
                renderGroupNames = value;
                string[] result;

                // Names are pipe-separated and compared case-insensitively, e.g. "color|Depth"
                // sets Color and Depth.
                result = value.Split('|');
                
                foreach (string v in result)
                {
                    if (String.Compare(v, "COLOR", true) == 0)
                    {
                        renderGroups |= SASEffect.RenderGroupFlags.Color;
                    }
                    else if (String.Compare(v, "CANVAS", true) == 0)
                    {
                        renderGroups |= SASEffect.RenderGroupFlags.Canvas;
                    }
                    else if (String.Compare(v, "DEPTH", true) == 0)
                    {
                        renderGroups |= SASEffect.RenderGroupFlags.Depth;
                    }
                    else
                    {
                        // Unknown names are dropped silently when no id generator is installed.
                        if (Engine.Instance.RenderManager.GenerateRenderGroupId != null)
                        {
                            // The generated id is a bit index; ids above the highest bit
                            // CheckVisitScene tests are never visited.
                            renderGroups |= (SASEffect.RenderGroupFlags)(1 << (int)Engine.Instance.RenderManager.GenerateRenderGroupId(v));
                        }
                    }
                }

                // Cached as int so the per-frame visit test avoids enum conversion.
                renderGroupsInt = (int) renderGroups;
            }
        }

        #endregion

        #region Position

        /// <summary>
        /// The position of this node
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; dirtyPosition = true; }
        }
        #endregion

        #region Scale

        /// <summary>
        /// The scale of this node
        /// </summary>
        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; dirtyScale = true; }
        }
        #endregion

        #region Rotation

        /// <summary>
        /// The rotation of this node
        /// </summary>
        public Quaternion Rotation
        {
            get { return rotation; }
            set { rotation = value; dirtyRotation = true; }
        }
        #endregion


        #region WorldMatrix

        /// <summary>
        /// The world matrix of this node
        /// </summary>
        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
        }
        #endregion


        #region LocalMatrix

        /// <summary>
        /// The local matrix of this node
        /// </summary>
        public Matrix LocalMatrix
        {
            get { return localMatrix; }
        }
        #endregion

        /// <summary>
        /// This node attached entity, if any
        /// </summary>
        public Entity AttachedEntity
        {
            get { return attachedEntity; }
        }

        /// <summary>
        /// This node's parent, if any
        /// </summary>
        public SceneNode Parent
        {
            get { return parentSceneNode; }
        }

        /// <summary>
        /// This node render order
        /// </summary>
        public RenderOrders RenderOrder { get; set; }

        /// <summary>
        /// This node visiting order
        /// </summary>
        public VisitOrders VisitOrder { get; set; }

        /// <summary>
        /// Creates a new child node
        /// </summary>
        /// <returns></returns>
        public SceneNode CreateChildSceneNode()
        {
            SceneNode node = new SceneNode();
            // The parent is set before adding so the child list and parent link agree, as
            // SetParent checks.
            node.parentSceneNode = this;
            addChildSceneNode(node);

            return node;
        }

        /// <summary>
        /// Creates a new child node with the name of the given node
        /// </summary>
        /// <param name="nodeName">the name of the node</param>
        /// <returns></returns>
        public SceneNode CreateChildSceneNode(string nodeName)
        {
            SceneNode node = CreateChildSceneNode();
            Engine.Instance.SceneManager.RegisterNode(node, nodeName);
            return node;
        }

        /// <summary>
        /// Internal add child node
        /// </summary>
        /// <param name="node"></param>
        internal void addChildSceneNode(SceneNode node)
        {
            childSceneNodes.Add(node);
        }

        /// <summary>
        /// Internal remove scene node
        /// </summary>
        /// <param name="node"></param>
        internal void removeChildSceneNode(SceneNode node)
        {
            childSceneNodes.Remove(node);
        }

        /// <summary>
        /// Attaches the given entity to this node
        /// </summary>
        /// <param name="entity"></param>
        public void Attach(Entity entity)
        {
            if (attachedEntity != null)
            {
                // The previous entity is detached first so it does not keep pointing at this node.
                attachedEntity.setParentSceneNode(null);
            }

            entity.setParentSceneNode(this);
            attachedEntity = entity;
        }

        bool isBillboard = false;
        /// <summary>
        /// Is a billboard
        /// </summary>
        public bool IsBillBoard
        {
            get { return isBillboard; }
            set { isBillboard = value; }
        }

        Matrix _scaleMatrix;
        Matrix _rotMatrix;
        Matrix _transMatrix;
        Matrix _rotScaleMatrix;

        /// <summary>
        /// Renders all children
        /// </summary>
        /// <param name="device">Device for rendering</param>
        /// <param name="renderChildren"></param>
        public virtual  void Render(GraphicsDevice device, bool renderChildren)
        {
            
            // The visible flag of children is checked before recursing, so a hidden node hides its
            // whole subtree even if its children are visible.
            if (RenderOrder == RenderOrders.ParentFirst)
            {
                if (visible)
                {
                    IRenderable renderable = attachedEntity as IRenderable;
                    if (renderable != null)
                    {
                        renderable.Render(ref worldMatrix, device);
                    }
                }

                if (renderChildren)
                {
                    for (int i = 0; i < childSceneNodes.Count; i++)
                    {
                        SceneNode child = childSceneNodes[i];
                        if (child.visible)
                        {
                            child.Render(device, renderChildren);
                        }
                    }
                }
            }
            else
            {
                if (renderChildren)
                {
                    for (int i = 0; i < childSceneNodes.Count; i++)
                    {
                        SceneNode child = childSceneNodes[i];
                        if (child.visible)
                        {
                            child.Render(device, renderChildren);
                        }
                    }
                }

                if (visible)
                {
                    IRenderable renderable = attachedEntity as IRenderable;
                    if (renderable != null)
                    {
                        renderable.Render(ref worldMatrix, device);
                    }
                }
            }
        }

        /// <summary>
        /// Adds this node once per matching render group, so a node in Color and Depth is queued
        /// twice.
        /// </summary>
        private bool CheckVisitScene()
        {
            for (int i = 0; i <= MAX_RENDERG; i++)
            {
                int rgInt = 1 << i;
                // Hidden nodes are never queued, even when AllNodes asked for them to be visited.
                if (visible && (renderGroupsInt & rgInt) != 0)
                {
                    Engine.Instance.RenderManager.AddVisitedRenderNode(this, i);
                }
            }

            return true;
        }

        /// <summary>
        /// Visit the scene for culling and object gathering
        /// </summary>
        /// <param name="flags">filter flags we're interested in</param>
        internal void Visit(SceneManager.VisitSceneFlags flags)
        {
            // With no flags nothing below is visited either.
            if (flags == SceneManager.VisitSceneFlags.None) return;

            if (VisitOrder == VisitOrders.ParentFirst)
            {
                if ((flags & SceneManager.VisitSceneFlags.AllNodes) != 0 ||
                    (visible && (flags & SceneManager.VisitSceneFlags.AllVisibleNodes) != 0) ||
                    (attachedEntity is IRenderable && (flags & SceneManager.VisitSceneFlags.AllRenderableNodes) != 0))
                {
                    // CheckVisitScene always returns true, so children are always visited.
                    if (!CheckVisitScene()) return;
                }

                for (int i = 0; i < childSceneNodes.Count; i++)
                {
                    childSceneNodes[i].Visit(flags);
                }
            }
            else
            {
                for (int i = 0; i < childSceneNodes.Count; i++)
                {
                    childSceneNodes[i].Visit(flags);
                }

                if ((flags & SceneManager.VisitSceneFlags.AllNodes) != 0 ||
                    (visible && (flags & SceneManager.VisitSceneFlags.AllVisibleNodes) != 0) ||
                    (attachedEntity is IRenderable && (flags & SceneManager.VisitSceneFlags.AllRenderableNodes) != 0))
                {
                    CheckVisitScene();
                }
            }
        }

        /// <summary>
        /// Protected method to compute the local transform that combine 
        /// </summary>
        /// <returns>dirty transform</returns>
        protected bool computeLocalMatrix()
        {
            // Rotation and scale share a combined matrix, so either change rebuilds it; any change
            // rebuilds the local matrix.
            bool dirtyRotScale = dirtyRotation || dirtyScale;
            bool dirtyTransform = dirtyRotScale || dirtyPosition;

            // Only the changed parts are rebuilt; the cached matrices stay valid because all three
            // dirty flags start true.
            if (dirtyRotation)
            {
                Matrix.CreateFromQuaternion(ref rotation, out _rotMatrix);
                dirtyRotation = false;
            }

            if (dirtyPosition)
            {
                Matrix.CreateTranslation(ref position, out _transMatrix);
                dirtyPosition = false;
            }

            if (dirtyScale)
            {
                Matrix.CreateScale(ref scale, out _scaleMatrix);
                dirtyScale = false;
            }

            if (dirtyRotScale)
            {
                // Scale is applied before rotation, then translation, giving local = S * R * T in
                // XNA row-vector order.
                Matrix.Multiply(ref _scaleMatrix, ref _rotMatrix, out _rotScaleMatrix);
            }

            if (dirtyTransform)
            {
                Matrix.Multiply(ref _rotScaleMatrix, ref _transMatrix, out localMatrix);
            }

            return dirtyTransform;
        }

        /// <summary>
        /// Updates the scene node world transform
        /// </summary>
        /// <param name="parentWorldMatrix">parent world transform</param>
        /// <param name="dirtyParent">dirty flag of the parent</param>
        public void Update(ref Matrix parentWorldMatrix, bool dirtyParent)
        {
            // calculates the local matrix
            bool dirtyLocal = computeLocalMatrix();

            // dirty, update world matrix
            if (!isBillboard)
            {
                // Skipping the multiply relies on worldMatrix still holding the last result; the
                // parent must pass dirtyParent whenever its world matrix changed.
                if (dirtyLocal || dirtyParent)
                {
                    Matrix.Multiply(ref localMatrix, ref parentWorldMatrix, out worldMatrix);
                }
            }
            else
            {
                if (dirtyLocal || dirtyParent)
                {
                    Matrix.Multiply(ref localMatrix, ref parentWorldMatrix, out worldMatrix);
                }

                Camera camera = Engine.Instance.CameraManager.ActiveCamera;
                // Billboards are rebuilt every frame because the camera moves independently; only
                // the node's own scale and world position survive, parent rotation and scale are
                // dropped.
                worldMatrix = _scaleMatrix * Matrix.CreateConstrainedBillboard(this.WorldMatrix.Translation,
                                                                               camera.EyePosition,
                                                                               camera.YAxis, null, null);
            }

            // updates all children with the new world transform
            for (int i = 0, childCount = childSceneNodes.Count; i < childCount; i++)
            {
                // Children are forced to recompute when this node's local matrix changed, or it is
                // a billboard (rebuilt every frame), even if the parent was clean.
                childSceneNodes[i].Update(ref worldMatrix, dirtyLocal || isBillboard ? true : dirtyParent);
            }
        }

        /// <summary>
        /// Destroy the scene nodes
        /// </summary>
        public void Destroy()
        {
            // Children are destroyed first so the whole subtree is unregistered before the lists
            // are cleared.
            for (int i = 0; i < childSceneNodes.Count; i++)
            {
                childSceneNodes[i].Destroy();
            }

            Engine.Instance.SceneManager.UnregisterNode(this);
            // The parent's child list still holds this node; detaching it from the parent is left
            // to the caller.
            childSceneNodes.Clear();
        }

        /// <summary>
        /// Sets this node's parent
        /// </summary>
        /// <param name="sceneNode">the parent</param>
        public void SetParent(SceneNode sceneNode)
        {
            // Passing null detaches the node from its parent.
            if (Parent != sceneNode)
            {
                // Remove from previous list
                if (parentSceneNode != null)
                {
                    parentSceneNode.removeChildSceneNode(this);
                }
                parentSceneNode = sceneNode;

                if (parentSceneNode != null)
                {
                    parentSceneNode.addChildSceneNode(this);
                }
                // The world matrix is rebuilt under the new parent on the next update.
                dirtyPosition = true;
            }
            else
            {
                // Reassigning the same parent only checks consistency between the parent link and
                // the child list.
                if (Parent != null && !Parent.childSceneNodes.Contains(this))
                {
                    throw new Exception("Parent SceneNode is assigned, but the node is not included in the child list!");
                }
            }
        }

        /// <summary>
        /// Internal set visible
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="propagate">do the change affects the children too?</param>
        internal void setVisible(bool value, bool propagate)
        {
            // Without propagation only this node changes, but Render still skips its hidden
            // subtree through the child visibility check.
            visible = value;
            if (propagate)
            {
                for (int i = 0; i < childSceneNodes.Count; i++)
                {
                    childSceneNodes[i].setVisible(value, propagate);
                }
            }
        }

    }
}
