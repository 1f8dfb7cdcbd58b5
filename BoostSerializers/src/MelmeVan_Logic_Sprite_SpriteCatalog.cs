/*
 * Writes and reads a sprite catalog: ID and Texture strings, two optional lists (texture cells,
 * then sprite definitions), and last the texture's width and height. Each list is stored as a
 * presence flag, a count and its entries, with entries passed to the base object-field methods.
 * DeserializeInner mirrors this sequence exactly, so the size fields are only reached after both
 * lists are fully read.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Sprite_SpriteCatalog : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Sprite.SpriteCatalog"; } }
		public override string ShortTypeName { get { return "SpriteCatalog"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Sprite.SpriteCatalog(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var catalog = obj2Serialize as MelmeVan.Logic.Sprite.SpriteCatalog;
			writer.Write(catalog.ID != null ? catalog.ID : "");
			writer.Write(catalog.Texture != null ? catalog.Texture : "");
			// CellList comes first; the TextureCell serializer reads each of its entries as five
			// 32-bit integers.
			writer.Write(catalog.CellList != null);
			if (catalog.CellList != null) { 
				writer.Write (catalog.CellList.Count);

				foreach( var i in catalog.CellList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
			// SpriteList is independent of CellList: either may be null, and a null list writes
			// only false.
			writer.Write(catalog.SpriteList != null);
			if (catalog.SpriteList != null) { 
				writer.Write (catalog.SpriteList.Count);

				foreach( var i in catalog.SpriteList )
				{
					base.SerializeObjectField(writer, i);
				}
			}
			// Both sizes trail the lists, and the read side takes them with ReadInt32.
			writer.Write(catalog.TextureSizeX);
			writer.Write(catalog.TextureSizeY);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var catalog = targetObj as MelmeVan.Logic.Sprite.SpriteCatalog;
			catalog.ID = reader.ReadString ();
			catalog.Texture = reader.ReadString ();
			if (reader.ReadBoolean ()) {
				catalog.CellList = new SerializableList<MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell>();

				// Example: true, 2, two cells, then false gives a two-cell CellList and a null
				// SpriteList before the sizes are read.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteCatalog.TextureCell>(reader);
					catalog.CellList.Add (temp);
					iCount--;
				}
			} else {
				catalog.CellList = null;
			}
			if (reader.ReadBoolean ()) {
				catalog.SpriteList = new SerializableList<MelmeVan.Logic.Sprite.SpriteDefinition>();

				// This iCount lives in its own block, separate from the one above, so the two do
				// not clash.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Sprite.SpriteDefinition>(reader);
					catalog.SpriteList.Add (temp);
					iCount--;
				}
			} else {
				catalog.SpriteList = null;
			}
			catalog.TextureSizeX = reader.ReadInt32 ();
			catalog.TextureSizeY = reader.ReadInt32 ();
		}
	}
}
