using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;
using System.IO;
using Tomahawk.Runtime;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Runtime.Threading;


namespace Tomahawk.Runtime.Networking.FileTransfer
{
    public class FileTransferService : NetworkService
    {
        /// <summary>
        /// Defines the signature of the callback which decides if the remote version of a file is wanted.
        /// </summary>
        /// <returns>True if the remote file is wanted, false otherwise.</returns>
        /// <param name="localFile">The file descriptor which represent the local version of the same file.</param>
        /// <param name="remoteFile">The file descriptor which was received from other party and needs comparison.</param>
        public delegate bool FileComparisonDelegate(FileDescriptor localFile, FileDescriptor remoteFile);

        public delegate bool FileInterestDelegate(FileDescriptor fileDescriptor);

        public delegate void OtherPartyDelegate(String name);

        public delegate void FinishDelegate();

        public delegate void GameSelectionDelegate(AvailableNetworkSessionCollection sessions);

        public delegate Object FileRequestDelegate(FileDescriptor fileInfo);

        public delegate void FileReceivedDelegate(Object file, String fileType);

        public enum GameTypes : int
        {
            FileTransfer = 5
        }


        public class FileDescriptor
        {

            /// <summary>
            /// The store-level file name of the file.
            /// </summary>
            [XmlAttribute("name")]
            public String FileName;

            /// <summary>
            /// This is the category of the file.
            /// It will determine what methods do we have to call while we serialize/deserialize the file.
            /// </summary>
            [XmlAttribute("category")]
            public String Category;


            /// <summary>
            /// A fastly comparable property of the file.
            /// </summary>
            [XmlAttribute("value")]
            public String ComparableValue;

        }

        public abstract class BaseFileList
        {

            public BaseFileList()
            {
                Files = new SerializableList<FileDescriptor>();
                FileDictionary = new Dictionary<string, FileDescriptor>();
            }

            /// <summary>
            /// Container for the file description items.
            /// </summary>
            [XmlElement("Files")]
            public SerializableList<FileDescriptor> Files;


            [XmlIgnore]
            public Dictionary<String, FileDescriptor> FileDictionary;
        }

        public class FileList : BaseFileList
        {
        }

        public class WantedFileList : BaseFileList
        {
        }


        private float sendInterval = 0.1f;


        private float finishingTime = 1.5f;


        private int chunkSize = 32;


        private int receivedFileMaxSize = 1024 * 16;


        /// <summary>
        /// The states of the file transfer process
        /// </summary>
        public enum FileTransferStates : int
        {

            //            Idle state. The user state should never be at this state.
            Idle,
            //            Delays sending of list to the next OnUpdateSend.
            LocalFileListSend,

            //            The list is sending to the remote party.
            LocalFileListSending,

            //            The list is sent, and we are waiting for the response of the server.
            WaitingForRemoteFileList,

            //            The user received a list of the new versions of the files.
            //            He/she must inspect it, compare it with its local files and mind which one it wants.
            WaitingForWantedFileList,

            //            The user is sending a list of the wanted files to the other party.
            WantedFileListSending,

            //            The user will receive the files.
            WaitingForWantedFiles,

            //            The user prepares the to-be-send files into memory.
            //            This is a phase, where the objects might be serialized.
            RequestedFilePreparation,

            //            Sending the file to the other party.
            RequestedFileSending,

            //            The user has received all the new files.
            Finished,

            //            The user has finished the sending of the required files.
            Finishing,

            //            The user has canceled the process.
            Aborted
        };

        private FileTransferStates currentFileTransferState = FileTransferStates.Idle;

        /// <summary>
        /// File transfer work modes.
        /// </summary>
        public enum WorkModes : int
        {
            Server,
            Client
        }


        /// <summary>
        /// This will determine the characteristics of the connection.
        /// </summary>
        public WorkModes WorkMode { get; set; }

        protected override NetworkSessionProperties getNetworkSessionProperties()
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();

