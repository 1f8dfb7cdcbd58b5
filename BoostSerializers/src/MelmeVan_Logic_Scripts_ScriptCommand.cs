/*
 * Writes and reads the base script command, whose only stored field is MapElementID, as a single
 * string.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_ScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.ScriptCommand"; } }
		public override string ShortTypeName { get { return "ScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.ScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.ScriptCommand;
			// A null MapElementID is written as empty, so it reads back as an empty string.
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.ScriptCommand;
			// The command serializers in this set each write MapElementID first themselves instead
			// of calling this one, so this layout covers only plain ScriptCommand instances.
			command.MapElementID = reader.ReadString ();
		}
	}
}
