using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// Loads materials by name. A name is "material@file": the file is an effect asset and the
    /// material is the technique of that effect to draw with; a name without '@' is an effect asset
    /// drawn with its first technique. One effect is built per name and shared by every material
    /// loaded under that name, so their objects are drawn together; each material keeps its own
    /// maps.
    /// </summary>
    public class MaterialManager
    {
        protected Dictionary<string, SASEffect> loadedEffects = new Dictionary<string, SASEffect>(StringComparer.OrdinalIgnoreCase);

        public MaterialManager()
        {
        }

        /// <summary>
        /// Forgets the loaded effects; the next Load builds them again.
        /// </summary>
        public void Clear()
        {
            loadedEffects.Clear();
        }

        /// <summary>
        /// Returns null for a null or empty name.
        /// </summary>
        public SASMaterial Load<T>(string name, ContentManager contentManager)
            where T : SASEffect, new()
        {
            if (String.IsNullOrEmpty(name))
                return null;

            SASEffect effect;
            if (!loadedEffects.TryGetValue(name, out effect))
            {
                // [Material]@[File] -> technique@effect
                string[] arguments = name.Split('@');
                effect = new T();
                effect.Initialize(arguments[arguments.Length - 1], contentManager);
                if (arguments.Length == 2)
                    effect.SelectTechniques("Color?" + arguments[0]);
                loadedEffects.Add(name, effect);
            }
            return new SASMaterial(effect);
        }
    }
}
