using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Timeline
{
    /// <summary>
    /// A track feeding a sprite post-effect. While its group plays, the effect wraps the canvas
    /// effect channel named by Target; OnLoadEffectParameters sets the effect's parameters before
    /// each channel batch.
    /// </summary>
    public abstract class SpriteEffectTrack : BaseTrack
    {
        private Canvas.Sprite.SpriteEffect spriteEffect;

        public SpriteEffectTrack()
        {
            createEffect();
        }

        public SpriteEffectTrack(string name)
            : base(name)
        {
            createEffect();
        }

        /// <summary>
        /// Made with the track, so the effect is queued for loading together with it.
        /// </summary>
        private void createEffect()
        {
            spriteEffect = new Canvas.Sprite.SpriteEffect(GetEffectFile());
            spriteEffect.OnLoadEffectParameters += OnLoadEffectParameters;
        }

        protected abstract string GetEffectFile();

        protected abstract void OnLoadEffectParameters(Effect effect);

        public override void OnPlayModeChanged(SyncGroup.PlayMode mode)
        {
            Engine.Instance.CanvasManager.EffectChannels[targetName] = (mode == SyncGroup.PlayMode.Stop) ? null : spriteEffect;
        }
    }
}
