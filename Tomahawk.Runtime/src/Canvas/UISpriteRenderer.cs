using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Canvas
{
    /// <summary>
    /// Draws the sprites of one canvas layer with a SpriteBatch. Sprites are grouped by effect
    /// channel ("Default" first) and drawn back to front by depth (1 is back, 0 is front). A
    /// channel with a sprite effect bound in the CanvasManager is drawn through that effect.
    /// </summary>
    public class UISpriteRenderer : ICanvasPrimitiveRenderer
    {
        /// <summary>
        /// Flattens the sprites' z, so depths outside 0..1 (e.g. Depth - 0.2) are not clipped; the
        /// drawing order comes from the sort here.
        /// </summary>
        private static readonly Matrix flatten = Matrix.CreateScale(1.0f, 1.0f, 0.0f);

        private List<Sprite.Sprite> sprites = new List<Sprite.Sprite>();
        private bool resort;
        private GraphicsDevice graphicsDevice;
        private SpriteBatch spriteBatch;

        #region ICanvasPrimitiveRenderer

        /// <summary>
        /// The sprite batch is made on the first Render.
        /// </summary>
        public void Initialize(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public void AddPrimitive(ICanvasPrimitive newPrimitive)
        {
            Sprite.Sprite sprite = (Sprite.Sprite)newPrimitive;
            sprite.OnInvalidateRenderBatch += this.invalidateRenderBatch;
            this.sprites.Add(sprite);
            this.resort = true;
        }

        public void RemovePrimitive(ICanvasPrimitive primitive)
        {
            Sprite.Sprite sprite = (Sprite.Sprite)primitive;
            sprite.OnInvalidateRenderBatch -= this.invalidateRenderBatch;
            this.sprites.Remove(sprite);
        }

        public void Render()
        {
            if (this.spriteBatch == null)
                this.spriteBatch = new SpriteBatch(this.graphicsDevice);
            if (this.resort)
            {
                // OrderBy is stable: sprites of equal depth keep the order they were added in.
                this.sprites = this.sprites.OrderBy(s => s.EffectChannel != "Default").ThenBy(s => s.EffectChannel)
                    .ThenByDescending(s => s.Depth).ToList();
                this.resort = false;
            }

            string channel = null;
            Sprite.SpriteEffect effect = null;
            foreach (Sprite.Sprite sprite in this.sprites)
            {
                if (!sprite.Visible || !sprite.IsReady)
                    continue;
                if (sprite.EffectChannel != channel)
                {
                    if (channel != null)
                        EndChannel(this.spriteBatch, effect);
                    channel = sprite.EffectChannel;
                    effect = BeginChannel(this.spriteBatch, channel);
                }
                sprite.Render(this.spriteBatch);
            }
            if (channel != null)
                EndChannel(this.spriteBatch, effect);
        }

        #endregion

        /// <summary>
        /// Depth or channel changed: sort again before the next frame.
        /// </summary>
        private void invalidateRenderBatch(Sprite.Sprite sprite)
        {
            this.resort = true;
        }

        #region Channel batches

        /// <summary>
        /// Begins a batch for an effect channel and returns the channel's sprite effect, or null. XNA
        /// 3.1 blended without premultiplied alpha, and textures are built that way. With an effect
        /// the batch is immediate, so the effect's pass stays applied for every sprite.
        /// </summary>
        internal static Sprite.SpriteEffect BeginChannel(SpriteBatch spriteBatch, string channel)
        {
            Sprite.SpriteEffect effect;
            Engine.Instance.CanvasManager.EffectChannels.TryGetValue(channel, out effect);
            spriteBatch.Begin(effect == null ? SpriteSortMode.Deferred : SpriteSortMode.Immediate, BlendState.NonPremultiplied,
                SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, flatten);
            if (effect != null)
                effect.Begin();
            return effect;
        }

        internal static void EndChannel(SpriteBatch spriteBatch, Sprite.SpriteEffect effect)
        {
            spriteBatch.End();
            if (effect != null)
                effect.End();
        }

        #endregion
    }
}
