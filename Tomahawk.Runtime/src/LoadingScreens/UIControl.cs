/*
 * Defines the base node of a tree of serialized screen controls. Each node holds layout attributes
 * and a list of child controls, and Load, Localize and AddToCanvas recurse depth-first from a node
 * into all of its children. Before drawing, PreRender walks the same tree. It derives each node's
 * screen rectangle, scale and rotation from its parent's results and reports whether any node's
 * sprite state changed. Render is left to subclasses, which draw from the Render* fields that
 * PreRender fills.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Runtime.Localization;

namespace Tomahawk.Runtime.LoadingScreens
{
    public abstract class UIControl
    {
        [XmlAttribute("Name")]
        public string Name = "";

        [XmlAttribute("Left")]
        public int Left;

        [XmlAttribute("Top")]
        public int Top;

        [XmlAttribute("Width")]
        public int Width = 1280;

        [XmlAttribute("Height")]
        public int Height = 720;

        [XmlElement("Scale")]
        public Vector2 Scale = Vector2.One;

        [XmlElement("Origin")]
        public Vector2 Origin = Vector2.Zero;

        /// <summary>
        /// ScreenRectangle is not written here; RenderRectangle, RenderScale, RenderOrigin and
        /// RenderRotation are recomputed on every PreRender call.
        /// </summary>
        protected Rectangle ScreenRectangle, RenderRectangle;
        protected Vector2 RenderScale, RenderOrigin;
        protected float RenderRotation;

        protected float depth = 0.0f;

        [XmlAttribute("Depth")]
        public float Depth
        {
            get
            {
                return depth;
            }
            set
            {
                // The sprite is marked dirty only when the value really changes; the flag is OR-ed
                // so an earlier pending change is not lost before PreRender clears it.
                dirtySprite |= depth != value;
                depth = value;
            }
        }

        [XmlAttribute("Rotation")]
        public float Rotation = 0.0f;

        /// <summary>
        /// Starts true so the first PreRender pass reports a change.
        /// </summary>
        protected bool dirtySprite = true;

        [XmlAttribute("Visible")]
        public bool Visible = true;

        protected string effectChannel = "";

        [XmlAttribute("EffectChannel")]
        public string EffectChannel
        {
            get
            {
                return effectChannel;
            }
            set
            {
                // Same rule as Depth: only a different channel marks the sprite dirty, and a
                // pending flag is kept.
                dirtySprite |= effectChannel != value;
                effectChannel = value;
            }
        }

        [XmlElement("ChildControls")]
        public SerializableList<UIControl> children = new SerializableList<UIControl>();

        [XmlAttribute("Localized")]
        public bool Localized = false;

        internal virtual void Load(ContentManager contentManager, LocalizationManager localizationManager)
        {
           for(int i = 0; i < children.Count; ++i)
           {
              children[i].Load(contentManager, localizationManager);
           }
        }

        /// <summary>
        /// The control registers itself with the canvas before its children, so AddSprite calls
        /// follow pre-order.
        /// </summary>
        internal void AddToCanvas(UICanvas canvas)
        {
            canvas.AddSprite(this);
            for (var a = 0; a < children.Count; ++a)
            {
                children[a].AddToCanvas(canvas);
            }
        }

        internal abstract void Render(UICanvas canvas, SpriteBatch spriteBatch);

        internal virtual void Localize(ContentManager contentManager, LocalizationManager localizationManager)
        {
            for (var a = 0; a < children.Count; ++a)
            {
                children[a].Localize(contentManager, localizationManager);
            }
        }

        /// <summary>
        /// Case-insensitive, depth-first, pre-order search that returns the first match. If this
        /// control's name matches but it is not a T, the cast yields null and its children are not
        /// searched.
        /// </summary>
        internal T FindControlByName<T>(string name) where T : UIControl
        {
            if (String.Compare(Name, name, true) == 0)
            {
                return this as T;
            }
            else
            {
                for (int a = 0; a < children.Count; ++a)
                {
                    T t = children[a].FindControlByName<T>(name);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true if this control or any descendant was dirty, and clears each flag it
        /// visits. Left and Top are scaled by the parent's scale and rotated about the parent's
        /// corner by the parent's rotation. Example: parent at (100,50), scale (2,2), rotation 0,
        /// Left 10, Top 5 gives (120,60); with rotation π/2 it gives (90,70).
        /// </summary>
        internal bool PreRender(ref Rectangle parentRectangle, ref Vector2 parentScale, float parentRotation)
        {
            bool dirtyChild = dirtySprite;
            dirtySprite = false;
            RenderScale = parentScale * Scale;
            RenderRotation = parentRotation + Rotation;

            float sin = (float)Math.Sin(parentRotation), cos = (float)Math.Cos(parentRotation);
            Vector2 rPos = Vector2.Zero;
            rPos.X = (float)Left * parentScale.X;
            rPos.Y = (float)Top * parentScale.Y;
            RenderRectangle.X = (int)Math.Round(parentRectangle.X + rPos.X * cos - rPos.Y * sin);
            RenderRectangle.Y = (int)Math.Round(parentRectangle.Y + rPos.Y * cos + rPos.X * sin);

            RenderRectangle.Width = (int)(RenderScale.X * Width);
            RenderRectangle.Height = (int)(RenderScale.Y * Height);
            RenderOrigin = Origin;

            for (int a = 0; a < children.Count; ++a)
            {
                // A bool |= does not short-circuit, so every child is recomputed even after a
                // dirty one is found; children read this control's freshly computed values.
                dirtyChild |= children[a].PreRender(ref RenderRectangle, ref RenderScale, RenderRotation);
            }

            return dirtyChild;
        }
    }
}
