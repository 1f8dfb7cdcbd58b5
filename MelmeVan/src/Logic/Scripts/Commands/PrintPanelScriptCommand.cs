/*
 * A script command that shows the "DialogPanel" scene with its text, name and character bubble,
 * then stays unfinished until the panel reports it has ended and hides it again. The panel is
 * looked up by name at initialization; if no such object exists, the command finishes on its first
 * update.
 */
using MelmeVan.Logic.Scripts;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization;
using System.Xml.Serialization;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic.UI;
using MelmeVan.Logic.UI;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class PrintPanelScriptCommand : ScriptCommand
    {
        [XmlElement("Text")]
        public string Text;
        [XmlElement("Name")]
        public string Name;
        [XmlElement("Character")]
        public DialogPanelScene.CharacterBubles Character;


        DialogPanelScene dialogPanelScene;

        protected override void OnInitialize()
        {
            dialogPanelScene =  (DialogPanelScene)XWorld.Instance.GetObject("DialogPanel");
        }

        /// <summary>
        /// Set again when the dialogue ends, so a repeat of the script shows the panel again.
        /// </summary>
        bool first = true;
        public override bool OnUpdate(float elapsedTime)
        {
            bool finish = false;
            if (dialogPanelScene == null)
            {
                finish = true;
            }
            else if (first)
            {
                dialogPanelScene.DialogText = Text;
                dialogPanelScene.CharacterName = Name;
                dialogPanelScene.CharBubble = Character;
                dialogPanelScene.Visible = true;
                dialogPanelScene.Activate();
                first = false;
            }
            else
            {
                // Later updates poll IsEnded; once it is true, the panel is hidden and deactivated
                // before the command reports it is done.
                finish = dialogPanelScene.IsEnded;
                if(finish)
                {
                    dialogPanelScene.Visible = false;
                    dialogPanelScene.Deactivate();
                    first = true;
                }
            }
            return finish;
        }
    }
}
