/*
 * Writes and reads a script: its ID string, then a presence flag for its command list, then a
 * count and each command. Every command is passed to the base class's SerializeObjectField and
 * DeserializeObjectField, so how each entry is encoded is left to those base methods rather than
 * spelled out here.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Script : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Script"; } }
		public override string ShortTypeName { get { return "Script"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Script(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var script = obj2Serialize as MelmeVan.Logic.Scripts.Script;
			// A null ID is written as empty and reads back as an empty string.
			writer.Write(script.ID != null ? script.ID : "");
			// The flag separates a null list (false, no count follows) from an empty one (true,
			// count 0).
			writer.Write(script.indexScriptCommand != null);
			if (script.indexScriptCommand != null) { 
				writer.Write (script.indexScriptCommand.Count);

				foreach( var i in script.indexScriptCommand )
				{
					base.SerializeObjectField(writer, i);
				}
			}
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var script = targetObj as MelmeVan.Logic.Scripts.Script;
			script.ID = reader.ReadString ();
			if (reader.ReadBoolean ()) {
				script.indexScriptCommand = new SerializableList<MelmeVan.Logic.Scripts.ScriptCommand>();

				// Example: true, 3, then three command entries rebuild a three-command list; a
				// count of 0 or below gives an empty list.
				var iCount = reader.ReadInt32 ();
				while (iCount > 0) {
					var temp = base.DeserializeObjectField<MelmeVan.Logic.Scripts.ScriptCommand>(reader);
					script.indexScriptCommand.Add (temp);
					iCount--;
				}
			} else {
				script.indexScriptCommand = null;
			}
		}
	}
}
