using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
	/// <summary>
	/// Caches descriptors by name and one effect per descriptor, so bolts that share a descriptor
	/// also share one SASEffect.
	/// </summary>
	public class LightningManager
	{
        /// <summary>
        /// The list of all loaded lightning effects, associated with their
        /// name.
        /// </summary>
        protected Dictionary<string, LightningDescriptor> loadedDescriptors =
            new Dictionary<string, LightningDescriptor>();

        protected Dictionary<LightningDescriptor, SASEffect> loadedEffects =
            new Dictionary<LightningDescriptor, SASEffect>();

        public LightningManager()
        {
        }

        /// <summary>
        /// Removes all loaded lightning bolt effects. This is useful
        /// to renew textures while switching video settings.
        /// </summary>
        public void Clear()
        {
            // Only drops the cache entries and disposes nothing. The next Load reads the
            // descriptor and initializes the effect again.
            loadedDescriptors.Clear();
            loadedEffects.Clear();
        }

        /// <summary>
        /// Attempts to load a new lightning effect from an associated XML file.
        /// </summary>
        /// <param name="name">The file to load. This should not include the
        /// file extension.</param>
        /// <param name="contentManager">The content manager to use to load the associated
        /// .fx file and any assets used by that effect.</param>
        public SASLightningBolt Load(string name, ContentManager contentManager)
        {
            if (name == null)
                return null;

            SASLightningBolt lightningBolt = null;

            LightningDescriptor descriptor;
            if (!loadedDescriptors.TryGetValue(name, out descriptor))
            {
                // If deserializing throws, nothing is cached for this name.
                descriptor = LightningDescriptor.Deserialize(name);
                loadedDescriptors.Add(name, descriptor);
            }

            SASEffect lightningEffect;
            if (!loadedEffects.TryGetValue(descriptor, out lightningEffect))
            {
                lightningEffect = new SASEffect();
                // Every effect uses the same shader asset; only the descriptor differs.
                lightningEffect.Initialize(SASLightningBolt.EffectFile, contentManager);
                loadedEffects.Add(descriptor, lightningEffect);
            }

            // Each call builds a new bolt object around the shared effect. A null name returns
            // null.
            if (lightningEffect != null)
            {
                lightningBolt = new SASLightningBolt(lightningEffect, descriptor);
            }
            return lightningBolt;
        }
	}
}
