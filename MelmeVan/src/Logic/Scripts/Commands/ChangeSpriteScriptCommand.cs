/*
 * A script step that swaps a scenery element's sprite and, when asked, keeps the script waiting
 * until the new animation ends. If rebuilding with the new ID throws, the previous ID is restored
 * and rebuilt without waiting for an animation.
 */
using MelmeVan.Logic.Map.MapElements;
using System;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class ChangeSpriteScriptCommand : ScriptCommand
    {
        [XmlElement("SpriteID")]
        public String SpriteID;

        [XmlElement("WaitForAnimation")]
        public Boolean WaitForAnimationFinished;

        public override void OnTrigger()
        {
            base.OnTrigger();
            ScenaryME scenary = mapElement as ScenaryME;
            String prevId = scenary.SpriteId;
            try
            {
                scenary.SpriteId = SpriteID;
                scenary.RuntimeUpdateSprite(WaitForAnimationFinished);
            }
            catch (Exception)
            {
                scenary.SpriteId = prevId;
                scenary.RuntimeUpdateSprite(false);
            }
        }

        public override bool OnUpdate(float elapsedTime)
        {
            // Without waiting, the command finishes on the first update after it triggers.
            bool done = true;
            ScenaryME scenary = mapElement as ScenaryME;
            if (WaitForAnimationFinished)
            {
                done = scenary.AnimationFinished;
            }
            return done;
        }
    }
}