            properties[(int)DefaultSessionPropertiesSections.GameType] = (int)Tomahawk.Runtime.Networking.FileTransfer.FileTransferService.GameTypes.FileTransfer;

            return properties;

        }

        protected override void getConfigGamers(out int maxLocalGamers, out int privateGamerSlots, out int maxGamers)
        {

            maxGamers = 2;
            maxLocalGamers = 1;
            privateGamerSlots = 0;
        }



        /// <summary>
        /// The file list, the other party sent us.
        /// </summary>
        private FileList remoteFileList;

        /// <summary>
        /// Our file list
        /// </summary>
        private FileList localFileList;

        /// <summary>
        /// Time elapsed since the last chunk was sent.
        /// </summary>
        private float sendIntervalElapsed;

        /// <summary>
        /// Time left until the finishing phase ends.
        /// </summary>
        private float finishingTimeLeft;

        /// <summary>
        /// The chunk of the compressed data which is sent next.
        /// </summary>
        private byte[] fileChunk;

        /// <summary>
        /// The number of bytes written into the received file buffer so far.
        /// </summary>
        private int receivedFilePos;

        /// <summary>
        /// A place for the input chunk data.
        /// </summary>
        private byte[] receivedChunk;


        /// <summary>
        /// The number of chunks received.
        /// </summary>
        private int totalChunks;


        /// <summary>
        /// Signals that the next chunk to be sent is the first one of the file.
        /// </summary>
        private bool firstChunk = false;

        /// <summary>
        /// We will write data into this packet.
        /// </summary>
        private PacketWriter packectWriter;

        /// <summary>
        /// We will read the received packets through this.
        /// </summary>
        private PacketReader packetReader;

        /// <summary>
        /// The received chunks will be written into this.
        /// </summary>
        private byte[] receivedFileBuffer;


        /// <summary>
        /// The compressed serialized buffer to be send.
        /// </summary>
        private byte[] compressedObjectBuffer;

        /// <summary>
        /// Marks the current pointer in the buffer.
        /// </summary>
        private int compressedObjectBufferPosition = 0;

        /// <summary>
        /// The files we want from the other party.
        /// </summary>
        private WantedFileList localWantedFiles;

        /// <summary>
        /// The files the other party wants from us.
        /// </summary>
        private WantedFileList remoteWantedFiles;

        /// <summary>
        /// The package of the requested files.
        /// </summary>
        private FilePackage preparedPackage;

        /// <summary>
        /// Signals if the package of the requested files is ready.
        /// </summary>
        private volatile bool preparedPackageDone;

        private ManagedThread packageThread;

        private ThreadTask packageThreadTask;

        public event OtherPartyDelegate OnOtherPartyConnection;
        public event FileReceivedDelegate OnFileReceived;

        /// <summary>
        /// Client's event, which should consult with the user if a file is wanted.
        /// </summary>
        public event FileComparisonDelegate OnFileOfferedCompare;

        /// <summary>
        /// Client's event, raised when a file offered which was not processed before.
        /// </summary>
        public event FileInterestDelegate OnFileOffered;

        /// <summary>
        /// Client's event, raised when a set of games found.
        /// Client code needs to set the WorkMode property and call the SelectGame method.
        /// </summary>
        public event GameSelectionDelegate OnSelectGameToJoin;

        /// <summary>
        /// Client's event, which has to return with the object demanded.
        /// </summary>
        public event FileRequestDelegate OnFileRequested;

        /// <summary>
        /// Client's event, raised when the process is finished.
        /// </summary>
        public event FinishDelegate OnTransferFinished;

        public FileTransferService()
        {
            packetReader = new PacketReader();
            receivedFileBuffer = new Byte[receivedFileMaxSize];
            utilClearReceivedFileBuffer();
            receivedChunk = new Byte[chunkSize];
        }

        private void utilClearReceivedFileBuffer()
        {
            for (int i = 0; i < receivedFileMaxSize; i++)
            {
                receivedFileBuffer[i] = 0;
            }
        }

