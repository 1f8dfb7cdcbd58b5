using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Canvas
{
    /// <summary>
    /// The 2D canvas drawn over the scene: one sprite renderer per layer, drawn in layer order.
    /// Positions are in virtual-canvas units, mapped to screen pixels by Engine.VirtualCanvasScale.
    /// </summary>
    public class CanvasManager
    {
        public enum CanvasLayers
        {
            Canvas1,
            Canvas2,
            Canvas3,
            Canvas4
        }

        private UISpriteRenderer[] spriteRenderers;

        /// <summary>
        /// Sprite effects bound to effect channels by the sprite effect tracks; a channel with none
        /// (or null) is drawn plainly.
        /// </summary>
        internal Dictionary<string, Sprite.SpriteEffect> EffectChannels = new Dictionary<string, Sprite.SpriteEffect>();

        public CanvasManager(GraphicsDevice graphicsDevice)
        {
            this.spriteRenderers = new UISpriteRenderer[Enum.GetValues(typeof(CanvasLayers)).Length];
            for (int i = 0; i < this.spriteRenderers.Length; i++)
            {
                this.spriteRenderers[i] = new UISpriteRenderer();
                this.spriteRenderers[i].Initialize(graphicsDevice);
            }
        }

        public void Render()
        {
            foreach (UISpriteRenderer renderer in this.spriteRenderers)
            {
                renderer.Render();
            }
        }

        public ICanvasPrimitiveRenderer GetUISpriteRenderer(CanvasLayers layer)
        {
            return this.spriteRenderers[(int)layer];
        }

        /// <summary>
        /// Maps a rectangle in virtual-canvas units to screen pixels.
        /// </summary>
        public void ApplyVirtualCanvas(ref Rectangle virtualRect, ref Rectangle screenRect)
        {
            Vector2 scale = Engine.Instance.VirtualCanvasScale;
            screenRect.X = (int)(virtualRect.X * scale.X);
            screenRect.Y = (int)(virtualRect.Y * scale.Y);
            screenRect.Width = (int)(virtualRect.Width * scale.X);
            screenRect.Height = (int)(virtualRect.Height * scale.Y);
        }
    }
}
