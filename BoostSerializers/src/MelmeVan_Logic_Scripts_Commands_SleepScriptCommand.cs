/*
 * Writes and reads a sleep script command as MapElementID, a string, followed by Time;
 * DeserializeInner reads them back in the same order.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Commands_SleepScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.SleepScriptCommand"; } }
		public override string ShortTypeName { get { return "SleepScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.SleepScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.Commands.SleepScriptCommand;
			// A null MapElementID is written as empty and reads back as an empty string.
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
			// The read side uses ReadSingle, so Time must go out as a 4-byte float; any other size
			// would shift every later read.
			writer.Write(command.Time);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.Commands.SleepScriptCommand;
			command.MapElementID = reader.ReadString ();
			command.Time = reader.ReadSingle ();
		}
	}
}
