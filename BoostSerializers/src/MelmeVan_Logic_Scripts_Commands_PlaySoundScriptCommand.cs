/*
 * Writes and reads a sound-playing script command as three strings in a fixed order: MapElementID,
 * Song, Sound. Serialize hands straight to SerializeInner, and DeserializeInner fills an object
 * made by CreateInstance, so both methods must keep the same field order.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Commands_PlaySoundScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.PlaySoundScriptCommand"; } }
		public override string ShortTypeName { get { return "PlaySoundScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.PlaySoundScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.Commands.PlaySoundScriptCommand;
			// A null field is written as an empty string, so after a round trip it comes back as
			// empty, not null.
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
			writer.Write(command.Song != null ? command.Song : "");
			writer.Write(command.Sound != null ? command.Sound : "");
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.Commands.PlaySoundScriptCommand;
			// Reads in the exact order the writer used; the stream carries no field names, so
			// swapping two lines would give each field the other's value.
			command.MapElementID = reader.ReadString ();
			command.Song = reader.ReadString ();
			command.Sound = reader.ReadString ();
		}
	}
}
