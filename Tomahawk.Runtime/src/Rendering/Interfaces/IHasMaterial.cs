/*
 * Contract for objects whose material takes an ambient light color and a diffuse color, and can
 * apply its properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Interfaces
{
    public interface IHasMaterial
    {
        void SetAmbientLightColor(Vector3 newColor);
        void SetMaterialProperties();
        void SetDiffuseColor(Vector3 newColor);
    }
}
