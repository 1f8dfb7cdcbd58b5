// Stand-in for Microsoft.Xna.Framework.Net.NetworkSession (XNA 3.1), which MonoGame does not
// have. Sessions live in this process: one that a service creates can be found and joined by
// another service in the same process. Each member (creator or joiner) holds its own
// NetworkSession object with one local gamer. Packets go straight to the recipient's queue;
// what a member does reaches the others as events that their next Update raises, in the order
// it happened: an event waits until the packets that reached that side before it are read.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// One member's side of a network session.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        #region Fields

        /// <summary>
        /// Sessions that are open to searches, by their host's side.
        /// </summary>
        private static readonly List<NetworkSession> openSessions = new List<NetworkSession>();

        private static int guestCount;

        private readonly NetworkSessionType sessionType;
        private readonly int publicSlots;
        private readonly NetworkSessionProperties properties;

        /// <summary>
        /// Every member's side of this session, shared by all of them; the host's comes first.
        /// </summary>
        private readonly List<NetworkSession> members;

        private readonly bool isHost;
        private readonly LocalNetworkGamer localGamer;

        /// <summary>
        /// This side's objects for every gamer it has been told of, known before the join events
        /// are raised.
        /// </summary>
        private readonly List<NetworkGamer> knownGamers = new List<NetworkGamer>();

        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        /// <summary>
        /// Events not raised yet, each with the number of packets this side had been sent when it
        /// came; it is raised once that many have been read.
        /// </summary>
        private readonly List<KeyValuePair<int, EventArgs>> pendingEvents = new List<KeyValuePair<int, EventArgs>>();
        private NetworkSessionState sessionState = NetworkSessionState.Lobby;
        private bool isDisposed;

        #endregion

        #region Events

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<HostChangedEventArgs> HostChanged;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        #endregion

        #region Properties

        /// <summary>
        /// True on the side of the gamer who created the session.
        /// </summary>
        public bool IsHost
        {
            get { return this.isHost; }
        }

        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        /// <summary>
        /// Lobby or Playing, as of this side's last Update.
        /// </summary>
        public NetworkSessionState SessionState
        {
            get { return this.sessionState; }
        }

        /// <summary>
        /// The gamer who created the session.
        /// </summary>
        public NetworkGamer Host
        {
            get
            {
                foreach (NetworkGamer gamer in this.knownGamers)
                {
                    if (gamer.IsHost)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The gamer playing on this side.
        /// </summary>
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return this.localGamers.AsReadOnly(); }
        }

        /// <summary>
        /// The other gamers whose joining this side's Update has raised.
        /// </summary>
        public ReadOnlyCollection<NetworkGamer> RemoteGamers
        {
            get { return this.remoteGamers.AsReadOnly(); }
        }

        #endregion

        #region Constructors

        private NetworkSession(NetworkSessionType sessionType, int publicSlots, NetworkSessionProperties properties, List<NetworkSession> members, bool isHost, string gamertag)
        {
            this.sessionType = sessionType;
            this.publicSlots = publicSlots;
            this.properties = properties;
            this.members = members;
            this.isHost = isHost;
            this.localGamer = new LocalNetworkGamer(this, gamertag);
            this.localGamers.Add(this.localGamer);
        }

        #endregion

        #region Creating, finding and joining

        /// <summary>
        /// Creates a session hosted by the first of the local gamers (a null or empty list, or a
        /// null gamer, means a guest), open to searches while in the lobby with a free public
        /// slot. Completes at once; EndCreate gives the host's side.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            NetworkSession session = new NetworkSession(sessionType, maxGamers - privateGamerSlots, sessionProperties ?? new NetworkSessionProperties(), new List<NetworkSession>(), true, gamertagOf(localGamers));
            lock (openSessions)
            {
                session.admit(session);
                openSessions.Add(session);
            }
            return CompletedAsyncResult.Complete(session, null, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)CompletedAsyncResult.End(result);
        }

        /// <summary>
        /// Looks for sessions of the given type whose properties match the set slots of the
        /// search, in the lobby and with a free public slot. The first of the local gamers is
        /// the one who would join. Completes at once.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            string gamertag = gamertagOf(localGamers);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (openSessions)
            {
                foreach (NetworkSession session in openSessions)
                {
                    if (session.sessionType == sessionType && session.isJoinable() && session.properties.Matches(searchProperties))
                    {
                        found.Add(new AvailableNetworkSession(session, gamertag));
                    }
                }
            }
            return CompletedAsyncResult.Complete(new AvailableNetworkSessionCollection(found), null, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)CompletedAsyncResult.End(result);
        }

        /// <summary>
        /// Joins a found session. Completes at once; EndJoin gives the joiner's side, or throws
        /// when the session has ended, started or filled up since it was found.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            NetworkSession host = availableSession.HostSession;
            NetworkSession session = null;
            Exception error = null;
            lock (openSessions)
            {
                if (host.isJoinable())
                {
                    session = new NetworkSession(host.sessionType, host.publicSlots, host.properties, host.members, false, availableSession.JoinerGamertag);
                    foreach (NetworkSession member in host.members.ToArray())
                    {
                        session.admit(member);
                        member.admit(session);
                    }
                    session.admit(session);
                }
                else
                {
                    error = new InvalidOperationException("The session is no longer available to join.");
                }
            }
            return CompletedAsyncResult.Complete(session, error, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)CompletedAsyncResult.End(result);
        }

        /// <summary>
        /// The gamertag of the first gamer given, or a new guest name.
        /// </summary>
        private static string gamertagOf(IEnumerable<SignedInGamer> gamers)
        {
            SignedInGamer first = gamers == null ? null : gamers.FirstOrDefault();
            return first != null ? first.Gamertag : "Guest" + Interlocked.Increment(ref guestCount);
        }

        private bool isJoinable()
        {
            return !this.isDisposed && this.sessionState == NetworkSessionState.Lobby && this.members.Count < this.publicSlots;
        }

        /// <summary>
        /// Adds a member's gamer to this side (its own local gamer for this side itself) and
        /// queues the join event.
        /// </summary>
        private void admit(NetworkSession member)
        {
            NetworkGamer gamer = member == this ? this.localGamer : new NetworkGamer(this, member.localGamer, member.localGamer.Gamertag);
            if (member == this)
            {
                this.members.Add(this);
            }
            this.knownGamers.Add(gamer);
            this.post(new GamerJoinedEventArgs(gamer));
        }

        /// <summary>
        /// Queues an event on this side, behind the packets sent to it so far.
        /// </summary>
        private void post(EventArgs e)
        {
            this.pendingEvents.Add(new KeyValuePair<int, EventArgs>(this.localGamer.PacketsSent, e));
        }

        /// <summary>
        /// This side's object for a gamer of the session.
        /// </summary>
        internal NetworkGamer FindGamer(LocalNetworkGamer owner)
        {
            foreach (NetworkGamer gamer in this.knownGamers)
            {
                if (gamer.Owner == owner)
                {
                    return gamer;
                }
            }
            return null;
        }

        #endregion

        #region Playing

        /// <summary>
        /// Starts the game (host only): every member's next Update switches to Playing and raises
        /// GameStarted.
        /// </summary>
        public void StartGame()
        {
            this.broadcast(delegate(NetworkSession member) { return new GameStartedEventArgs(); });
        }

        /// <summary>
        /// Ends the game (host only): every member's next Update goes back to the Lobby, clears
        /// its gamer's IsReady and raises GameEnded.
        /// </summary>
        public void EndGame()
        {
            this.broadcast(delegate(NetworkSession member) { return new GameEndedEventArgs(); });
        }

        /// <summary>
        /// Raises, in order, the events that reached this side, up to the first one that waits
        /// for packets still unread, and keeps the gamer lists and the session state in step with
        /// them. Stops if a handler disposes the session.
        /// </summary>
        public void Update()
        {
            while (!this.isDisposed && this.pendingEvents.Count > 0 && this.pendingEvents[0].Key <= this.localGamer.PacketsRead)
            {
                EventArgs e = this.pendingEvents[0].Value;
                this.pendingEvents.RemoveAt(0);

                if (e is GamerJoinedEventArgs joined)
                {
                    if (!joined.Gamer.IsLocal)
                    {
                        this.remoteGamers.Add(joined.Gamer);
                    }
                    if (this.GamerJoined != null) this.GamerJoined(this, joined);
                }
                else if (e is GamerLeftEventArgs left)
                {
                    this.remoteGamers.Remove(left.Gamer);
                    this.knownGamers.Remove(left.Gamer);
                    if (this.GamerLeft != null) this.GamerLeft(this, left);
                }
                else if (e is GameStartedEventArgs started)
                {
                    this.sessionState = NetworkSessionState.Playing;
                    if (this.GameStarted != null) this.GameStarted(this, started);
                }
                else if (e is GameEndedEventArgs ended)
                {
                    this.sessionState = NetworkSessionState.Lobby;
                    this.localGamer.IsReady = false;
                    if (this.GameEnded != null) this.GameEnded(this, ended);
                }
                else if (e is NetworkSessionEndedEventArgs sessionEnded)
                {
                    if (this.SessionEnded != null) this.SessionEnded(this, sessionEnded);
                }
            }
        }

        /// <summary>
        /// Leaves the session. The other members are told at their next Update: GamerLeft when a
        /// joiner leaves, SessionEnded when the host leaves (there is no host migration).
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }
            this.isDisposed = true;
            lock (openSessions)
            {
                this.members.Remove(this);
                openSessions.Remove(this);
                if (this.isHost)
                {
                    this.broadcast(delegate(NetworkSession member) { return new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession); });
                }
                else
                {
                    this.broadcast(delegate(NetworkSession member) { return new GamerLeftEventArgs(member.FindGamer(this.localGamer)); });
                }
            }
        }

        /// <summary>
        /// Queues an event on every member's side that is still in the session.
        /// </summary>
        private void broadcast(Func<NetworkSession, EventArgs> makeEvent)
        {
            foreach (NetworkSession member in this.members.ToArray())
            {
                member.post(makeEvent(member));
            }
        }

        #endregion
    }
}
