using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    /// <summary>
    /// Reader and writer for AnimSpriteDefinition: three strings, then an optional list of
    /// animations.
    /// </summary>
    public class MelmeVan_Logic_Sprite_AnimSpriteDefinition : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.AnimSpriteDefinition"; } }
		public override string ShortTypeName { get { return "AnimSpriteDefinition"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.AnimSpriteDefinition(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var b2 = obj2Serialize as MelmeVan.Logic.Sprite.AnimSpriteDefinition;
			writer.Write(b2.ID != null ? b2.ID : "");
			writer.Write(b2.Effect != null ? b2.Effect : "");
			// DefaultAnim is stored as an ID string; nothing here checks that it names an entry in
			// AnimList.
			writer.Write(b2.DefaultAnim != null ? b2.DefaultAnim : "");
			// A presence flag comes before the count, so a null AnimList round-trips as null
			// rather than empty.
			writer.Write(b2.AnimList != null);
			if (b2.AnimList != null) { 
				writer.Write (b2.AnimList.Count);

				foreach( var i in b2.AnimList )
				{
					// Each SpriteAnim goes through the base object-field path and so through its
					// own serializer.
					base.SerializeObjectField(writer, i);
				}
			}
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var b2 = targetObj as MelmeVan.Logic.Sprite.AnimSpriteDefinition;
			b2.ID = reader.ReadString ();
			b2.Effect = reader.ReadString ();
			b2.DefaultAnim = reader.ReadString ();
			if (reader.ReadBoolean ()) {
				b2.AnimList = new SerializableList<MelmeVan.Logic.Sprite.SpriteAnim>();

				// A zero or negative count produces an empty list.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteAnim>(reader);
					b2.AnimList.Add (temp);
					iCount--;
				}
			} else {
				b2.AnimList = null;
			}
		}
	}
}
