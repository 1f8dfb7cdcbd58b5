using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    /// <summary>
    /// Reader and writer for PrintPanelScriptCommand: three strings, then the character as a 32-bit
    /// integer.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_PrintPanelScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand"; } }
		public override string ShortTypeName { get { return "PrintPanelScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var b2 = obj2Serialize as MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand;
			// Null strings become empty, so a deserialized panel never has null MapElementID, Text
			// or Name.
			writer.Write(b2.MapElementID != null ? b2.MapElementID : "");
			writer.Write(b2.Text != null ? b2.Text : "");
			writer.Write(b2.Name != null ? b2.Name : "");
			// The enum is stored by its numeric value, so reordering or renumbering
			// CharacterBubles members changes the meaning of existing data.
			writer.Write((Int32)b2.Character);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var b2 = targetObj as MelmeVan.Logic.Scripts.Commands.PrintPanelScriptCommand;
			b2.MapElementID = reader.ReadString ();
			b2.Text = reader.ReadString ();
			b2.Name = reader.ReadString ();
			// The integer is cast back without a range check; a value with no matching member
			// still becomes that enum value.
			b2.Character = (MelmeVan.Logic.UI.DialogPanelScene.CharacterBubles)reader.ReadInt32 ();
		}
	}
}