        public FileTransferStates CurrentFileTransferState
        {
            get
            {
                return currentFileTransferState;
            }
        }

        /// <summary>
        /// This method will do all the dependencies of change of state.
        /// Can not be called externally, because we can not qualify if a state changing is correct,
        /// so it must be done within the class.
        /// </summary>
        /// <param name="newState">The state to be set</param>
        protected void changeFileTransferState(FileTransferStates newState)
        {
            Engine.Instance.DebugConsole.Warn("FileTranser state changed to: " + newState.ToString());

            utilClearReceivedFileBuffer();

            switch (newState)
            {
                case FileTransferStates.Finishing:

                    if ((currentNetSession.IsHost == true) && (currentNetSession.SessionState == NetworkSessionState.Playing))
                    {
                        try
                        {
                            currentNetSession.EndGame();
                        }
                        catch (Exception ex)
                        {
                            handleNetworkingException(ex);
                        }
                    }

                    finishingTimeLeft = finishingTime;
                    break;

                case FileTransferStates.Finished:
                    disposeSession();
                    break;

                case FileTransferStates.Aborted:
                    disposeSession();
                    break;
            }

            currentFileTransferState = newState;
        }

        /// <summary>
        /// Should be called any time the local file list needs to be informed about something new!
        /// </summary>
        public void FileListReset()
        {
            if (localFileList != null)
            {
                localFileList.FileDictionary.Clear();
                localFileList.Files.Clear();
            }

            localFileList = new FileList();
        }

        /// <summary>
        /// Add a content file to the list.
        /// </summary>
        /// <param name="fileName">The storename of the file.</param>
        /// <param name="category">The category of the file.</param>
        /// <param name="value">A string that represents an identification string that can quickly decide
        /// if two file versions are identical.</param>
        public void FileListAdd(String fileName, String category, String value)
        {
            FileDescriptor fd = new FileDescriptor();
            fd.FileName = fileName;
            fd.Category = category;
            fd.ComparableValue = value;

            localFileList.Files.Add(fd);
            localFileList.FileDictionary.Add(fd.Category + "@" + fd.FileName, fd);
        }


        /// <summary>
        /// Returns a local file information block by its category and name.
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public FileDescriptor GetLocalFile(String Category, String Id)
        {
            FileDescriptor localFile = null;
            localFileList.FileDictionary.TryGetValue(Category + "@" + Id, out localFile);

            return localFile;
        }

        public override void OnUpdateSend(float elapsedTime)
        {
            
            base.OnUpdateSend(elapsedTime);

            switch (currentFileTransferState)
            {
                default:
                    break;

                case FileTransferStates.Finishing:
                    finishingTimeLeft -= elapsedTime;

                    if (finishingTimeLeft <= 0)
                    {
                        changeFileTransferState(FileTransferStates.Finished);

                        if (OnTransferFinished != null)
                            OnTransferFinished();
                    }
                    break;

                case FileTransferStates.WaitingForRemoteFileList:
                    break;

                case FileTransferStates.WaitingForWantedFileList:
                    break;

                case FileTransferStates.WaitingForWantedFiles:
                    break;

                case FileTransferStates.LocalFileListSend:
                    prepareSendFile(localFileList);
                    changeFileTransferState(FileTransferStates.LocalFileListSending);
                    break;

                case FileTransferStates.LocalFileListSending:
                    sendIntervalElapsed += elapsedTime;

                    if (sendIntervalElapsed > sendInterval)
                    {
                        sendIntervalElapsed = 0;

                        try
                        {
                            sendFileChunk();
                        }
                        catch (Exception ex)
                        {
                            handleNetworkingException(ex);
                        }
                    }

                    break;

                case FileTransferStates.WantedFileListSending:
                    sendIntervalElapsed += elapsedTime;

                    if (sendIntervalElapsed > sendInterval)
                    {
                        sendIntervalElapsed = 0;

                        try
                        {
                            sendFileChunk();
                        }
                        catch (Exception ex)
                        {
                            handleNetworkingException(ex);
                        }
                    }

                    break;

                case FileTransferStates.RequestedFilePreparation:

                    if (preparedPackageDone == true)
                    {
                        prepareSendFile(preparedPackage);
                        changeFileTransferState(FileTransferStates.RequestedFileSending);
                    }

                    break;

                case FileTransferStates.RequestedFileSending:

                    sendIntervalElapsed += elapsedTime;

                    if (sendIntervalElapsed > sendInterval)
                    {
                        sendIntervalElapsed = 0;

                        try
                        {
                            sendFileChunk();
                        }
                        catch (Exception ex)
                        {
                            handleNetworkingException(ex);
                        }
                    }

                    break;

                case FileTransferStates.Finished:
                    break;
            }
        }

