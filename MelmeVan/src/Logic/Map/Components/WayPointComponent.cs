/*
 * Moves its parent map element along an AI path. It creates one AIPath on demand, either in
 * OnInitialize or earlier through SetInitialWayPoint, and the null check in both places keeps it
 * to a single path. While playing, each update copies the path's X and Y into the parent's map
 * position. When the path reports a stop, the component sets IsStop instead, and in editor mode it
 * restarts the path at once. Play and Pause only control whether that copying happens, and the
 * path is destroyed with the component.
 */
using Tomahawk.Runtime.Logic;

using MelmeVan.Logic.AI;
using MelmeVan.Logic.Map.Components;

namespace MelmeVan.Logic.Map.Components
{
    public class WayPointComponent : XComponent
    {
        /// <summary>
        /// Every member except OnBeforeDestroy and the two lazy-init checks dereferences this
        /// without a null check, so it must exist before the first update.
        /// </summary>
        AIPath aiPath;
        bool isStop;
        /// <summary>
        /// Starts true, so the parent follows the path without an explicit Play call.
        /// </summary>
        bool isPlaying = true;


        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.UpdateRequired = true;

            // SetInitialWayPoint may have built the path already.
            if (aiPath == null)
                init();
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            if (isPlaying)
            {
                MapElement me = parent as MapElement;

                // While stopped, the parent keeps the last position the path gave it.
                if (aiPath.IsStop)
                {
                    if (me.IsEditorMode)
                    {
                        // In the editor a finished path restarts immediately, so the preview
                        // loops; during play it stays stopped until Reboot or SetInitialWayPoint
                        // restarts it.
                        aiPath.LoadAndRun();
                    }
                    isStop = true;


                }
                else
                {

                    me.MapPosition.x = aiPath.X;
                    me.MapPosition.y = aiPath.Y;
                    me.ApplyMapPositioning();
                    isStop = false;
                }
            }
        }
        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();

            if (aiPath != null)
                aiPath.Destroy();

        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;

        }

        public bool IsStop { get { return isStop; } }
        public void Reboot()
        {
            aiPath.LoadAndRun();
        }

        public void SetInitialWayPoint(string initialWayPoint)
        {
            if (aiPath == null)
                init();

            // Restarts only when the name changes, so setting the same waypoint again does not
            // reset a path that is already running.
            if (aiPath.InitialWayPoint != initialWayPoint)
            {
                aiPath.InitialWayPoint = initialWayPoint;
                aiPath.LoadAndRun();


            }
        }
        private void init()
        {
            aiPath = (AIPath)XWorld.Instance.CreateObject(false, typeof(AIPath), this, "", "");
            aiPath.Initialize();

            base.UpdateRequired = true;
        }
        /// <summary>
        /// Valid only once the path exists, that is after OnInitialize or SetInitialWayPoint.
        /// </summary>
        public float Speed { get { return aiPath.Speed; } }

    }
}
