/*
 * Describes one named sprite animation as a list of frames, each with a duration and a texture
 * cell index, together with a loop flag and a follow-up animation ID. OnInitialize sums the frame
 * times into totalTime. The getters return one frame's time or cell and throw for any index
 * outside the list.
 */
using System;
using System.Linq;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace MelmeVan.Logic.Sprite
{
    public class SpriteAnim
    {
        [XmlAttribute("id")]
        public String ID;

        [XmlAttribute("loop")]
        public Boolean Loop;

        [XmlAttribute("endAnim")]
        public String EndAnim;

        [XmlElement("FrameList")]
        public SerializableList<SpriteAnimFrame> FrameList;

        private float totalTime;

        public SpriteAnim()
        {
            totalTime = 0.0f;
        }

        /// <summary>
        /// Adds to totalTime rather than resetting it, so it should run once after FrameList is
        /// loaded; for example, frames of 0.1, 0.1 and 0.2 give 0.4.
        /// </summary>
        public void OnInitialize()
        {
            for (int i = 0; i < FrameList.Count; i++)
            {
                totalTime += FrameList[i].Time;
            }
        }

        public float GetFrameTime(int index)
        {
            if (index >= 0 && index < FrameList.Count)
            {
                return FrameList[index].Time;
            }
            throw new Exception("Index value must be between 0 and " + FrameList.Count);
        }

        public int GetTextureCell(int index)
        {
            if (index >= 0 && index < FrameList.Count)
            {
                return FrameList[index].TextureCellIndex;
            }
            throw new Exception("Index value must be between 0 and " + FrameList.Count);
        }

        public class SpriteAnimFrame
        {
            [XmlAttribute("time")]
            public float Time;

            [XmlAttribute("cell")]
            public int TextureCellIndex;
        }
    }
}
