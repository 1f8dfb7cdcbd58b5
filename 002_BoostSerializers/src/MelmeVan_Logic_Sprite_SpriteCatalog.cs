using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    /// <summary>
    /// Reader and writer for SpriteCatalog: two strings, two optional lists, then the texture size.
    /// </summary>
    public class MelmeVan_Logic_Sprite_SpriteCatalog : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteCatalog"; } }
		public override string ShortTypeName { get { return "SpriteCatalog"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteCatalog(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var b2 = obj2Serialize as MelmeVan.Logic.Sprite.SpriteCatalog;
			writer.Write(b2.ID != null ? b2.ID : "");
			writer.Write(b2.Texture != null ? b2.Texture : "");
			// Each list has its own presence flag and count, and both lists are written before the
			// size fields.
			writer.Write(b2.CellList != null);
			if (b2.CellList != null) { 
				writer.Write (b2.CellList.Count);

				foreach( var i in b2.CellList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
			writer.Write(b2.SpriteList != null);
			if (b2.SpriteList != null) { 
				writer.Write (b2.SpriteList.Count);

				foreach( var i in b2.SpriteList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
			// The size comes last, so any length error in either list shifts where it is read.
			writer.Write(b2.TextureSizeX);
			writer.Write(b2.TextureSizeY);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var b2 = targetObj as MelmeVan.Logic.Sprite.SpriteCatalog;
			b2.ID = reader.ReadString ();
			b2.Texture = reader.ReadString ();
			// The order of cells then sprites is fixed; reading them in the opposite order would
			// misread the stream.
			if (reader.ReadBoolean ()) {
				b2.CellList = new SerializableList<MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell>();

				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell>(reader);
					b2.CellList.Add (temp);
					iCount--;
				}
			} else {
				b2.CellList = null;
			}
			if (reader.ReadBoolean ()) {
				b2.SpriteList = new SerializableList<MelmeVan.Logic.Sprite.SpriteDefinition>();

				// This iCount sits in its own block scope and does not clash with the one used for
				// the cell list.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteDefinition>(reader);
					b2.SpriteList.Add (temp);
					iCount--;
				}
			} else {
				b2.SpriteList = null;
			}
			// Width and height are read as two 32-bit integers in X then Y order.
			b2.TextureSizeX = reader.ReadInt32 ();
			b2.TextureSizeY = reader.ReadInt32 ();
		}
	}
}
