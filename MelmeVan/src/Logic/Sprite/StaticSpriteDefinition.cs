/*
 * Sprite definition that always maps to a single catalog cell.
 */
using System.Xml.Serialization;

using Tomahawk.Serialization.SerialBoost;

namespace MelmeVan.Logic.Sprite
{
    public class StaticSpriteDefinition : SpriteDefinition
    {
        [XmlElement("CellIndex")]
        public int CellIndex;

        /// <summary>
        /// The cellIndex argument is ignored (AnimalME passes -1); the serialized CellIndex is
        /// always used.
        /// </summary>
        public override void GetSpriteCoords(int cellIndex, out float left, out float top, out float right, out float bottom)
        {
            spriteCatalog.GetCellCoords(CellIndex, out left, out top, out right, out bottom);
        }
    }
}