        private void copyStream(Stream src, Stream dest)
        {
            byte[] bytes = new byte[1024];

            int cnt;

            cnt = src.Read(bytes, 0, bytes.Length);

            while (cnt > 0)
            {
                dest.Write(bytes, 0, cnt);
                cnt = src.Read(bytes, 0, bytes.Length);
            }

            dest.Flush();
        }


        private void prepareSendFile(object fileObject)
        {

            //Paketálás, tömörítés, stream-be rakás:

            Stream ms = SerialBoost.Instance.Serialize(fileObject);

            Byte[] rawBuffer = ((MemoryStream)ms).GetBuffer();

            ms.Close();

            MemoryStream inStream = new MemoryStream(rawBuffer);
            MemoryStream outStream = new MemoryStream();

            Ionic.Zlib.ZlibStream compressStream =
                new Ionic.Zlib.ZlibStream(
                    outStream,
                    Ionic.Zlib.CompressionMode.Compress,
                    Ionic.Zlib.CompressionLevel.BEST_COMPRESSION);

            copyStream(inStream, compressStream);
            compressStream.Close();

            inStream.Dispose();
            inStream = null;
            rawBuffer = null;

            compressedObjectBuffer = outStream.GetBuffer();
            compressedObjectBufferPosition = 0;

            fileChunk = new Byte[chunkSize];

            packectWriter = new PacketWriter();

            firstChunk = true;
            Engine.Instance.DebugConsole.Warn("File prepared to be sent to: " + currentNetSession.Host.Gamertag);
        }


        private void sendFileChunk()
        {
            bool last = false;

            for (int i = compressedObjectBufferPosition; i < compressedObjectBufferPosition + chunkSize; i++)
            {

                if (i < compressedObjectBuffer.Length)
                {
                    fileChunk[i - compressedObjectBufferPosition] = compressedObjectBuffer[i];
                }
                else
                {
                    //Zero padding...
                    fileChunk[i - compressedObjectBufferPosition] = 0;
                    last = true;
                }

            }

            compressedObjectBufferPosition += chunkSize;

            packectWriter.Write(firstChunk);

            if (firstChunk == true)
                firstChunk = false;

            packectWriter.Write(last);

            packectWriter.Write(fileChunk);

            if (currentNetSession.IsHost == true)
            {
                currentNetSession.LocalGamers[0].SendData(packectWriter, SendDataOptions.InOrder | SendDataOptions.Reliable, currentNetSession.RemoteGamers[0]);
            }
            else
            {
                currentNetSession.LocalGamers[0].SendData(packectWriter, SendDataOptions.InOrder | SendDataOptions.Reliable, currentNetSession.Host);
            }
                

            if (last == false)
                return;

            switch (currentFileTransferState)
            {
                case FileTransferStates.LocalFileListSending:
                    changeFileTransferState(FileTransferStates.WaitingForWantedFileList);
                    break;

                case FileTransferStates.WantedFileListSending:
                    if (localWantedFiles.Files.Count > 0)
                    {
                        changeFileTransferState(FileTransferStates.WaitingForWantedFiles);
                    }
                    else
                    {
                        if (currentNetSession.IsHost == true)
                        {
                            changeFileTransferState(FileTransferStates.LocalFileListSend);
                        }
                        else
                        {
                            changeFileTransferState(FileTransferStates.Finishing);
                        }
                    }

                    break;

                case FileTransferStates.RequestedFileSending:

                    if (currentNetSession.IsHost == true)
                    {
                        changeFileTransferState(FileTransferStates.Finishing);
                    }
                    else
                    {
                        changeFileTransferState(FileTransferStates.WaitingForRemoteFileList);
                    }
                    break;
            }

        }



