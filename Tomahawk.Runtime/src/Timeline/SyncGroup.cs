using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Timeline
{
    /// <summary>
    /// Tracks that play on one clock. Play runs the clock on (the curves hold their last value),
    /// Loop wraps it every Length seconds, Stop keeps the tracks still.
    /// </summary>
    public class SyncGroup
    {
        public enum PlayMode
        {
            Stop,
            Play,
            Loop
        }

        [XmlAttribute("Mode")] public PlayMode Mode = PlayMode.Play;
        [XmlAttribute("Length")] public float Length;

        [XmlElement("Tracks")]
        public SerializableList<BaseTrack> Tracks = new SerializableList<BaseTrack>();

        private float time;

        /// <summary>
        /// Advances the clock and evaluates every track at the new time.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (Mode == PlayMode.Stop) return;

            time += elapsedTime;
            if (Mode == PlayMode.Loop && Length > 0) time %= Length;

            foreach (BaseTrack track in Tracks)
            {
                track.Update(time);
            }
        }
    }
}
