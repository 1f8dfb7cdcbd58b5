/*
 * Abstract base for XML-defined sprite definitions. Initialize stores the catalog and the texture
 * size before calling the OnInitialize hook, so subclasses can already use both there.
 * GetSpriteCoords turns a cell index into bounds.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace MelmeVan.Logic.Sprite
{
    public abstract class SpriteDefinition
	{
        [XmlElement("ID")]
        public string ID;

        [XmlElement("Effect")]
        public string Effect;

        protected SpriteCatalog spriteCatalog;
        protected Vector2 textureSize = new Vector2();

        public abstract void GetSpriteCoords(int cellIndex, out float left, out float top, out float right, out float bottom);

        public void Initialize(SpriteCatalog catalog, float textureWidth, float textureHeight)
        {
            this.spriteCatalog = catalog;
            this.textureSize.X = textureWidth;
            this.textureSize.Y = textureHeight;

            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }
	}
}