        public override void OnUpdateReceive(float elapsedTime)
        {
            base.OnUpdateReceive(elapsedTime);

            switch (currentFileTransferState)
            {
                default:
                    break;

                case FileTransferStates.WaitingForRemoteFileList:
                    try
                    {
                        receiveFileChunk();
                    }
                    catch (Exception ex)
                    {
                        handleNetworkingException(ex);
                    }

                    break;

                case FileTransferStates.WaitingForWantedFileList:

                    try
                    {
                        receiveFileChunk();
                    }
                    catch (Exception ex)
                    {
                        handleNetworkingException(ex);
                    }

                    break;

                case FileTransferStates.WantedFileListSending:
                    break;

                case FileTransferStates.WaitingForWantedFiles:
                    try
                    {
                        receiveFileChunk();
                    }
                    catch (Exception ex)
                    {
                        handleNetworkingException(ex);
                    }

                    break;


            }

        }

        private void receiveFileChunk()
        {
            foreach (LocalNetworkGamer localGamer in currentNetSession.LocalGamers)
            {
                if (localGamer.IsDataAvailable == true)
                {

                    NetworkGamer sender = null;
                    localGamer.ReceiveData(packetReader, out sender);

                    if (sender.IsLocal == false)
                    {
                        bool dataStart = packetReader.ReadBoolean();
                        bool dataEnd = packetReader.ReadBoolean();

                        packetReader.Read(receivedChunk, 0, chunkSize);

                        if (dataStart == true)
                        {
                            receivedFilePos = 0;
                            totalChunks = 0;
                        }

                        if (receivedFilePos < 0 || receivedFilePos + chunkSize > receivedFileBuffer.Length)
                        {
                            throw new Exception("Received file exceeds the maximum file size!");
                        }

                        for (int i = 0; i < chunkSize; i++)
                        {
                            receivedFileBuffer[i + receivedFilePos] = receivedChunk[i];
                        }

                        totalChunks++;
                        receivedFilePos += chunkSize;

                        //Ha ez az utolsó darab, akkor dolgozzuk fel:
                        if (dataEnd == true)
                        {
                            processReceivedData(receivedFileBuffer, totalChunks * chunkSize);
                        }

                    }

                }
            }
        }

