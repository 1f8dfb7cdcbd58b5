/*
 * Moves the map camera toward a scripted distance Zoom. The sign of Speed is flipped when the
 * camera is farther than the target: for example, Position.Z 10, Zoom 5 and Speed 2 become a speed
 * of -2. Each frame returns whatever MapCameraManager.SetDistance reports.
 */
using Microsoft.Xna.Framework;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization.SerialBoost;

using MelmeVan.Logic.Map;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class CameraZoomScriptCommand : ScriptCommand
    {
        [XmlElement("Zoom")]public float Zoom;
        [XmlElement("Speed")]public float Speed;

        private MapCameraManager mapCameraManager;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Requires an object named "MapCameraManager" to exist when this command initializes.
            mapCameraManager = (MapCameraManager)XWorld.Instance.GetObject("MapCameraManager");
            if (mapCameraManager.Position.Z > Zoom)
            {
                Speed *= -1;
            }
        }

        public override bool OnUpdate(float elapsedTime)
        {
            return mapCameraManager.SetDistance(Zoom, Speed, elapsedTime);
        }
    }
}
