/*
 * Writes and reads one sprite animation: ID, the Loop flag, EndAnim, then a presence flag, a count
 * and the entries of its frame list. Frames go through the base object-field methods, and the
 * frame serializer stores each as Time and TextureCellIndex. DeserializeInner reads in the same
 * sequence, so Loop must stay between ID and EndAnim on both sides.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Sprite_SpriteAnim : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteAnim"; } }
		public override string ShortTypeName { get { return "SpriteAnim"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteAnim(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var anim = obj2Serialize as MelmeVan.Logic.Sprite.SpriteAnim;
			writer.Write(anim.ID != null ? anim.ID : "");
			writer.Write(anim.Loop);
			writer.Write(anim.EndAnim != null ? anim.EndAnim : "");
			// A null FrameList writes only false; an empty one writes true and 0, so the two stay
			// distinct after loading.
			writer.Write(anim.FrameList != null);
			if (anim.FrameList != null) { 
				writer.Write (anim.FrameList.Count);

				foreach( var i in anim.FrameList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var anim = targetObj as MelmeVan.Logic.Sprite.SpriteAnim;
			anim.ID = reader.ReadString ();
			anim.Loop = reader.ReadBoolean ();
			anim.EndAnim = reader.ReadString ();
			if (reader.ReadBoolean ()) {
				anim.FrameList = new SerializableList<MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame>();

				// Example: true, 4, then four frame entries give a four-frame list; a count of
				// zero or less leaves it empty.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame>(reader);
					anim.FrameList.Add (temp);
					iCount--;
				}
			} else {
				anim.FrameList = null;
			}
		}
	}
}
