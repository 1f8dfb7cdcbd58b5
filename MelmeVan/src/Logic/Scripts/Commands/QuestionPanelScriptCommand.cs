/*
 * Fills the named "QuestionPanel" scene with a title, a question, a character bubble and the
 * serialized answers, then shows it. OnUpdate returns false while the panel is visible and true
 * once it is hidden.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization.SerialBoost;

using MelmeVan.Logic.UI;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class QuestionPanelScriptCommand : ScriptCommand
    {
        [XmlElement("QuestionText")]public string QuestionText;
        [XmlElement("QuestionTitle")]public string QuestionTitle;
        /// <summary>
        /// Created in the constructor, so a command with no serialized answers has an empty list
        /// instead of null.
        /// </summary>
        [XmlElement("Answers")]public SerializableList<Answer> Answers;
        [XmlElement("Character")]public QuestionPanelScene.CharacterBubles Character;

        public struct Answer
        {
            [XmlElement("AnswerText")]public string AnswerText;
            [XmlElement("AnswerResultText")]public string AnswerResultText;
            /// <summary>
            /// Read from the "right" XML attribute and passed to the panel with each answer.
            /// </summary>
            [XmlAttribute("right")]public bool IsRightOne;
        }

        QuestionPanelScene questionPanel;

        public QuestionPanelScriptCommand()
        {
            Answers = new SerializableList<Answer>();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The panel scene must already exist under the name "QuestionPanel" when this command
            // initializes.
            questionPanel = XWorld.Instance.GetObject("QuestionPanel") as QuestionPanelScene;
        }

        /// <summary>
        /// The bubble and texts are set first, then the answers are added in list order, and only
        /// then is the panel shown.
        /// </summary>
        public override void OnTrigger()
        {
            base.OnTrigger();

            questionPanel.CharBubble = Character;
            questionPanel.ResetAwnsers(QuestionText, QuestionTitle);

            foreach (Answer a in Answers)
            {
                questionPanel.AddAnwser(a.AnswerText, a.AnswerResultText, a.IsRightOne);
            }

            questionPanel.Show();
        }

        public override bool OnUpdate(float elapsedTime)
        {
            if (questionPanel.Visible)
            {
                return false;
            }

            return true;
        }
    }
}