        private void processReceivedData(byte[] data, int size)
        {
            int rightSize = Math.Min(size, data.Length) - 1;

            while (rightSize >= 0 && data[rightSize] == 0)
            {
                rightSize--;
            }

            rightSize++;

            MemoryStream inStream = new MemoryStream(data, 0, rightSize);
            MemoryStream outStream = new MemoryStream();

            Ionic.Zlib.ZlibStream compressStream = new Ionic.Zlib.ZlibStream(outStream, Ionic.Zlib.CompressionMode.Decompress);

            copyStream(inStream, compressStream);

            String rawString = Encoding.UTF8.GetString(outStream.GetBuffer(), 0, (int)outStream.Length);

            compressStream.Close();
            compressStream = null;
            inStream.Dispose();
            inStream = null;

            utilClearReceivedFileBuffer();

            int i = rawString.IndexOf('>');
            int from = rawString.IndexOf('<', i);
            int to = rawString.IndexOf(' ', from);

            String rootName = rawString.Substring(from + 1, to - from - 1);

            String nameToSearch = String.Format("</{0}>", rootName);

            int searchFrom = from;
            int pos = 0;

            while (searchFrom != -1)
            {
                searchFrom = rawString.IndexOf(nameToSearch, searchFrom + 1);

                if (searchFrom >= pos)
                    pos = searchFrom;
            }

            int cutLength = pos + nameToSearch.Length;

            String realString = rawString.Substring(0, cutLength);

            byte[] readyBytes = Encoding.UTF8.GetBytes(realString);

            MemoryStream ms = new MemoryStream(readyBytes, false);

            if (rootName == "FileList")
            {
                remoteFileList = (FileList)SerialBoost.Instance.Deserialize(typeof(FileList), ms);
                ms.Close();
                Engine.Instance.DebugConsole.Warn(string.Format("File List received, containing {0} file descriptions.", remoteFileList.Files.Count));
                processLocalWantedFiles();

            }
            else if (rootName == "WantedFileList")
            {
                WantedFileList wantedList = (WantedFileList)SerialBoost.Instance.Deserialize(typeof(WantedFileList), ms);
                ms.Close();
                Engine.Instance.DebugConsole.Warn(string.Format("Received a list of {0} wanted files.", wantedList.Files.Count));
                processRemoteWantedFileList(wantedList);

            }
            else if (rootName == "FilePackage")
            {

                FilePackage package = (FilePackage)SerialBoost.Instance.Deserialize(typeof(FilePackage), ms);
                ms.Close();

                foreach (FilePackage.PackagedFile pf in package.FileList)
                {
                    if (OnFileReceived != null)
                        OnFileReceived(pf.FileData, pf.FileType);
                }

                if (currentNetSession.IsHost == true)
                {
                    changeFileTransferState(FileTransferStates.LocalFileListSend);
                }
                else
                {
                    changeFileTransferState(FileTransferStates.Finishing);
                }
            }
            else
            {
                throw new Exception("Unrecognized file type received!");
            }

            outStream.Dispose();
            outStream = null;

        }


        protected override void OnUpdateLobby(float elapsedTime)
        {
            base.OnUpdateLobby(elapsedTime);

            try
            {
                foreach (LocalNetworkGamer localGamer in currentNetSession.LocalGamers)
                {
                    if (currentNetSession.SessionState == NetworkSessionState.Lobby)
                        localGamer.IsReady = true;
                }
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }

            switch (currentFileTransferState)
            {
                case FileTransferStates.Finishing:
                    finishingTimeLeft -= elapsedTime;

                    if (finishingTimeLeft <= 0)
                    {
                        changeFileTransferState(FileTransferStates.Finished);

                        if (OnTransferFinished != null)
                            OnTransferFinished();
                    }
                    break;
            }
        }



        protected override void OnGameStarted()
        {
            base.OnGameStarted();

            switch (WorkMode)
            {
                case WorkModes.Client:
                    changeFileTransferState(FileTransferStates.LocalFileListSend);
                    break;

                case WorkModes.Server:
                    changeFileTransferState(FileTransferStates.WaitingForRemoteFileList);
                    break;
            }

            foreach (NetworkGamer remoteGamer in currentNetSession.RemoteGamers)
            {
                if (OnOtherPartyConnection != null)
                    OnOtherPartyConnection(remoteGamer.Gamertag);
            }

        }



        protected override void OnGameEnded(GameEndedEventArgs e)
        {
            base.OnGameEnded(e);
            changeFileTransferState(FileTransferStates.Finished);

            if (OnTransferFinished != null)
                OnTransferFinished();
        }


        protected override void OnSessionEnded(NetworkSessionEndedEventArgs e)
        {
            base.OnSessionEnded(e);

            if (currentFileTransferState != FileTransferStates.Finished)
            {
                changeFileTransferState(FileTransferStates.Aborted);

                if (OnTransferFinished != null)
                    OnTransferFinished();
            }
        }

        public override void OnServerTimeout()
        {
            base.OnServerTimeout();
            changeFileTransferState(FileTransferStates.Finishing);
        }

