/*
 * Writes and reads a player-state script command as two strings, MapElementID then
 * AnimationPlayerState, in that fixed order. Serialize delegates to SerializeInner, and
 * DeserializeInner fills an instance from CreateInstance and must read in the same order.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Commands_SetPlayerStateScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.SetPlayerStateScriptCommand"; } }
		public override string ShortTypeName { get { return "SetPlayerStateScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.SetPlayerStateScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.Commands.SetPlayerStateScriptCommand;
			// A null string is written as empty and so reads back as an empty string rather than
			// null.
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
			writer.Write(command.AnimationPlayerState != null ? command.AnimationPlayerState : "");
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.Commands.SetPlayerStateScriptCommand;
			// Both reads use ReadString, matching the two string writes; adding a field means
			// adding it at the same position on both sides.
			command.MapElementID = reader.ReadString ();
			command.AnimationPlayerState = reader.ReadString ();
		}
	}
}
