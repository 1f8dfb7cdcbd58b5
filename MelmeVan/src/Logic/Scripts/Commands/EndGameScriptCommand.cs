/*
 * A script command that asks the world object named "MelmeVanManager" to switch to the credits
 * game state when triggered, and counts as finished on its first update.
 */
using MelmeVan.Logic.Scripts;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class EndGameScriptCommand : ScriptCommand
    {
        [XmlAttribute("fakeParam")]
        public int fakeParam;

        public override void OnTrigger()
        {
            base.OnTrigger();
            MelmeVanManager mngr = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
            mngr.ChangeGameState(MelmeVanManager.ExampleGameStates.Credits);
        }

        public override bool OnUpdate(float elapsedTime)
        {
            // Script calls OnTrigger and then OnUpdate on the same update, so the script moves
            // past this command at once.
            return true;
        }
    }
}
