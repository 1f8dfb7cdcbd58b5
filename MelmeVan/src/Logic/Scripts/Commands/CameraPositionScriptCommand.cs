/*
 * Script command that makes the map camera manager follow the command's map element, or focus on
 * the player when there is none, and returns true from its first update.
 */
using Tomahawk.Serialization;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Pawns;
using Microsoft.Xna.Framework;


namespace MelmeVan.Logic.Scripts.Commands
{
	public class CameraPositionScriptCommand : ScriptCommand
	{
        MapCameraManager mapCameraManager;

		protected override void OnInitialize()
		{
			base.OnInitialize();
            mapCameraManager = (MapCameraManager)XWorld.Instance.GetObject("MapCameraManager");
		}

        public override bool OnUpdate(float elapsedTime)
        {
            if (mapElement == null)  {
                mapCameraManager.SetFocusOnPlayerMode();
            }
            else
            {
                mapCameraManager.SetFollowTo(mapElement);
            }

            return true;
        }
	}
}
