/*
 * A script command that switches the local player's animation state. The state name is parsed once
 * at initialization, case-insensitively. Each update then applies it to the pawn of the first
 * local controller and finishes.
 */
namespace MelmeVan.Logic.Scripts.Commands
{
    using MelmeVan.Logic.Map.Components;
    using MelmeVan.Logic.Pawns;
    using System.Xml.Serialization;
    using Tomahawk.Runtime.Logic;

    public class SetPlayerStateScriptCommand : ScriptCommand
    {
        [XmlElement("AnimationPlayerState")]
        public string AnimationPlayerState;

        PlayerController pController;
        PlayerAnimationComponent.AnimationStates state;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Uses the first local controller only, cast to PlayerController; the cast gives null
            // if that controller is another kind.
            pController = XWorld.Instance.GetLocalControllers()[0] as MelmeVan.Logic.Pawns.PlayerController;
            // The parse runs at initialization, so an unknown state name throws before the command
            // ever runs.
            state = (PlayerAnimationComponent.AnimationStates)PlayerAnimationComponent.AnimationStates.Parse(typeof(PlayerAnimationComponent.AnimationStates), AnimationPlayerState,true);
        }


        public override bool OnUpdate(float elapsedTime)
        {
            // The controlled pawn must be a PlayerPawn; otherwise player is null and the next line
            // throws.
            PlayerPawn player  = pController.ControlledPawn as PlayerPawn;
            player.AnimationComponent.ChangeState(state);
            return true; //no more instances, read another command
        }
    }
}
