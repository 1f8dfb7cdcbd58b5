using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tomahawk.Runtime.Player
{
	/// <summary>
	/// Keeps signed-in players keyed by logic index, given out in sign-in order from One. The
	/// default player is the first one in, or the first one with a profile.
	/// </summary>
	public class PlayerManager
	{
        public class Player
        {
            public PlayerIndex LogicIndex;
            public PlayerIndex GamepadIndex;
            public SignedInGamer Gamer;
            public string Name;

            public bool IsGuest { get; internal set; }
            public Player HostPlayer { get; internal set; }
            public bool IsNetworkGameCapable { get; internal set; }
        }

        Player defaultPlayer;
        Dictionary<PlayerIndex, Player> logedPlayers;   
        public Dictionary<PlayerIndex, Player> LogedPlayers
        {
            get { return logedPlayers; }
        }
        public Player DefaultPlayer
        {
            get { return defaultPlayer; }
        }

        public PlayerManager()
        {
            logedPlayers = new Dictionary<PlayerIndex, Player>();
        }

        /// <summary>
        /// This function signs in the default player and makes sure it has
        /// access to a profile
        /// </summary>
        public void SimpleSignInSinglePlayerWithProfile()
        {
            logPlayerIn(Gamer.SignedInGamers[PlayerIndex.One], PlayerIndex.One);
        }

        /// <summary>
        /// This function signs-in a player neither making sure that the
        /// player logged has a profile nor that its network capabilities are established
        /// </summary>
        public void SimpleSingInSinglePlayerWithNoProfile()
        {
            logPlayerIn(null, Microsoft.Xna.Framework.PlayerIndex.One);
        }

        /// <summary>
        /// Logs in a player with whatever controller indicated on the parameter
        /// </summary>
        /// <param name="gamePadIndex">Numeric indicator of the controller to be used as input. [PlayerIndex Constant]</param>
        public void SignInGuestPlayer(PlayerIndex gamePadIndex)
        {
            logPlayerIn(null, gamePadIndex);
        }

        /// <summary>
        /// Logs in the signed-in profile that uses the indicated controller.
        /// </summary>
        /// <param name="gamePadIndex">Controller used by the profile to log in.</param>
        /// <returns>True if a signed-in profile was found for the controller.</returns>
        public bool TrySignInProfilePlayer(PlayerIndex gamePadIndex)
        {
            bool signedIn = false;
            // Returns false, with nobody logged in, when no signed-in profile uses that pad.
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == gamePadIndex)
                {
                    logPlayerIn(signedInGamer, gamePadIndex);
                    signedIn = true;
                }
            }
            return signedIn;
        }

        /// <summary>
        /// Private function that logs in a player.
        /// </summary>
        /// <param name="gamer">A SignedInGamer from an already signed-in player or null if the player is not og profile.</param>
        /// <param name="padIndex">When logging-in a player without profile, the XBOX's controller logic index that the player will use.</param>
        private void logPlayerIn(SignedInGamer gamer, PlayerIndex padIndex)
        {
            Player player = new Player();

            //get an index
            PlayerIndex logicIndex = PlayerIndex.One;
            // The first player becomes the default and gets logic index One.
            if (defaultPlayer == null) //if no player has signed in
            {
                defaultPlayer = player;
            }
            else
            {
                //a profile player replaces a default player without profile
                if (gamer != null && defaultPlayer.Gamer == null)
                {
                    defaultPlayer = player;
                }
                // The next index is one past the highest in use. For example, with One and Two
                // logged in, the next player gets Three. PlayerIndex has four named values, so a
                // fifth player gets a value past Four.
                PlayerIndex highest = PlayerIndex.One;
                foreach (Player p in logedPlayers.Values)
                {
                    if (p.LogicIndex > highest)
                        highest = p.LogicIndex;
                }
                logicIndex = highest + 1;
            }

            player.Gamer = gamer;
            player.LogicIndex = logicIndex;

            // Guests are named from their index, for example "Unnamed_Two".
            if (gamer != null)
                player.Name = gamer.Gamertag;
            else
                player.Name = "Unnamed_" + player.LogicIndex;
            // With a profile, the pad comes from the profile and padIndex is ignored.
            if (gamer != null)
                player.GamepadIndex = gamer.PlayerIndex;
            else
                player.GamepadIndex = padIndex;

            if (player.Gamer != null) //if player has a gamer profile
            {
                player.IsGuest = false;
                player.HostPlayer = null;
                // Network play needs both a Live sign-in and the online-sessions privilege.
                player.IsNetworkGameCapable = player.Gamer.IsSignedInToLive && player.Gamer.Privileges.AllowOnlineSessions;
            }
            else
            {
                player.IsGuest = true;
                // Points at the default player at this moment. If the first player in is a guest,
                // it is its own host, since it has already become the default.
                player.HostPlayer = defaultPlayer;
                player.IsNetworkGameCapable = false;
            }

            Engine.Instance.InputManager.ActivateKeypadProcessing(player.GamepadIndex, true);
            logedPlayers.Add(player.LogicIndex, player);
        }

        /// <summary>
        /// Clears the players so the next sign-in starts again at One. Pad input turned on during
        /// sign-in is not turned off here.
        /// </summary>
        public void SignOffAllPlayers()
        {
            defaultPlayer = null;
            logedPlayers.Clear();
        }
	}
}
