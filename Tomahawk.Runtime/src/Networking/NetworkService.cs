/*
 * Abstract base that runs one XNA NetworkSession through a state machine, either hosting a session
 * or finding and joining one. The Begin/End callbacks for create, find and join move the state
 * toward InLobby, where session events are hooked. Update, called each frame, pumps the session in
 * a way that depends on the state. In the lobby the host starts the game once every remote gamer
 * is ready; GameStarted moves the state to Playing and GameEnded moves it back to InLobby. Any
 * caught exception disposes the session and returns to Idle. Subclasses supply the session
 * properties and gamer counts, and override the On* hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//! Xna
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Tomahawk.Runtime;

namespace Tomahawk.Runtime.Networking
{
    /// <summary>
    /// Abstract class, derive this to implement your game's networking.
    /// </summary>
    public abstract class NetworkService
    {

        /// <summary>
        /// Default game types
        /// </summary>
        public enum DefaultGameTypes
        {
            /// <summary>
            /// Numbering starts at zero, so each value can be stored as an integer session
            /// property.
            /// </summary>
            Coop = 0,
            TeamCoop,
            CaptureTheFlag,
            DeathMatch,
            TeamDeathMatch,

            /// <summary>
            /// Equals 5, the number of default game types listed above it.
            /// </summary>
            MAX_DEFAULT_GAME_TYPES
        }

        /// <summary>
        /// Default session properties sections belonging to default implementation.
        /// Client implementation should start sections from here.
        /// </summary>
        public enum DefaultSessionPropertiesSections
        {
            GameType = 0,

            /// <summary>
            /// Equals 1, because GameType is the only default section.
            /// </summary>
            MAX_DEFAULT_SESSION_PROPERTIES_SECTIONS
        }

        /// <summary>
        /// The netowework session, current, created or joined.
        /// </summary>
        protected NetworkSession currentNetSession;
        /// <summary>
        /// Set only by OnSessionCreatedCallback; changeState(InLobby) copies it into
        /// currentNetSession.
        /// </summary>
        private NetworkSession createdNetSession;
        /// <summary>
        /// Set only by OnGameJoinedCallback; if both this and createdNetSession are set, this one
        /// becomes currentNetSession because it is assigned second.
        /// </summary>
        private NetworkSession joinedNetSession;

        // The avaliable networking sessions.
        protected AvailableNetworkSessionCollection foundNetSessions;

        #region Network Creation Services Configuration

        /// <summary>
        /// Armed only by CreateGame when waitTime is positive. It is cleared when a non-host gamer
        /// joins, when the game starts, when the timeout fires, or by StartJoinGame.
        /// </summary>
        private bool checkServerTimeOut = false;
        /// <summary>
        /// Countdown in the same units as the elapsedTime passed to Update.
        /// </summary>
        private float serverTimeOut = -1f;

        /// <summary>
        /// The defaults on these three fields are overwritten by getConfigGamers before every
        /// create or find.
        /// </summary>
        private int configPrivateGamerSlots = 0; 		//! considered for all sessions
        private int configMaxLocalGamers = 1; //!considered for all sessions
        private int configMaxGamers = 16;				//! considered for all sessions

        /// <summary>
        /// Subclasses fill the three config fields here; it is called just before BeginCreate or
        /// BeginFind.
        /// </summary>
        abstract protected void getConfigGamers(out int maxLocalGamers, out int privateGamerSlots, out int maxGamers);

        #endregion


        #region Setup session

        /// <summary>
        /// The same properties describe a created session and act as the search filter in
        /// BeginFind.
        /// </summary>
        abstract protected NetworkSessionProperties getNetworkSessionProperties();

        /// <summary>
        /// Override this to create or search for a session type other than PlayerMatch.
        /// </summary>
        virtual protected NetworkSessionType getNetworkSessionType()
        {
            return NetworkSessionType.PlayerMatch;
        }

        #endregion


        public NetworkService()
        {
            // Sets the field directly, so no state change is logged and no side effects run.
            currentState = NetServiceStates.Idle;
        }

        /// <summary>
        /// Does nothing when currentNetSession is null. It sets the state to Idle before dropping
        /// all three session references.
        /// </summary>
        protected void disposeSession()
        {
            if (currentNetSession != null)
            {
                try
                {
                    // Errors from Dispose are swallowed so the state reset and the reference
                    // clearing below still run.
                    currentNetSession.Dispose();
                }
                catch (Exception) { }

                changeState(NetServiceStates.Idle);

                currentNetSession = null;
                createdNetSession = null;
                joinedNetSession = null;
            }
        }

        #region NetService state management

        /// <summary>
        /// 	Current states.
        /// </summary>
        public enum NetServiceStates
        {
            /// <summary>
            /// 	There is no session running.
            /// </summary>
            Idle,

            /// <summary>
            ///		Creating game
            /// </summary>
            CreatingGame,

            /// <summary>
            /// 	Searching available network sessions.
            /// </summary>
            SearchingGames,

            /// <summary>
            /// 	Available network sessions found.
            /// </summary>
            GamesFound,

            /// <summary>
            ///		Joining a game.
            /// </summary>
            JoiningGame,

            /// <summary>
            /// 	On lobby.
            /// </summary>
            InLobby,

            /// <summary>
            /// 	Starting game.
            /// </summary>
            Starting,

            /// <summary>
            /// 	Game running.
            /// </summary>
            Playing,
        }



        /// <summary>
        /// Changed only through changeState after construction.
        /// </summary>
        private NetServiceStates currentState;

        /// <summary>
        /// 	Changes the state of the service.
        /// </summary>
        /// <param name = "newState"></param>
        protected void changeState(NetServiceStates newState)
        {
            // Side effects run before currentState is updated, so the guard below and the hooks
            // still see the previous state.
            switch (newState)
            {
                case NetServiceStates.InLobby:
                    //! choose the correct session type, permits future session types
                    if (createdNetSession != null) currentNetSession = createdNetSession;
                    if (joinedNetSession != null) currentNetSession = joinedNetSession;

                    //! register events, once per session: the end of a game comes back here.
                    if (currentState != NetServiceStates.Playing)
                    {
                        currentNetSession.GameStarted += currentNetSession_GameStarted;
                        currentNetSession.SessionEnded += currentNetSession_SessionEnded;
                        currentNetSession.HostChanged += currentNetSession_HostChanged;
                        currentNetSession.GamerLeft += currentNetSession_GamerLeft;
                        currentNetSession.GamerJoined += currentNetSession_GamerJoined;
                        currentNetSession.GameEnded += currentNetSession_GameEnded;
                    }


                    // Runs on every entry to InLobby, including the return after a game ends, not
                    // only when a session is first created.
                    OnSessionCreated();

                    break;
                case NetServiceStates.Playing:
                    // OnGameStarted runs while currentState still reads Starting.
                    OnGameStarted();
                    break;
            }

            currentState = newState;
            Engine.Instance.DebugConsole.Warn("Network Service: state changed to: " + currentState.ToString());
        }

        /// <summary>
        /// Moves back to InLobby before calling OnGameEnded, so the subclass hook already sees the
        /// lobby state.
        /// </summary>
        void currentNetSession_GameEnded(object sender, GameEndedEventArgs e)
        {
            Engine.Instance.DebugConsole.Warn("Network Service: Game ended!");

            //! At this point server of session might change, the SessionEnded event might not fire,
            //! so change state here!
            changeState(NetServiceStates.InLobby);


            OnGameEnded(e);
        }

        virtual protected void OnGameEnded(GameEndedEventArgs e) { }

        void currentNetSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            Engine.Instance.DebugConsole.Warn(String.Format("Network Service: Gamer {0} joined!", e.Gamer.Gamertag));

            //! stop session time out if there is somebody joining
            if (!e.Gamer.IsHost) checkServerTimeOut = false;

            OnGamerJoined(e);
        }

        virtual protected void OnGamerJoined(GamerJoinedEventArgs e) { }

        void currentNetSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            Engine.Instance.DebugConsole.Warn(String.Format("Network Service: Gamer {0} Left!", e.Gamer.Gamertag));

            OnGamerLeft(e);
        }

        virtual protected void OnGamerLeft(GamerLeftEventArgs e) { }

        void currentNetSession_HostChanged(object sender, HostChangedEventArgs e)
        {
            Engine.Instance.DebugConsole.Warn("Network Service: Host changed to: " + e.NewHost.Gamertag);

            OnHostChanged(e);
        }

        virtual protected void OnHostChanged(HostChangedEventArgs e) { }

        void currentNetSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            Engine.Instance.DebugConsole.Warn("Network Session: Session Ended! Reason: " + e.EndReason.ToString());

            // disposeSession below sets Idle again. OnSessionEnded is raised only if a session was
            // still referenced at this point.
            changeState(NetServiceStates.Idle);

            if (currentNetSession != null)
            {
                disposeSession();

                OnSessionEnded(e);
            }
        }

        virtual protected void OnSessionEnded(NetworkSessionEndedEventArgs e) { }

        #endregion


        #region Creating Game.

        /// <summary>
        /// A waitTime of zero or less leaves the timeout flags as they were. The create is
        /// asynchronous and finishes in OnSessionCreatedCallback.
        /// </summary>
        internal void CreateGame(float waitTime)
        {
            if (waitTime > 0f)
            {
                checkServerTimeOut = true;
                serverTimeOut = waitTime;
            }

            // generates network properties sets
            NetworkSessionProperties properties = getNetworkSessionProperties();
            // gets max players
            getConfigGamers(out configMaxLocalGamers, out configPrivateGamerSlots, out configMaxGamers);

            NetworkSessionType sessionType = getNetworkSessionType();

            changeState(NetServiceStates.CreatingGame);

            List<SignedInGamer> localGamers = new List<SignedInGamer>();
            // Only the engine's default player is registered as a local gamer.
            localGamers.Add(Engine.Instance.PlayerManager.DefaultPlayer.Gamer);

            try
            {
                // Passes configMaxGamers and configPrivateGamerSlots as filled in by
                // getConfigGamers just above.
                NetworkSession.BeginCreate(
                    sessionType,
                    localGamers,
                    configMaxGamers,
                    configPrivateGamerSlots,
                    properties,
                    OnSessionCreatedCallback,
                    null);

                Engine.Instance.DebugConsole.Warn("Network service: begin created executed.");
            }
            catch (Exception ex)
            {
                // A synchronous failure here has no current session to dispose, so the handler
                // only resets the state to Idle.
                handleNetworkingException(ex);
            }
        }

        void OnSessionCreatedCallback(IAsyncResult ar)
        {
            try
            {
                // EndCreate surfaces any error from the asynchronous create, and that error goes
                // to the catch below.
                createdNetSession = NetworkSession.EndCreate(ar);
                changeState(NetServiceStates.InLobby);
                Engine.Instance.DebugConsole.Warn("Network service: session created.");
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        #endregion

        #region Joining Game.

        internal void StartJoinGame()
        {
            // A joining client is not the host, so the timeout is disarmed and its counter reset.
            checkServerTimeOut = false;
            serverTimeOut = -1f;

            NetworkSessionProperties properties = getNetworkSessionProperties();

            //! We might not need the max slot assignments at this stage
            //! assume we need max gamer for now
            getConfigGamers(out configMaxLocalGamers, out configPrivateGamerSlots, out configMaxGamers);

            NetworkSessionType sessionType = getNetworkSessionType();

            changeState(NetServiceStates.SearchingGames);

            List<SignedInGamer> localGamers = new List<SignedInGamer>();
            localGamers.Add(Engine.Instance.PlayerManager.DefaultPlayer.Gamer);
            try
            {
                // The properties filter which sessions are returned; the results arrive in
                // OnGamesFoundCallback.
                NetworkSession.BeginFind(
                    sessionType,
                    localGamers,
                    properties,
                    OnGamesFoundCallback,
                    null);

                Engine.Instance.DebugConsole.Warn("Network service: Begin find executed.");
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        void OnGamesFoundCallback(IAsyncResult ar)
        {
            try
            {
                foundNetSessions = NetworkSession.EndFind(ar);
                Engine.Instance.DebugConsole.Warn("Network service: Games found: " + foundNetSessions.Count.ToString());

                // GamesFound is entered only with at least one result, which keeps the default
                // OnGamesFound from indexing an empty collection.
                if (foundNetSessions.Count == 0)
                    OnNoGamesFound();
                else
                {
                    changeState(NetServiceStates.GamesFound);
                    OnGamesFound();
                }
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        /// <summary>
        /// Override to retry the search or report that nothing was found; by default the service
        /// goes back to Idle.
        /// </summary>
        virtual protected void OnNoGamesFound()
        {
            //! Reset found profile.
            changeState(NetServiceStates.Idle);
        }

        virtual protected void OnGamesFound()
        {
            //// Join first game, fast lobby implementation.
            Engine.Instance.DebugConsole.Warn("Network services: Try joining first game found");
            // Joins the first result. Override OnGamesFound to let the player choose, then call
            // JoinGame with the chosen entry.
            JoinGame(foundNetSessions[0]);
        }

        /// <summary>
        /// Public so a subclass or UI can join any entry of foundNetSessions; completion arrives in
        /// OnGameJoinedCallback.
        /// </summary>
        public void JoinGame(AvailableNetworkSession avNetSession)
        {
            changeState(NetServiceStates.JoiningGame);

            try
            {
                NetworkSession.BeginJoin(
                    avNetSession,
                    OnGameJoinedCallback,
                    null);

                Engine.Instance.DebugConsole.Warn("Network services: begin join executed");
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        void OnGameJoinedCallback(IAsyncResult ar)
        {
            try
            {
                joinedNetSession = NetworkSession.EndJoin(ar);
                Engine.Instance.DebugConsole.Warn("Network services: game joined!");

                // joinedNetSession is assigned before this call, so changeState promotes it to
                // currentNetSession.
                changeState(NetServiceStates.InLobby);
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        #endregion



        /// <summary>
        /// Main networking update
        /// </summary>
        private void updateSession()
        {
            // Update Networking Session.
            if (currentNetSession != null && !currentNetSession.IsDisposed)
            {
                try
                {
                    // Pumps the session, which is what raises the session events handled above.
                    currentNetSession.Update();
                }
                catch (Exception ex)
                {
                    handleNetworkingException(ex);
                }
            }
        }

        /// <summary>
        /// Network Service Main Update - Should be called per frame, predefined order:
        /// 1. Update session.
        /// 2. Send actions (particularly for, but not limited to puppets and actions).
        /// 3. Receive actions (particularly for, but not limited to puppets and actions).
        /// </summary>
        /// <param name="elapsedTime"></param>
        internal void Update(float elapsedTime)
        {
            //! In case of time out!
            if (currentNetSession != null && currentNetSession.IsHost && checkServerTimeOut)
            {
                // Runs only on the host while the timeout is armed. For example, with waitTime 30
                // and 0.5 per frame, the 61st frame takes it to -0.5 and fires OnServerTimeout
                // once.
                serverTimeOut -= elapsedTime;
                if (serverTimeOut < 0)
                {
                    OnServerTimeout();
                    checkServerTimeOut = false;
                }
            }

            // The other states are driven by the asynchronous callbacks, so Update does nothing
            // for them.
            switch (currentState)
            {
                case NetServiceStates.Starting:
                    // The session is still pumped here so that the GameStarted event can arrive
                    // and move the state to Playing.
                    updateSession();
                    break;
                case NetServiceStates.InLobby:
                    if (currentNetSession != null)
                    {
                        updateSession();
                        OnUpdateLobby(elapsedTime);
                    }
                    break;
                case NetServiceStates.Playing:
                    if (currentNetSession != null)
                    {
                        // Sending happens before the session update and receiving after it, so
                        // outgoing data is flushed and incoming data is available in the same
                        // frame.
                        OnUpdateSend(elapsedTime);
                        updateSession();
                        OnUpdateReceive(elapsedTime);
                    }
                    break;
            }
        }


        virtual public void OnUpdateSend(float elapsedTime) { }

        virtual public void OnUpdateReceive(float elapsedTime) { }

        /// <summary>
        /// Called at most once for each time the timeout is armed; by default nothing happens.
        /// </summary>
        virtual public void OnServerTimeout() { }


        virtual protected void OnUpdateLobby(float elapsedTime)
        {
            if (currentNetSession != null && currentNetSession.IsHost && shouldStartGame())
            {
                // Starting is set before StartGame, so later frames leave this branch and do not
                // call StartGame again.
                changeState(NetServiceStates.Starting);

                try
                {
                    currentNetSession.StartGame();
                }
                catch (Exception ex)
                {
                    handleNetworkingException(ex);
                }
            }
        }

        virtual protected bool shouldStartGame()
        {
            // Only remote gamers are counted; local gamers' ready flags are ignored.
            int readyGamers = 0;
            int unreadyGamers = 0;

            try
            {
                foreach (NetworkGamer rg in currentNetSession.RemoteGamers)
                {
                    if (rg.IsReady)
                        readyGamers++;
                    else
                        unreadyGamers++;
                }
            }
            catch (Exception ex)
            {
                // If the enumeration throws, the session is disposed, and the partial counts still
                // decide the result.
                handleNetworkingException(ex);
            }

            //! should start when there is at least one remote gamer who is ready and 
            //! no remote gamers that are not ready
            return (readyGamers > 0 && unreadyGamers == 0);
        }

        void currentNetSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            //! stop server time out
            checkServerTimeOut = false;
            // Raised after StartGame on every machine in the session, so clients also reach
            // Playing here.
            changeState(NetServiceStates.Playing);
        }


        #region Game specific extended methods.

        virtual protected void OnSessionCreated() { }

        virtual protected void OnGameStarted() { }

        #endregion


        virtual protected void handleNetworkingException(Exception ex)
        {
            Engine.Instance.DebugConsole.Warn("Network Service: ERROR " + ex.Message);

            // disposeSession already sets Idle when there is a session. The explicit change below
            // also covers failures that happen before any session exists.
            disposeSession();
            changeState(NetServiceStates.Idle);
        }

        /// <summary>
        /// Disposes the networking service.
        /// </summary>
        internal void Abort()
        {
            // Ends the session through the same cleanup path used for errors, leaving the service
            // Idle if a session was active.
            disposeSession();
        }
    }
}
