using System.Threading;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Networking;
using Tomahawk.Runtime.Networking.FileTransfer;
using Tomahawk.Runtime.Player;
using Xunit;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The engine's services (003): network file transfer.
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
        /// The host offers a file the joiner lacks; the joiner asks for it and receives it.
        /// </summary>
        [Fact]
        public void AFileIsTransferredBetweenTwoServices()
        {
            EngineSetup.SetManager("debugConsole", new Tomahawk.Runtime.Debug.Console());
            EngineSetup.SetManager("inputManager", new InputManager());
            PlayerManager players = new PlayerManager();
            EngineSetup.SetManager("playerManager", players);
            players.SignInGuestPlayer(PlayerIndex.One);

            NetworkManager network = new NetworkManager();
            FileTransferService host = new FileTransferService();
            FileTransferService joiner = new FileTransferService();
            host.WorkMode = FileTransferService.WorkModes.Server;
            joiner.WorkMode = FileTransferService.WorkModes.Client;
            host.FileListReset();
            joiner.FileListReset();
            host.FileListAdd("Hall", "Level", "v2");
            SavedLevel sent = new SavedLevel { Name = "Hall", Cells = new int[200] };
            sent.Cells[199] = 7;
            host.OnFileRequested += descriptor => descriptor.FileName == "Hall" ? sent : null;
            joiner.OnFileOffered += descriptor => true;
            joiner.OnSelectGameToJoin += sessions => joiner.JoinGame(sessions[0]);
            SavedLevel received = null;
            string receivedType = null;
            joiner.OnFileReceived += (file, fileType) => { received = file as SavedLevel; receivedType = fileType; };

            network.CreateGame(host, 0f);
            network.JoinGame(joiner);
            for (int frame = 0; frame < 3000 && received == null; frame++)
            {
                network.Update(0.2f);
                Thread.Sleep(1);
            }

            Assert.NotNull(received);
            Assert.Equal("Level", receivedType);
            Assert.Equal("Hall", received.Name);
            Assert.Equal(sent.Cells, received.Cells);
        }
    }
}
