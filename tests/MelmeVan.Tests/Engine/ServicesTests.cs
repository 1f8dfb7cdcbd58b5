using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Networking;
using Tomahawk.Runtime.Networking.FileTransfer;
using Tomahawk.Runtime.Player;
using Xunit;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The engine's services (003): network sessions and file transfer.
    /// </summary>
    [Collection("Engine")]
    public class ServicesTests
    {
        public class SavedLevel
        {
            public string Name;
            public int[] Cells;
        }

        /// <summary>
        /// A game's own service, as a game derives NetworkService: it gets ready in the lobby and
        /// counts the games started.
        /// </summary>
        private class MatchService : NetworkService
        {
            public int GamesStarted;

            public void EndGame() { currentNetSession.EndGame(); }

            protected override NetworkSessionProperties getNetworkSessionProperties()
            {
                NetworkSessionProperties properties = new NetworkSessionProperties();
                properties[0] = 1;
                return properties;
            }

            protected override void getConfigGamers(out int maxLocalGamers, out int privateGamerSlots, out int maxGamers)
            {
                maxLocalGamers = 1;
                privateGamerSlots = 0;
                maxGamers = 2;
            }

            protected override void OnUpdateLobby(float elapsedTime)
            {
                currentNetSession.LocalGamers[0].IsReady = true;
                base.OnUpdateLobby(elapsedTime);
            }

            protected override void OnGameStarted() { GamesStarted++; }
        }

        /// <summary>
        /// The joiner searches for the host's game; a file transfer joiner joins the first found.
        /// </summary>
        private static NetworkManager connect(NetworkService host, NetworkService joiner)
        {
            EngineSetup.SetManager("debugConsole", new Tomahawk.Runtime.Debug.Console());
            EngineSetup.SetManager("inputManager", new InputManager());
            PlayerManager players = new PlayerManager();
            EngineSetup.SetManager("playerManager", players);
            players.SignInGuestPlayer(PlayerIndex.One);

            if (joiner is FileTransferService transferJoiner)
            {
                ((FileTransferService)host).WorkMode = FileTransferService.WorkModes.Server;
                transferJoiner.WorkMode = FileTransferService.WorkModes.Client;
                transferJoiner.OnSelectGameToJoin += sessions => transferJoiner.JoinGame(sessions[0]);
            }
            NetworkManager network = new NetworkManager();
            network.CreateGame(host, 0f);
            network.JoinGame(joiner);
            return network;
        }

        private static void run(NetworkManager network, Func<bool> done)
        {
            for (int frame = 0; frame < 3000 && !done(); frame++)
            {
                network.Update(0.2f);
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// The host offers files the joiner lacks (an object, and bytes, whose XML root is not the
        /// type's name); the joiner asks for them and receives them.
        /// </summary>
        [Fact]
        public void AFileIsTransferredBetweenTwoServices()
        {
            FileTransferService host = new FileTransferService();
            FileTransferService joiner = new FileTransferService();
            host.FileListReset();
            joiner.FileListReset();
            host.FileListAdd("Hall", "Level", "v2");
            host.FileListAdd("Tune", "Sound", "v1");
            SavedLevel sent = new SavedLevel { Name = "Hall", Cells = new int[200] };
            sent.Cells[199] = 7;
            byte[] tune = { 1, 2, 3 };
            host.OnFileRequested += descriptor => descriptor.FileName == "Hall" ? sent : tune;
            joiner.OnFileOffered += descriptor => true;
            Dictionary<string, object> received = new Dictionary<string, object>();
            joiner.OnFileReceived += (file, fileType) => received[fileType] = file;

            run(connect(host, joiner), () => received.Count == 2);

            SavedLevel level = Assert.IsType<SavedLevel>(received["Level"]);
            Assert.Equal("Hall", level.Name);
            Assert.Equal(sent.Cells, level.Cells);
            Assert.Equal(tune, Assert.IsType<byte[]>(received["Sound"]));
        }

        /// <summary>
        /// The joiner has the host's file already, so neither side wants a file: the host finishes
        /// too, rather than waiting until the joiner leaves.
        /// </summary>
        [Fact]
        public void ATransferWantingNoFileFinishes()
        {
            FileTransferService host = new FileTransferService();
            FileTransferService joiner = new FileTransferService();
            host.FileListReset();
            joiner.FileListReset();
            host.FileListAdd("Hall", "Level", "v2");
            joiner.FileListAdd("Hall", "Level", "v2");

            run(connect(host, joiner), () => host.CurrentFileTransferState == FileTransferService.FileTransferStates.Finished
                || host.CurrentFileTransferState == FileTransferService.FileTransferStates.Aborted);

            Assert.Equal(FileTransferService.FileTransferStates.Finished, host.CurrentFileTransferState);
        }

        /// <summary>
        /// After a game ends the session goes on in the lobby; the next game starts once on each side.
        /// </summary>
        [Fact]
        public void ASecondGameStartsOnceOnEachSide()
        {
            MatchService host = new MatchService();
            MatchService joiner = new MatchService();
            NetworkManager network = connect(host, joiner);
            run(network, () => host.GamesStarted == 1 && joiner.GamesStarted == 1);

            host.EndGame();
            run(network, () => host.GamesStarted > 1 && joiner.GamesStarted > 1);

            Assert.Equal(2, host.GamesStarted);
            Assert.Equal(2, joiner.GamesStarted);
        }
    }
}
