using System;
using System.Collections.Generic;
using System.Linq;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Loads particle settings collections from content files and builds one shader effect per
    /// distinct particle name, caching both for reuse.
    /// </summary>
    public class ParticlesManager
    {
        // container for loaded resources
        protected Dictionary<string, ParticleSettingsCollection> loadedSettings = new Dictionary<string,ParticleSettingsCollection>();
        /// <summary>
        /// Keyed by the collection object, so each loaded settings file has its own effect table.
        /// </summary>
        protected Dictionary<ParticleSettingsCollection, EffectsTable> loadedEffects =
            new Dictionary<ParticleSettingsCollection, EffectsTable>();

        public ParticlesManager()
        {
        }

        public void Clear()
        {
            loadedSettings.Clear();
            loadedEffects.Clear();
        }

        /// <summary>
        /// Builds a particle effect from one settings entry. Paired min and max values go into the
        /// x and y of one vector parameter, for example sizes 2 and 5 become (2, 5, 0, 0).
        /// </summary>
        protected SASEffect Build(ParticleSettings settings, ContentManager contentManager)
        {
            // construc actual effect
            SASEffect effect = new SASEffect();
            effect.Initialize(SASParticles.EffectFile, contentManager);
            SASEffect.SASEffectParametersCollection parameters = effect.Parameters;
            Vector4 vGravity = new Vector4(settings.Gravity, 0.0f);
            Vector4 minColor = settings.MinColor.ToVector4();
            Vector4 maxColor = settings.MaxColor.ToVector4();
            Vector4 rotateSpeed = new Vector4(
                settings.MinRotateSpeed, settings.MaxRotateSpeed, 0.0f, 0.0f);
            Vector4 startSize = new Vector4(
                settings.MinStartSize, settings.MaxStartSize, 0.0f, 0.0f);
            Vector4 endSize = new Vector4(
                settings.MinEndSize, settings.MaxEndSize, 0.0f, 0.0f);

            parameters["Duration"].SetFloatValue(ref settings.Duration);
            parameters["DurationRandomness"].SetFloatValue(ref settings.DurationRandomness);
            parameters["Gravity"].SetVectorValue(ref vGravity);
            parameters["EndVelocity"].SetFloatValue(ref settings.EndVelocity);
            parameters["MinColor"].SetVector4Value(ref minColor);
            parameters["MaxColor"].SetVector4Value(ref maxColor);
            parameters["RotateSpeed"].SetVectorValue(ref rotateSpeed);
            parameters["StartSize"].SetVectorValue(ref startSize);
            parameters["EndSize"].SetVectorValue(ref endSize);
            Texture texture = contentManager.Load<Texture2D>(settings.TextureName);
            parameters["ColorTexture"].SetTextureValue(ref texture);

            // set effect technique
            string techniqueName = "Color?" + settings.Technique;
            effect.SelectTechniques(techniqueName);

            return effect;
        }

        protected class EffectsTable : Dictionary<string, SASEffect>
        {
            public EffectsTable() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        /// <summary>
        /// Name has the form effect@file. Returns null for a null name, a name without exactly one
        /// '@', or an effect name not found in the file.
        /// </summary>
        public SASParticles Load(string name, ContentManager contentManager)
        {
            // [Asset]@[Container] -> [Effect]@[File] -> effect@filename..
            if (name == null)
                return null;

            // initialize
            SASParticles returnValue = null;

            // found the content tag
            string[] arguments = name.Split('@');

            if (arguments.Count() == 2)
            {
                // assign the register settings collection document
                ParticleSettingsCollection settingsCollection = null;
                // A file is read and indexed only once, on first use; later names from the same
                // file reuse it.
                if (!loadedSettings.TryGetValue(arguments[1], out settingsCollection))
                {
                    settingsCollection = ParticleSettingsCollection.Deserialize(arguments[1]);

                    // put all settings in the collection
                    foreach (ParticleSettings settings in settingsCollection.collection)
                        settingsCollection.ParticleSettings.Add(settings.name, settings);

                    // The collection is cached once all its settings are indexed, so a duplicate
                    // setting name throws from Add at every load, not only the first.
                    loadedSettings.Add(arguments[1], settingsCollection);
                }

                // if the settings loaded fine
                if (settingsCollection != null)
                {
                    // .. process effect
                    string effectScript = arguments[0];

                    // assign the container
                    EffectsTable effectsTable = null;
                    if (!loadedEffects.TryGetValue(settingsCollection, out effectsTable))
                    {
                        // build the effect container
                        effectsTable = new EffectsTable();
                        loadedEffects.Add(settingsCollection, effectsTable);
                    }

                    // parse effect
                    SASEffect fx = null;
                    ParticleSettings particleSettings = null;

                    // Both the setting lookup and the effect table ignore case, so a name in any
                    // case finds the one setting and its built effect.
                    if (settingsCollection.ParticleSettings.TryGetValue(effectScript, out particleSettings))
                    {
                        // retrieve the effect container        
                        if (!effectsTable.TryGetValue(name, out fx))
                        {
                            // create the effect
                            fx = Build(particleSettings, contentManager);

                            // store the effect
                            effectsTable.Add(name, fx);
                        }
                    }

                    // build the similar script with the new effect
                    if (fx != null)
                        returnValue = new SASParticles(fx, particleSettings);
                }
            }

            // all templates should have been exhausted
            return returnValue;
        }
    }
}
