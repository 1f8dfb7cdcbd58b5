/*
 * A script step that starts the map element along a named waypoint path on its first update, then
 * either finishes immediately or waits until the waypoint component stops.
 */
using System;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class FollowPathScriptCommand : ScriptCommand
    {
        [XmlElement("WayPoint")]
        public String WayPoint;

        [XmlElement("Wait")]
        public Boolean Wait = true;

        public override bool OnUpdate(float elapsedTime)
        {
            bool done = false;
            // A null component is treated as the first call: the path is attached and played, and
            // the command reports that it is not done.
            if (mapElement.WayPointComponent == null)
            {
                mapElement.InitialWayPoint = WayPoint;
                mapElement.RuntimeWayPointAttach();
                mapElement.WayPointComponent.Play();
            }
            else if (mapElement.WayPointComponent.IsStop || !Wait)
            {
                done = true;
                if (Wait)
                {
                    // After a path the script waited for, the element is reattached with no
                    // initial waypoint.
                    mapElement.InitialWayPoint = null;
                    mapElement.RuntimeWayPointAttach();
                }
            }
            return done;
        }
    }
}
