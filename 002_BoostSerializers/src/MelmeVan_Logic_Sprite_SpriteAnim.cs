using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    /// <summary>
    /// Reader and writer for SpriteAnim: ID, Loop flag, EndAnim, then an optional frame list.
    /// </summary>
    public class MelmeVan_Logic_Sprite_SpriteAnim : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteAnim"; } }
		public override string ShortTypeName { get { return "SpriteAnim"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteAnim(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var b2 = obj2Serialize as MelmeVan.Logic.Sprite.SpriteAnim;
			writer.Write(b2.ID != null ? b2.ID : "");
			writer.Write(b2.Loop);
			// EndAnim is written as a string ID, with null becoming empty; it is not resolved
			// against other animations here.
			writer.Write(b2.EndAnim != null ? b2.EndAnim : "");
			// The flag keeps null and empty frame lists distinct; the count is written only when
			// the list is present.
			writer.Write(b2.FrameList != null);
			if (b2.FrameList != null) { 
				writer.Write (b2.FrameList.Count);

				foreach( var i in b2.FrameList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var b2 = targetObj as MelmeVan.Logic.Sprite.SpriteAnim;
			b2.ID = reader.ReadString ();
			// Loop is read between the two strings, matching the write order; moving either side
			// alone misaligns the data.
			b2.Loop = reader.ReadBoolean ();
			b2.EndAnim = reader.ReadString ();
			if (reader.ReadBoolean ()) {
				b2.FrameList = new SerializableList<MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame>();

				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame>(reader);
					b2.FrameList.Add (temp);
					iCount--;
				}
			} else {
				b2.FrameList = null;
			}
		}
	}
}
