using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Xml;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// This class supports several maps which render engine uses to determine
    /// visual features for this material, like diffuse color, normals or specularity. 
    /// An important factor is that a material itsself is not a shader, but has a reference to a
    /// loaded shader.
    /// </summary>
    public class SASMaterial
    {
        protected Texture diffuseMap;
        protected Texture normalMap;
        protected Texture specularMap;
        protected Texture environmentMap;
        protected Texture lightMap;
        protected SASEffect effect;

        public Texture DiffuseMap
        {
            get { return diffuseMap; }
            set { diffuseMap = value; }
        }

        public Texture NormalMap
        {
            get { return normalMap; }
            set { normalMap = value; }
        }

        public Texture SpecularMap
        {
            get { return specularMap; }
            set { specularMap = value; }
        }

        public Texture EnvironmentMap
        {
            get { return environmentMap; }
            set { environmentMap = value; }
        }

        public Texture LightMap
        {
            get { return lightMap; }
            set { lightMap = value; }
        }

        public SASEffect Effect
        {
            get { return effect; }
        }

        /// <summary>
        /// The effect is kept by reference, so every material built from one SASEffect shares its
        /// parameters.
        /// </summary>
        public SASMaterial(SASEffect effect)
        {
            this.effect = effect;
        }

        /// <summary>
        /// The XML form: the attributes pick the mesh part and material, and the elements name the
        /// textures to load into the maps above.
        /// </summary>
        public struct MaterialDefinition
        {
            [XmlAttribute("meshpart")]
            public string MeshPartName;

            [XmlAttribute("material")]
            public string MaterialName;

            [XmlElement("Diffuse")]
            public string DiffuseMapName;

            [XmlElement("Normal")]
            public string NormalMapName;

            [XmlElement("Specular")]
            public string SpecularMapName;

            [XmlElement("Environment")]
            public string EnvironmentMapName;

            [XmlElement("Illumination")]
            public string LightMapName;
        }
    };
}
