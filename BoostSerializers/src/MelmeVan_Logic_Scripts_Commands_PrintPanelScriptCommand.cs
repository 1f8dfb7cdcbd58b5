/*
 * Writes and reads a panel-printing script command: three strings (MapElementID, Text, Name), then
 * the Character enum as a 32-bit integer. DeserializeInner must read in exactly the order
 * SerializeInner writes, since the stream carries no field names.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Commands_PrintPanelScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand"; } }
		public override string ShortTypeName { get { return "PrintPanelScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand;
			// Null strings are written as empty, so they read back as empty strings.
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
			writer.Write(command.Text != null ? command.Text : "");
			writer.Write(command.Name != null ? command.Name : "");
			// The enum is stored by its numeric value, so renumbering CharacterBubles members
			// changes what earlier data reads back as.
			writer.Write((Int32)command.Character);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand;
			command.MapElementID = reader.ReadString ();
			command.Text = reader.ReadString ();
			command.Name = reader.ReadString ();
			// A C# enum cast accepts any int, so a number with no matching member still loads as a
			// CharacterBubles value.
			command.Character = (MelmeVan.Logic.UI.DialogPanelScene.CharacterBubles)reader.ReadInt32 ();
		}
	}
}
