/*
 * Writes and reads one animation frame as two values: Time, read back as a float, then
 * TextureCellIndex, read back as a 32-bit integer.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Sprite_SpriteAnim_SpriteAnimFrame : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame"; } }
		public override string ShortTypeName { get { return "SpriteAnimFrame"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var frame = obj2Serialize as MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame;
			// Neither field is a string or a list, so no null handling or presence flag is
			// written; the read side must use ReadSingle then ReadInt32 in this order.
			writer.Write(frame.Time);
			writer.Write(frame.TextureCellIndex);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var frame = targetObj as MelmeVan.Logic.Sprite.SpriteAnim.SpriteAnimFrame;
			frame.Time = reader.ReadSingle ();
			frame.TextureCellIndex = reader.ReadInt32 ();
		}
	}
}
