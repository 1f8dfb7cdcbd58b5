using System.Xml.Serialization;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.Objects;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// A scene component showing one textured quad (QuadModel) with a material in a render layer.
    /// Set Material, Layer and ResourcePool before Initialize; the component is ready once the
    /// quad's material and diffuse map are loaded.
    /// </summary>
    public class XMaterialPlaneComponent : XRenderableComponent
    {
        [XmlElement("Material")]
        public SASMaterial.MaterialDefinition Material;

        [XmlAttribute("pool")]
        public ResourceManager.ResourcePool ResourcePool;

        [XmlAttribute("layer")]
        public RenderManager.Layers Layer;

        private MaterialQuad quadModel;

        /// <summary>
        /// Null before Initialize.
        /// </summary>
        [XmlIgnore]
        public MaterialQuad QuadModel
        {
            get { return quadModel; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            quadModel = new MaterialQuad(Material, Layer, ResourcePool);
            SceneNode.Attach(quadModel);
        }

        protected override bool checkResourcesReady()
        {
            return base.checkResourcesReady() && quadModel != null && quadModel.IsReady;
        }
    }
}
