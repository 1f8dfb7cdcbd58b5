/*
 * Writes and reads an animated sprite definition: ID, Effect and DefaultAnim as strings, then a
 * presence flag, a count and the entries of AnimList. Each SpriteAnim entry goes to the base
 * SerializeObjectField and DeserializeObjectField, and the SpriteAnim serializer stores its own
 * frame list the same way, so one definition nests strings, animations and frames.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Sprite_AnimSpriteDefinition : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.AnimSpriteDefinition"; } }
		public override string ShortTypeName { get { return "AnimSpriteDefinition"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.AnimSpriteDefinition(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var definition = obj2Serialize as MelmeVan.Logic.Sprite.AnimSpriteDefinition;
			// ID, Effect and DefaultAnim are each written as empty when null, so they read back as
			// empty strings.
			writer.Write(definition.ID != null ? definition.ID : "");
			writer.Write(definition.Effect != null ? definition.Effect : "");
			writer.Write(definition.DefaultAnim != null ? definition.DefaultAnim : "");
			// A null AnimList writes only false; an empty one writes true and a count of 0, so the
			// two stay distinct after loading.
			writer.Write(definition.AnimList != null);
			if (definition.AnimList != null) { 
				writer.Write (definition.AnimList.Count);

				foreach( var i in definition.AnimList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var definition = targetObj as MelmeVan.Logic.Sprite.AnimSpriteDefinition;
			definition.ID = reader.ReadString ();
			definition.Effect = reader.ReadString ();
			definition.DefaultAnim = reader.ReadString ();
			// The three strings must be read before the flag, matching the write order.
			if (reader.ReadBoolean ()) {
				definition.AnimList = new SerializableList<MelmeVan.Logic.Sprite.SpriteAnim>();

				var iCount = reader.ReadInt32 ();
				// Example: true, 2, then two animation entries give a two-item AnimList; a count
				// of zero or less leaves it empty.
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteAnim>(reader);
					definition.AnimList.Add (temp);
					iCount--;
				}
			} else {
				definition.AnimList = null;
			}
		}
	}
}
