/*
 * Wraps a shader effect asset as a loadable resource for sprite drawing. OnLoad loads the asset
 * and accepts it only when it has exactly one technique with one pass. It then keeps a private
 * clone and fills each texture parameter whose semantic names a texture asset. Begin lets
 * subscribers set parameters on that clone, then applies its single pass. End is the matching
 * call.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Debug;

using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Canvas.Sprite
{
    sealed class SpriteEffect : LoadableResource
    {
        private string effectFile;
        private Effect effect;

        #region LoadEffectParameters Event
        public delegate void LoadEffectParametersDelegate( Effect effect );

        private event LoadEffectParametersDelegate loadEffectParameters;
        public event LoadEffectParametersDelegate OnLoadEffectParameters
        {
            add { loadEffectParameters += value; }
            remove { loadEffectParameters -= value; }
        }
        
        #endregion
        
        internal Effect Effect
        {
            get
            {
                return effect;
            }
        }
        
        internal SpriteEffect( string effectFile )
        {
            this.effectFile = effectFile;
        }

        /// <summary>
        /// The &amp;&amp; order matters: when there is no technique the count test fails first, and
        /// Techniques[0] is never read.
        /// </summary>
        private bool IsValidEffect( Effect effect )
        {
            bool valid = true;

            //we must have only one technique
            valid = valid && ( effect.Techniques.Count == 1 );

            //the technique must have one pass
            valid = valid && ( effect.Techniques[ 0 ].Passes.Count == 1 );

            return valid;
        }

        #region LoadableResource Implementation

        protected override bool OnLoad( GraphicsDevice graphics, ContentManager contentManager )
        {
            Effect loadedEffect = contentManager.Load<Effect>( effectFile );

            if( IsValidEffect( loadedEffect ) )
            {
                // The clone is made while holding the engine's resource lock, the graphics device
                // object, so it cannot run while other code holds that lock; the parameter setting
                // below runs outside the lock.
                lock( Engine.ResourceLock )
                {
                    // Working on a clone means the textures set here and the values set by Begin's
                    // subscribers stay off the loaded asset, which the content manager hands out
                    // again for the same name.
                    effect = loadedEffect.Clone();
                }

                foreach( var p in effect.Parameters )
                {
                    if( p.ParameterType == EffectParameterType.Texture )
                    {
                        // Only texture parameters naming a texture asset get a texture. MonoGame
                        // keeps no annotations, so the name is carried by the parameter's semantic.
                        if( !string.IsNullOrEmpty( p.Semantic ) )
                        {
                            string assetName = p.Semantic;

                            Texture texture = contentManager.Load<Texture>( assetName );

                            p.SetValue( texture );
                        }
                    }
                }
            }

            // True is returned in both cases; an effect that fails the check leaves effect null,
            // and Begin then does nothing.
            return true;
        }
        #endregion

        internal void Begin()
        {
            // Nothing is applied while no accepted effect is held or once the clone has been
            // disposed.
            if( null != effect && effect.IsDisposed == false )
            {
                // Subscribers run before Apply, so the values they set are the ones the pass uses.
                if( null != loadEffectParameters ) loadEffectParameters( effect );
                effect.CurrentTechnique.Passes[ 0 ].Apply();
            }
        }

        /// <summary>
        /// Must pair with Begin; an applied pass needs no ending.
        /// </summary>
        internal void End()
        {
        }
    }
}
