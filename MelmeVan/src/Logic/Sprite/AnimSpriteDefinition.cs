/*
 * Animated sprite definition whose named animations come from XML. During initialization it
 * indexes them by ID and requires DefaultAnim to be among them. Cell coordinates come from the
 * catalog supplied by the base Initialize.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace MelmeVan.Logic.Sprite
{
    public class AnimSpriteDefinition : SpriteDefinition
    {
        [XmlElement("DefaultAnim")]
        public string DefaultAnim;

        [XmlElement("AnimList")]
        public SerializableList<SpriteAnim> AnimList;

        private Dictionary<string, SpriteAnim> indexedAnimList;

        public AnimSpriteDefinition()
        {
            this.indexedAnimList = new Dictionary<string, SpriteAnim>();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            indexAnimList();

            // Dictionary.ContainsKey throws ArgumentNullException if DefaultAnim is null.
            if (!this.indexedAnimList.ContainsKey(this.DefaultAnim))
                throw new Exception("No default anim founded. Check the XML");
        }

        private void indexAnimList()
        {
            for (int i = 0; i < this.AnimList.Count; i++)
            {
                SpriteAnim anim = this.AnimList[i];
                // Dictionary.Add throws on a repeated or null ID, so animation IDs must be unique
                // and present.
                this.indexedAnimList.Add(anim.ID, anim);
            }
        }

        public SpriteAnim GetSpriteAnim(string ID)
        {
            SpriteAnim anim = null;
            // An unknown ID leaves anim null, so callers get null instead of an exception.
            this.indexedAnimList.TryGetValue(ID, out anim);
            return anim;
        }

        public override void GetSpriteCoords(int cellIndex, out float left, out float top, out float right, out float bottom)
        {
            this.spriteCatalog.GetCellCoords(cellIndex, out left, out top, out right, out bottom);
        }
    }
}
