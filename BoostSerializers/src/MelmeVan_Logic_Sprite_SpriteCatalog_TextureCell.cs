/*
 * Writes and reads one texture cell, read back as five 32-bit integers: Index, then Left, Top,
 * Right and Bottom. DeserializeInner reads them with ReadInt32 in the same order.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Sprite_SpriteCatalog_TextureCell : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell"; } }
		public override string ShortTypeName { get { return "TextureCell"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var cell = obj2Serialize as MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell;
			writer.Write(cell.Index);
			// The edges go out as left, top, right, bottom; swapping any pair on only one side
			// would transpose the rectangle without any error.
			writer.Write(cell.Left);
			writer.Write(cell.Top);
			writer.Write(cell.Right);
			writer.Write(cell.Bottom);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var cell = targetObj as MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell;
			cell.Index = reader.ReadInt32 ();
			cell.Left = reader.ReadInt32 ();
			cell.Top = reader.ReadInt32 ();
			cell.Right = reader.ReadInt32 ();
			cell.Bottom = reader.ReadInt32 ();
		}
	}
}
