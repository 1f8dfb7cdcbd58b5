/*
 * Base for pawns placed on the map: it keeps the current map position, the position held before
 * the latest ApplyRawPosition call, and the elapsed time of the latest update, so subclasses can
 * compare consecutive positions and time steps.
 */
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Pawns
{
    public abstract class MapPawn : XPawn
    {
        [XmlIgnore]
        public MapElement.PositionStruct MapPosition;

        [XmlIgnore]
        public MapElement.PositionStruct PrevMapPosition;

        [XmlIgnore]
        public float PrevElapsedTime;

        public virtual void ApplyRawPosition(ref Vector2 newPosition)
        {
            PrevMapPosition.x = MapPosition.x;
            PrevMapPosition.y = MapPosition.y;

            MapPosition.x = newPosition.X;
            MapPosition.y = newPosition.Y;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            PrevElapsedTime = elapsedTime;
        }
       
    }
}
