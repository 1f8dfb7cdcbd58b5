/*
 * Plays a list of script commands deserialized from XML, one after another. Play rewinds to the
 * first command and sets the play flag. Each update triggers the current command once, then calls
 * its OnUpdate until it returns true, and then moves on to the next command. When the last command
 * finishes, or there are none, play is cleared, which IsPlaying reports. Stop rewinds and clears
 * play.
 */
using System.Linq;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using Tomahawk.Serialization;
using Tomahawk.Serialization.SerialBoost;
using MelmeVan.Logic.Scripts.Commands;

namespace MelmeVan.Logic.Scripts
{
    public class Script : XObject
    {
        [XmlElement("ID")]
        public string ID;
        
        [XmlElement("ScriptCommands")]
        public SerializableList<ScriptCommand> indexScriptCommand;

        ScriptCommand currentCommand;
        bool play;
        int currentPosition;
        private ScriptCommand[] indexedScriptCommand;
        private bool commandJustLoaded;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.UpdateRequired = true;
            // Each command is initialized once here, before the first rewind.
            indexedScriptCommand = this.indexScriptCommand.ToArray();
            for (int i = 0; i < indexedScriptCommand.Count(); i++)
            {
                indexedScriptCommand[i].Initialize();
            }
            Reboot();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            if(play)
            {
                if (currentCommand != null)
                {
                    // commandJustLoaded makes OnTrigger run once per command, on the first update
                    // after it becomes current, just before its first OnUpdate.
                    if (commandJustLoaded)
                    {
                        currentCommand.OnTrigger();
                        commandJustLoaded = false;
                    }
                    if(currentCommand.OnUpdate(elapsedTime))
                    {
                        // Example: with 3 commands at position 2, 3 < 3 fails, so playback ends
                        // instead of reading past the array.
                        if (currentPosition + 1 < indexedScriptCommand.Count())
                        {
                            currentPosition++;
                            currentCommand = indexedScriptCommand[currentPosition];
                            commandJustLoaded = true;
                        }
                        else
                        {
                            play = false;
                            commandJustLoaded = true;
                            currentCommand = null;
                        }
                    }
                }
                else
                {
                    play = false;
                }
            }
        }

        public void Play()
        {
            this.play = true;
            Reboot();
        }

        public void Reboot()
        {
            currentPosition = 0;
            // With no commands currentCommand stays null, so the next update after Play just
            // clears play.
            if (indexedScriptCommand.Count() > 0)
            {
                currentCommand = indexedScriptCommand[currentPosition];
                commandJustLoaded = true;
            }
        }

        /// <summary>
        /// Rewinds before clearing play, so a later Play or Reboot starts from the first command
        /// with its OnTrigger pending.
        /// </summary>
        public void Stop()
        {
            Reboot();
            play = false;
        }
        public bool IsPlaying
        {
            get
            {
                return play;
            }
        }
    }
}
