/*
 * Writes and reads a question-panel script command with a nested list of answers. The layout is
 * MapElementID, QuestionText, QuestionTitle, a presence flag for Answers, then only if present a
 * count and each answer's text, result text and IsRightOne flag, and last Character as a 32-bit
 * integer. Answers are written inline field by field, not through another serializer, so
 * DeserializeInner must mirror this order exactly.
 */
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Attributes;
using Tomahawk.Serialization.SerialBoost.IO;
using Tomahawk.Serialization.SerialBoost.Serializers;

namespace BoostSerializers
{
    public class MelmeVan_Logic_Scripts_Commands_QuestionPanelScriptCommand : BoostSerializer
    {    
		public override string TypeName { get { return "MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand"; } }
		public override string ShortTypeName { get { return "QuestionPanelScriptCommand"; } }
		public override Object CreateInstance() { return new MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand(); }
        public override void Serialize(Object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

		public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
		{
			var command = obj2Serialize as MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand;
			writer.Write(command.MapElementID != null ? command.MapElementID : "");
			writer.Write(command.QuestionText != null ? command.QuestionText : "");
			writer.Write(command.QuestionTitle != null ? command.QuestionTitle : "");
			// The flag keeps null apart from empty: a null list writes false and no count, an
			// empty list writes true and a count of 0.
			writer.Write(command.Answers != null);
			if (command.Answers != null) { 
				writer.Write (command.Answers.Count);

				foreach( var i in command.Answers)
				{
					writer.Write(i.AnswerText != null ? i.AnswerText : "");
					writer.Write(i.AnswerResultText != null ? i.AnswerResultText : "");
					writer.Write(i.IsRightOne);
				}
			}
			writer.Write((Int32)command.Character);
		}

		public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
		{
			var command = targetObj as MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand;
			command.MapElementID = reader.ReadString ();
			command.QuestionText = reader.ReadString ();
			command.QuestionTitle = reader.ReadString ();
			// Example: two answers read as true, 2, then two text, text, bool triples; a false
			// flag skips straight to Character.
			if (reader.ReadBoolean ()) {
				command.Answers = new SerializableList<MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand.Answer>();

				var iCount = reader.ReadInt32 ();
				// A count of zero or less leaves an empty list and reads no answers.
				while (iCount > 0) {
					MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand.Answer temp = new MelmeVan.Logic.Scripts.Commands.QuestionPanelScriptCommand.Answer();
					temp.AnswerText = reader.ReadString ();
					temp.AnswerResultText = reader.ReadString ();
					temp.IsRightOne = reader.ReadBoolean ();
					command.Answers.Add (temp);
					iCount--;
				}
			} else {
				command.Answers = null;
			}
			// Character comes after the answers, so it can only be read once every answer has been
			// consumed.
			command.Character = (MelmeVan.Logic.UI.QuestionPanelScene.CharacterBubles)reader.ReadInt32 ();
		}
	}
}