        /// <summary>
        /// An Exception occured. The client shouldn't rely on the service from this point.
        /// </summary>
        /// <param name="ex"></param>
        protected override void handleNetworkingException(Exception ex)
        {
            base.handleNetworkingException(ex);
            changeFileTransferState(FileTransferStates.Aborted);

            if (OnTransferFinished != null)
                OnTransferFinished();
        }

        protected override void OnGamerLeft(GamerLeftEventArgs e)
        {

            base.OnGamerLeft(e);

            switch (currentFileTransferState)
            {
                case FileTransferStates.Finished:
                    break;

                case FileTransferStates.Finishing:
                    break;

                case FileTransferStates.Idle:
                    break;

                default:

                    changeFileTransferState(FileTransferStates.Aborted);

                    if (OnTransferFinished != null)
                        OnTransferFinished();

                    break;
            }
        }

        protected override void OnGamesFound()
        {
            if (OnSelectGameToJoin != null)
                OnSelectGameToJoin(foundNetSessions);
        }

        private void processLocalWantedFiles()
        {
            localWantedFiles = new WantedFileList();

            foreach (FileDescriptor remoteFile in remoteFileList.Files)
            {
                bool wanted = true;

                bool isLocalAvailable = false;

                FileDescriptor localFile = GetLocalFile(remoteFile.Category, remoteFile.FileName);

                if (localFile != null)
                {
                    isLocalAvailable = true;

                    // If we have the file, then we check, if it differs from the remote version.
                    // The implementation of that decision is left for the client code.

                    if (localFile.ComparableValue == remoteFile.ComparableValue)
                    {
                        wanted = false;
                    }
                    else
                    {

                        if (OnFileOfferedCompare == null)
                            throw new Exception("OnFileWanted event must be handled by client code!");

                        wanted = OnFileOfferedCompare(localFile, remoteFile);
                    }
                }

                if (isLocalAvailable == false && OnFileOffered != null)
                    wanted = OnFileOffered(remoteFile);

                if (wanted == true)
                {
                    localWantedFiles.Files.Add(remoteFile);
                }
            }

            Engine.Instance.DebugConsole.Warn(string.Format("File Transfer Service: Remote File List processed, we want {0} of their files.", localWantedFiles.Files.Count));

            prepareSendFile(localWantedFiles);
            changeFileTransferState(FileTransferStates.WantedFileListSending);
        }

        private void processRemoteWantedFileList(WantedFileList remoteWatedFileList)
        {

            remoteWantedFiles = remoteWatedFileList;

            if (remoteWatedFileList.Files.Count == 0)
            {
                Engine.Instance.DebugConsole.Warn("The other party want none of our files");
                // The host's list goes last, so the host has nothing left to do.
                if (currentNetSession.IsHost == true)
                    changeFileTransferState(FileTransferStates.Finishing);
                return;
            }


            beginPackagePreapartion();

            changeFileTransferState(FileTransferStates.RequestedFilePreparation);
        }

        private void beginPackagePreapartion()
        {
            preparedPackageDone = false;
            preparedPackage = new FilePackage();

            packageThread = new ManagedThread(4);

            packageThreadTask = new ThreadTask(doPackagePreparation);
            packageThread.AddTask(packageThreadTask);
        }

        private void doPackagePreparation(Object input)
        {

            foreach (FileDescriptor descr in remoteWantedFiles.Files)
            {
                Object fileObject = null;

                if (OnFileRequested != null)
                    fileObject = OnFileRequested(descr);

                if (fileObject != null)
                {
                    FilePackage.PackagedFile packagedFile = new FilePackage.PackagedFile();

                    packagedFile.FileData = fileObject;
                    packagedFile.FileType = descr.Category;

                    preparedPackage.FileList.Add(packagedFile);
                }
            }

            preparedPackageDone = true;
        }

        protected override void OnNoGamesFound()
        {
            if (OnTransferFinished != null)
                OnTransferFinished();
        }
    }
}
