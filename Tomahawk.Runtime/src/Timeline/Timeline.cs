using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Timeline
{
    /// <summary>
    /// The animation of a UI scene or loading screen: groups of tracks, each track driving a member
    /// of the object named by its Target (sprite effect tracks drive the effect channel named by
    /// their Target instead).
    /// </summary>
    public class Timeline
    {
        /// <summary>
        /// Returns the object a track's Target names, or null.
        /// </summary>
        public delegate object FindTargetObject(string name);

        [XmlElement("Groups")]
        public SerializableList<SyncGroup> Groups = new SerializableList<SyncGroup>();

        /// <summary>
        /// Tells every track the play mode of its group.
        /// </summary>
        public void Initialize()
        {
            foreach (SyncGroup group in Groups)
            {
                foreach (BaseTrack track in group.Tracks)
                {
                    track.SortKeys();
                    track.OnPlayModeChanged(group.Mode);
                }
            }
        }

        public void Connect(FindTargetObject findTargetObject)
        {
            foreach (SyncGroup group in Groups)
            {
                foreach (BaseTrack track in group.Tracks)
                {
                    if (track.targetName != "" && !(track is SpriteEffectTrack))
                        track.Connect(findTargetObject(track.targetName));
                }
            }
        }

        public void Update(float elapsedTime)
        {
            foreach (SyncGroup group in Groups)
            {
                group.Update(elapsedTime);
            }
        }

        /// <summary>
        /// Stops every track, which unbinds the sprite effects from their channels.
        /// </summary>
        public void Destroy()
        {
            foreach (SyncGroup group in Groups)
            {
                foreach (BaseTrack track in group.Tracks)
                {
                    track.OnPlayModeChanged(SyncGroup.PlayMode.Stop);
                }
            }
        }

        /// <summary>
        /// The first track with that Name, or null when none is of type T.
        /// </summary>
        public T FindTrackByName<T>(string name) where T : BaseTrack
        {
            foreach (SyncGroup group in Groups)
            {
                foreach (BaseTrack track in group.Tracks)
                {
                    if (track.name == name)
                        return track as T;
                }
            }
            return null;
        }
    }
}
