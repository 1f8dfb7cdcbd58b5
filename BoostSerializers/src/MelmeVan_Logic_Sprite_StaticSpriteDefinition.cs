/*
 * Converts a StaticSpriteDefinition to and from a binary stream. CreateInstance supplies an empty
 * object, and SerializeInner writes ID, Effect and CellIndex. DeserializeInner reads those three
 * fields back in the same order.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using MelmeVan.Logic.Sprite;

namespace BoostSerializers
{
	public class MelmeVan_Logic_Sprite_StaticSpriteDefinition : BoostSerializer
	{
      public override string TypeName
		{
         get
         {
				return "MelmeVan.Logic.Sprite.StaticSpriteDefinition";
			}
		}

		public override string ShortTypeName
		{
			get
			{
				return "StaticSpriteDefinition";
			}
		}

		public override object CreateInstance()
		{
			return new StaticSpriteDefinition();
		}

		public override void Serialize( object obj2Serialize, EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer );
			
		}


		public override void SerializeInner( object obj2Serialize, EndianBinaryWriter writer)
		{  
			StaticSpriteDefinition obj = obj2Serialize as StaticSpriteDefinition;
				
			// A null ID or Effect is written as an empty string, so after a round trip the field
			// holds "" rather than null.
			writer.Write( (obj.ID != null) ? obj.ID : "" );
			writer.Write( (obj.Effect != null) ? obj.Effect : "" );
			writer.Write( obj.CellIndex );
		}

		public override void DeserializeInner( EndianBinaryReader reader, object targetObj )
		{
			StaticSpriteDefinition obj = targetObj as StaticSpriteDefinition;
			// The reads mirror the writes exactly: two strings, then a 32-bit int; any change to
			// one side must be made on the other.
			obj.ID = reader.ReadString();
			obj.Effect = reader.ReadString();
			obj.CellIndex = reader.ReadInt32();
		}
	}
}
