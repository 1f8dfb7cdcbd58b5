/*
 * Runs the game's top-level flow: which screen is showing, the options and savegame files, music,
 * and the shared menus and panels. The first update, while in Starting, loads localization and
 * loading screens, then runs gameStartUp and gameStartedUp, either through the splash screen or
 * directly. gameStartUp creates the audio emitters, the options and pause menus and the hidden
 * panels, and gameStartedUp opens the welcome screen. ChangeGameState hides open panels and builds
 * a fresh state object whose notifications route back here into further ChangeGameState or LoadMap
 * calls. Every update also polls storage until both the options and the savegame are loaded.
 */
using System;
using System.Collections.Generic;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic.UI;
using MelmeVan.GameStates;
using static Tomahawk.Runtime.GameState;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using MelmeVan.Storage;
using Microsoft.Xna.Framework.Audio;
using MelmeVan.Logic.UI;
using MelmeVan.Logic.LoadingScreens;

namespace MelmeVan.Logic
{
    /// <summary>
    /// Kept alive as a world object, so OnUpdate drives both the startup sequence and the storage
    /// polling each frame.
    /// </summary>
    public class MelmeVanManager : XObject
    {
        public enum ExampleGameStates
        {
            /// <summary>
            /// First member, so it is the default value of currentState; updateHighLevelStates
            /// reacts only to this value, which starts the whole game.
            /// </summary>
            Starting,
            SplashScreen,
            WellcomeScreen,
            MainMenu,
            Credits,
            DebugEditor,
            DebugChooseMap,
            PlayMap,
        }

        public enum MusicScores
        {
            Silence,
            Intro,
            Credits,
            Menu,
            Stage1,
            Hall2,
            Hall1,
            Hall3,
            Onomatopeias,
            EndLevel,
            Flaute,
            Aparatos,
            Signantes,
            Oido,
            Examen,
            Final
        }

        /// <summary>
        /// Read from the object's XML definition; it is the storage folder for both the options
        /// file and the per-player savegame file.
        /// </summary>
        [XmlElement("SaveGameFolder")]
        public string SAVEGAME_FOLDER;

        /// <summary>
        /// Holds the map path at index 0 and the anchor at index 1, as set by LoadMap and ReloadMap
        /// before the play state is created.
        /// </summary>
        object[] gameStateParams;

        public object[] GameStateParams
        {
            get { return gameStateParams; }
        }        
        /// <summary>
        /// Path of the map last passed to LoadMap; ReloadMap reuses it, so it is null until a map
        /// has been loaded.
        /// </summary>
        private string currentMap;
        private ExampleGameStates currentState;

        /// <summary>
        /// Not serialized; it is filled from the options object for the default player's name
        /// before the savegame is loaded.
        /// </summary>
        [XmlIgnore]
        public string SAVEGAME_FILE;

        private GameOptions gameOptions;
        private SaveGame currentSaveGame;
        /// <summary>
        /// Stays false until storage is ready; it then holds off loading for at least one frame and
        /// while the Guide is visible.
        /// </summary>
        private bool loadWaitFrame;
        private List<string> defaultPopUp;

        [XmlIgnore]
        public bool DebugEditorLoadLastLevel { get; private set; }
        #region Options, gamestate and scene controls

        /// <summary>
        /// Records the state, closes any visible panel, and creates a new state object for the
        /// chosen value. It hooks that object's notification before Load, so the handler is in
        /// place for anything the load reports. States without a case, such as SplashScreen, only
        /// update currentState and hide the panels.
        /// </summary>
        public void ChangeGameState(ExampleGameStates newState)
        {
            currentState = newState;
            hideAllPanels();
            switch (newState)
            {
                case ExampleGameStates.WellcomeScreen:
                    WellcomeGameState wgs = new WellcomeGameState();
                    wgs.OnNotification += new GameStateNotification(gsWelcome_OnNotification);
                    wgs.Load();
                    break;

                case ExampleGameStates.MainMenu:
                    MainMenuGameState mmgs = new MainMenuGameState();
                    mmgs.OnNotification += new GameStateNotification(gsMainMenu_OnNotification);
                    mmgs.Load();
                    break;

                case ExampleGameStates.DebugChooseMap:
                    // No notification handler is attached here, so nothing in this class reacts to
                    // what the map list reports.
                    DebugMapList debugMap = new DebugMapList();
                    debugMap.Load();
                    break;

                case ExampleGameStates.PlayMap:
                    PlayMapGS playMap = new PlayMapGS();
                    playMap.OnNotification += new GameStateNotification(gsPlayMap_OnNotification);
                    playMap.Load();
                    break;
                case ExampleGameStates.Credits:
                    CreditsGameState cred = new CreditsGameState();
                    cred.OnNotification += new GameStateNotification(gsCredits_OnNotification);
                    cred.Load();
                    break;
            }
        }
        #endregion

        #region Endgame and end play logic

        public void EndGame()
        {
            Engine.Instance.Exit();
        }

        /// <summary>
        /// Any result from the credits state returns to the main menu.
        /// </summary>
        void gsCredits_OnNotification(string Result)
        {
            ChangeGameState(ExampleGameStates.MainMenu);
        }

        void gsPlayMap_OnNotification(string Result)
        {
        }

        /// <summary>
        /// Maps the main menu's string results to actions; unknown strings are ignored.
        /// </summary>
        void gsMainMenu_OnNotification(string Result)
        {
            switch (Result)
            {
                case "MAP":
                    ChangeGameState(ExampleGameStates.DebugChooseMap);
                    break;
                case "NEWGAME":
                    // A new game always starts at the intro map with anchor 0.
                    LoadMap(@"MelmeVan.Content\Archetypes\Maps\IntroMap.map", 0);
                    break;
                case "CONTINUE":
                    // GetLastPlayedLevel returns null when no savegame is loaded, and that null is
                    // passed on as the map path.
                    LoadMap(GetLastPlayedLevel(), 0);
                    break;
                case "OPTIONS":                    
                    ShowOptionsMenu();
                    break;
                case "CREDITS":
                    ChangeGameState(ExampleGameStates.Credits);
                    break;
                case "DEBUGEDITOR":
                    DebugEditorLoadLastLevel = false;
                    ChangeGameState(ExampleGameStates.DebugEditor);
                    break;
                case "BUY":
                    ShowBuyScreen(null, false);
                    break;
                case "EXIT":
                    // In trial mode, exit first shows the buy screen with its exit button enabled;
                    // EXIT from that screen then calls EndGame.
                    if (Engine.Instance.IsTrialMode)
                        ShowBuyScreen(null, true);
                    else
                        EndGame();
                    break;
            }
        }

        void gsWelcome_OnNotification(string Result)
        {
            switch (Result)
            {
                case "DONE":
                    ChangeGameState(ExampleGameStates.MainMenu);
                    break;
            }
        }
        /// <summary>
        /// Stores the path and anchor for the play state and remembers the map. When a savegame
        /// exists, it records the map as the last played level and saves with the storage icon
        /// shown. The loading screen then runs in non-interactive mode and calls startPlayMap when
        /// it is done. Example: LoadMap(path, 0) leaves gameStateParams as { path, 0 } and, with a
        /// savegame loaded, writes path to disk before loading starts.
        /// </summary>
        public void LoadMap(string mapPath, int anchor)
        {         
            gameStateParams = new object[2];
            gameStateParams[0]= mapPath;
            gameStateParams[1] = anchor;
            currentMap = mapPath;
            if (currentSaveGame != null)
            {
                currentSaveGame.LastPlayedLevel = currentMap;
                SaveGame(true, false);
            }
            
            LoadingScreen.Mode = DalderiaLoadingScreen.LoadingModes.NonInteractive;
            LoadingScreen.Show(startPlayMap);
        }

        /// <summary>
        /// Like LoadMap, but it reuses currentMap and does not touch the savegame, so only the
        /// anchor can differ from the last load.
        /// </summary>
        public void ReloadMap(int anchor)
        {
            gameStateParams = new object[2];
            gameStateParams[0] = currentMap;
            gameStateParams[1] = anchor;

            LoadingScreen.Mode = DalderiaLoadingScreen.LoadingModes.NonInteractive;
            LoadingScreen.Show(startPlayMap);
        }
        /// <summary>
        /// Callback given to the loading screen; the play state is created only here, once loading
        /// has finished.
        /// </summary>
        private void startPlayMap()
        {
            ChangeGameState(ExampleGameStates.PlayMap);
        }
        #endregion

        #region game start up

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Without UpdateRequired, OnUpdate would not run, and neither the startup in
            // updateHighLevelStates nor the storage polling would happen.
            UpdateRequired = true;
            PausableObject = false;
            DebugEditorLoadLastLevel = false;
        }

        /// <summary>
        /// These two fields are read from the XML definition. MusicEnabled gates every play and
        /// stop call, and SplashEnabled chooses between the splash path and the direct startup.
        /// </summary>
        [XmlElement("MusicEnabled")]
        public bool MusicEnabled = true;
        [XmlElement("SplashEnabled")]
        public bool SplashEnabled = true;
        [XmlIgnore]
        public string OPTIONS_FILE = "GameOptions.xml";

        /// <summary>
        /// Builds the audio emitters and every shared scene, hidden and deactivated. The resource
        /// manager then loads pending resources into the global content manager as the last step,
        /// after all the scenes have been created.
        /// </summary>
        void gameStartUp()
        {
            intializeAudioComponents();
            initializeOptionsMenu();
            initializePauseMenu();
            createDialogPanel();
            createQuestionPanel();
            createTipPanel();
            createAudiogramScene();            
            Engine.Instance.ResourceManager.LoadPendantResources(Engine.Instance.ResourceManager.GlobalContentManager);
        }

        void gameStartedUp()
        {
            ChangeGameState(ExampleGameStates.WellcomeScreen);
        }

        /// <summary>
        /// Called every frame, but it does nothing once both gameOptions and currentSaveGame exist.
        /// It also waits until storage reports ready and a default player exists. The first
        /// qualifying frame only sets loadWaitFrame, and only when the Guide is hidden, so loading
        /// happens on a later frame. Options load first because the savegame file name comes from
        /// them, and the options are applied right after they load.
        /// </summary>
        void checkOptionsAndSaveGame()
        {
            if ((currentSaveGame == null) || (gameOptions == null))
            {
                if ((Engine.Instance.StorageManager.ReadyToOperate) && (Engine.Instance.PlayerManager.DefaultPlayer != null))
                {
                    if (loadWaitFrame)
                    {
                        ShowStorageIcon(true);
                        if (gameOptions == null)
                        {
                            loadGameOptions();
                            bool requireSave;
                            // Works out the per-player savegame file name; requireSave tells
                            // whether the options changed and must be written back before use.
                            SAVEGAME_FILE = gameOptions.GetSaveGameFile(Engine.Instance.PlayerManager.DefaultPlayer.Name, out requireSave);
                            if (requireSave)
                                SaveGameOptions(false);
                            ApplyGameOptions();
                        }

                        if (currentSaveGame == null)
                            loadSaveGame(Engine.Instance.PlayerManager.DefaultPlayer);
                        ShowStorageIcon(false);
                    }
                    else
                        loadWaitFrame = !Guide.IsVisible;
                }
            }
        }

        #endregion

        #region Options methods

        /// <summary>
        /// Loads the options file from the savegame folder. If none is found, it creates a default
        /// object, sets SAVEGAME_FILE from it and writes it straight away, so the next start finds
        /// it.
        /// </summary>
        private void loadGameOptions()
        {
            gameOptions = (GameOptions)Engine.Instance.StorageManager.LoadObject(typeof(GameOptions), SAVEGAME_FOLDER, OPTIONS_FILE);
            if (gameOptions == null)
            {
                Engine.Instance.DebugConsole.Warn("GameOptions config file not found. Creating a new one!");
                this.gameOptions = new GameOptions();

                bool requireSave;
                SAVEGAME_FILE = gameOptions.GetSaveGameFile(Engine.Instance.PlayerManager.DefaultPlayer.Name, out requireSave);

                Engine.Instance.StorageManager.SaveObject(gameOptions, SAVEGAME_FOLDER, OPTIONS_FILE);
            }
            else
                Engine.Instance.DebugConsole.Warn("GameOptions succesfully loaded");
        }

        /// <summary>
        /// Writes the current options to storage, showing the storage icon around the write only
        /// when asked.
        /// </summary>
        public void SaveGameOptions(bool bShowIcon)
        {
            if (bShowIcon)
                ShowStorageIcon(true);
            Engine.Instance.StorageManager.SaveObject(this.gameOptions, SAVEGAME_FOLDER, OPTIONS_FILE);
            if (bShowIcon)
                ShowStorageIcon(false);
        }

        public GameOptions GetGameOptions()
        {
            return gameOptions;
        }

        /// <summary>
        /// Pushes the options into the engine: language, music and effects volumes, shader
        /// brightness and contrast, and vibration. Volumes are divided by 10, so a setting of 10
        /// gives 1.0 and 5 gives 0.5.
        /// </summary>
        public void ApplyGameOptions()
        {
            Engine.Instance.LocalizationManager.SetLangugage(gameOptions.Language);
            //apply volume to music and fx
            AudioCategory audioCat = Engine.Instance.AudioManager.Categories["Music"];
            audioCat.SetVolume(gameOptions.MusicVolume / 10.0f);
            Engine.Instance.AudioManager.Categories["Default"].SetVolume(gameOptions.FXVolume / 10.0f);

            //get brightness and contrast shader and set the values            
            var p = Engine.Instance.RenderManager.SceneShader.Effect.Parameters["Brightness"];
            // The scene shader may not define Brightness or Contrast; a missing parameter is
            // skipped rather than set.
            if (p != null)
            {
                // Maps the setting so that 5 gives 0.0, 0 gives -0.5 and 10 gives 0.5.
                float br = 0.1f * gameOptions.Brightness - 0.5f;
                p.SetFloatValue(ref br);
            }
            p = Engine.Instance.RenderManager.SceneShader.Effect.Parameters["Contrast"];
            if (p != null)
            {
                // Contrast scales by 0.2, so a setting of 5 gives 1.0.
                float con = 0.2f * gameOptions.Contrast;
                p.SetFloatValue(ref con);
            }
            Engine.Instance.InputManager.VibrationEnabled = gameOptions.VibrationEnabled;

        }

        #endregion

        #region Savegame methods

        /// <summary>
        /// Loads the player's savegame. A missing file, or one whose Version is below
        /// SaveGame.SaveGameVersion, is replaced by a new savegame that is written at once, so an
        /// older file's data is dropped.
        /// </summary>
        private void loadSaveGame(Tomahawk.Runtime.Player.PlayerManager.Player player)
        {
            currentSaveGame = (SaveGame)Engine.Instance.StorageManager.LoadObject(typeof(SaveGame), SAVEGAME_FOLDER, SAVEGAME_FILE);
            if ((currentSaveGame == null) || ((currentSaveGame!=null) && (currentSaveGame.Version<MelmeVan.Storage.SaveGame.SaveGameVersion)))
            {
                Engine.Instance.DebugConsole.Warn("No player savegame found, or found an older version number. Creating a new one!");
                createNewSavegame();
                saveSaveGame(player);
            }
            else
                Engine.Instance.DebugConsole.Warn("SaveGame succesfully loaded");
        }

        /// <summary>
        /// Stamps the current version, so loadSaveGame accepts this object the next time it is
        /// read.
        /// </summary>
        private void createNewSavegame()
        {
            currentSaveGame = new SaveGame();
            currentSaveGame.Version = MelmeVan.Storage.SaveGame.SaveGameVersion;
        }

        /// <summary>
        /// Writes the savegame to SAVEGAME_FILE in the savegame folder; it only logs a warning when
        /// no savegame object exists yet.
        /// </summary>
        private void saveSaveGame(Tomahawk.Runtime.Player.PlayerManager.Player player)
        {
            if (currentSaveGame != null)
            {
                Engine.Instance.StorageManager.SaveObject(currentSaveGame, SAVEGAME_FOLDER, SAVEGAME_FILE);
                Engine.Instance.DebugConsole.Warn("SaveGame succesfully saved.");
            }
            else
                Engine.Instance.DebugConsole.Warn("Cannot save game, no save game object is created!");
        }

        public void SaveGame()
        {
            SaveGame(true, false);
        }

        /// <summary>
        /// Saves for the default player, showing the storage icon around the write when displayIcon
        /// is true; forceSaveContent is not read here.
        /// </summary>
        public void SaveGame(bool displayIcon,bool forceSaveContent)
        {
            if (displayIcon) 
                ShowStorageIcon(true);
            saveSaveGame(Engine.Instance.PlayerManager.DefaultPlayer);
            if (displayIcon)
                ShowStorageIcon(false);
        }        

        /// <summary>
        /// Returns null when no savegame has been loaded.
        /// </summary>
        public string GetLastPlayedLevel()
        {
            string map = null;
            if (currentSaveGame != null)
                map = currentSaveGame.LastPlayedLevel;
            return map;
        }

        #endregion

        #region Saving and storage icon

        public void ShowStorageIcon(bool bShow)
        {
            ShowStorageIcon(bShow, false);
        }

        /// <summary>
        /// Showing the icon first spins in place until savegameScreen is no longer busy, so this
        /// call blocks the calling thread. bSharing is passed to the screen's storage rendering. It
        /// needs savegameScreen, which initializeLoadingScreens creates.
        /// </summary>
        public void ShowStorageIcon(bool bShow, bool bSharing)
        {
            if (bShow)
            {
                //we will wait a while till the other thread completes
                do
                {
                } while (savegameScreen.Busy);
                savegameScreen.StartRenderingStorage(bSharing);
            }
            else
                savegameScreen.StopRenderingStorage();
        }

        #endregion

        #region XUpdate logic

        /// <summary>
        /// Storage polling runs before the state logic on every frame, whatever state is current.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            checkOptionsAndSaveGame();
            updateHighLevelStates(elapsedTime);
        }

        /// <summary>
        /// Only the Starting state has work here. Both of its branches call ChangeGameState, which
        /// moves currentState away from Starting, so this block runs once.
        /// </summary>
        private void updateHighLevelStates(float elapsedTime)
        {
            switch (currentState)
            {
                case ExampleGameStates.Starting:
                    // Loads the localization packages before any screen is shown, so later "##"
                    // keys can be resolved.
                    Engine.Instance.LocalizationManager.LoadPackage(@"MelmeVan.Content\Localization\Common");
                    Engine.Instance.LocalizationManager.LoadPackage(@"MelmeVan.Content\Localization\Tips");
                    Engine.Instance.LocalizationManager.LoadPackage(@"MelmeVan.Content\Localization\Dialogs");
                    Engine.Instance.LocalizationManager.LoadPackage(@"MelmeVan.Content\Localization\Exam");

                    initializeLoadingScreens();

                    if (SplashEnabled)
                    {
                        // The splash screen is handed gameStartUp and gameStartedUp to run as
                        // callbacks; the state switch stops Starting from running again on the
                        // next frame.
                        splashScreen.Show(gameStartUp, gameStartedUp);
                        ChangeGameState(ExampleGameStates.SplashScreen);
                    }
                    else
                    {
                        // Without the splash screen, startup and the welcome screen run right away
                        // in this frame.
                        gameStartUp();
                        gameStartedUp();
                    }

                    break;
            }
        }

        #endregion

        #region Utils
        /// <summary>
        /// Returns the gamertag when the player has a Gamer attached, and "UnnamedPlayer"
        /// otherwise.
        /// </summary>
        public static string GetPlayerName(Tomahawk.Runtime.Player.PlayerManager.Player player)
        {
            string playerName = "UnnamedPlayer";
            if (player.Gamer != null)
                playerName = player.Gamer.Gamertag;

            return playerName;
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds, each cut down to a whole number, and
        /// drops the hours field when it is zero. Example: 3725.7 gives hours 1, minutes 2 and
        /// seconds 5, so "01:02:05"; 125 gives "02:05".
        /// </summary>
        public string FormatTimeString(float time)
        {
            int hours = ((int)time) / 3600;
            int minutes = (int)((time - hours* 3600) / 60);
            int seconds = (int)(time - hours* 3600 - minutes * 60);
            if (hours==0)
                return string.Format("{0}:{1}",minutes.ToString("D2"),seconds.ToString("D2"));
             else
                return string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
        }

        /// <summary>
        /// Rebuilds the button list with a single localized OK entry, so the text follows the
        /// current language.
        /// </summary>
        private void preparePopUps()
        {
            defaultPopUp = new List<string>();
            string retVal="";
            Engine.Instance.LocalizationManager.GetLocalizedString("##POPUP_OK@common", out retVal);
            defaultPopUp.Add(retVal);            
        }

        /// <summary>
        /// A title or message starting with "##" is treated as a localization key and replaced by
        /// its text; other strings are shown as given. The button list is rebuilt on each call.
        /// </summary>
        public void ShowPopUp(string Title, string Msg)
        {
            if (Title.StartsWith("##"))
                Engine.Instance.LocalizationManager.GetLocalizedString(Title, out Title);
            if (Msg.StartsWith("##"))
                Engine.Instance.LocalizationManager.GetLocalizedString(Msg, out Msg);
            preparePopUps();
            Engine.Instance.ShowSimplePopUpMessage(Title, Msg, defaultPopUp);
        }


        #endregion


        
        #region Options menu

        OptionsScene optionsMenuScene;
        /// <summary>
        /// Creates the options scene from its XML archetype, hidden and inactive, and hooks its
        /// notification.
        /// </summary>
        private void initializeOptionsMenu()
        {
            optionsMenuScene = (OptionsScene)XWorld.Instance.CreateObject(true, typeof(OptionsScene), "OptionsMenu",@"MelmeVan.Content\Archetypes\UI\Options.xml");
            optionsMenuScene.SceneNotification += new ControlNotification(optionsMenuScene_SceneNotification);
            optionsMenuScene.Visible = false;
            optionsMenuScene.Deactivate();
        }

        bool fromPauseFlag;
        /// <summary>
        /// Any notification closes the options scene and unpauses the world. If the scene was
        /// opened from the pause menu, the pause menu reopens in its last mode, which pauses again.
        /// Otherwise a fresh main menu state is built.
        /// </summary>
        void optionsMenuScene_SceneNotification(string message)
        {
            XWorld.Instance.PauseGame(false);            
            optionsMenuScene.Deactivate();
            optionsMenuScene.Visible = false;
            if (fromPauseFlag)
            {
                fromPauseFlag = false;
                ShowPauseMenu(lastPauseMode);
            }
            else
            {
                ChangeGameState(ExampleGameStates.MainMenu);
            }
        }

        /// <summary>
        /// Reads the current options into the scene on each opening; gameOptions is null until the
        /// storage polling has loaded it.
        /// </summary>
        public void ShowOptionsMenu()
        {            
            optionsMenuScene.Visible = true;
            optionsMenuScene.Activate();
            optionsMenuScene.LoadOptions(gameOptions);
         }
        #endregion

        #region Music and SFX core

        AudioManager audioManager;
        Cue currentCue;
        XAudioEmitterComponent musicAudioComponent, commonAudioComponent;

        /// <summary>
        /// Creates two non-3D emitters owned by this object: one for the music bank and one for
        /// common sound effects. It also creates the AudioManager world object.
        /// </summary>
        private void intializeAudioComponents()
        {
            musicAudioComponent = (XAudioEmitterComponent)XWorld.Instance.CreateObject(false, typeof(XAudioEmitterComponent), this, "", "");
            musicAudioComponent.audio3D = false;
            musicAudioComponent.audioBank = @"MelmeVan.Content\Audio\Scores";
            musicAudioComponent.Initialize();

            commonAudioComponent = (XAudioEmitterComponent)XWorld.Instance.CreateObject(false, typeof(XAudioEmitterComponent), this, "", "");
            commonAudioComponent.audio3D = false;
            commonAudioComponent.audioBank = @"MelmeVan.Content\Audio\Common";
            commonAudioComponent.Initialize();

            audioManager = (AudioManager)XWorld.Instance.CreateObject(typeof(AudioManager), "AudioManager");
        }

        /// <summary>
        /// Null means no score is recorded, for example after StopMusicScore has stopped one.
        /// </summary>
        [XmlIgnore]
        public MusicScores? CurrentPlayingScore { get; private set; }
        /// <summary>
        /// Does nothing when music is disabled. Otherwise it maps the score to a cue name in the
        /// Scores bank, records it and plays it, keeping the cue so StopMusicScore can stop it.
        /// </summary>
        public void PlayMusicScore(MusicScores score)
        {
            if (MusicEnabled)
            {
                string scoreName = "";
                switch (score)
                {
                    case MusicScores.Silence:
                        scoreName = "silence@Scores";
                        break;
                    case MusicScores.Intro:
                        scoreName = "intro@Scores";
                        break;
                    case MusicScores.Credits:
                        scoreName = "credits@Scores";
                        break;
                    case MusicScores.Menu:
                        scoreName = "Menu@Scores";
                        break;
                    case MusicScores.Stage1:
                        scoreName = "Stage1@Scores";
                        break;
                    case MusicScores.Hall1:
                        scoreName = "HallParte2@Scores";
                        break;
                    case MusicScores.Hall2:
                        scoreName = "HallParte2@Scores";
                        break;
                    case MusicScores.Hall3:
                        scoreName = "HallParte3@Scores";
                        break;
                    case MusicScores.Onomatopeias:
                        scoreName = "NivelOnomatopeyas@Scores";
                        break;
                    case MusicScores.EndLevel:
                        scoreName = "PlayerDiesTheme@Scores";
                        break;
                    case MusicScores.Examen:
                        scoreName = "Examen@Scores";
                        break;
                    case MusicScores.Aparatos:
                        scoreName = "NivelAparatos@Scores";
                        break;
                    case MusicScores.Oido:
                        scoreName = "NivelOido@Scores";
                        break;
                    case MusicScores.Final:
                        scoreName = "Final@Scores";
                        break;
                    case MusicScores.Signantes:
                        scoreName = "NivelSignos@Scores";
                        break;                    
                    case MusicScores.Flaute:
                        scoreName = "Flauta@Scores";
                        break;
                }
                CurrentPlayingScore = score;
                currentCue = musicAudioComponent.Play(scoreName);
            }
        }

        /// <summary>
        /// Stops the cue only when music is enabled, a cue exists, a score other than Silence is
        /// recorded, inmediate is true and the cue is not disposed. Only in that case is
        /// CurrentPlayingScore cleared.
        /// </summary>
        public void StopMusicScore(bool inmediate)
        {
            if ((MusicEnabled) && (currentCue!=null))
                if (CurrentPlayingScore != null)
                    if (CurrentPlayingScore != MusicScores.Silence)
                        if ((inmediate) && (!currentCue.IsDisposed))
                    {
                            currentCue.Stop(AudioStopOptions.Immediate);
                            CurrentPlayingScore = null;
                        }

        }

        /// <summary>
        /// Plays a named sound from the common bank and returns the cue so the caller can control
        /// it.
        /// </summary>
        public Cue PlayCommonFx(string soundName)
        {
            return commonAudioComponent.Play(soundName);
        }
        #endregion


        #region Pause menu

        /// <summary>
        /// These four properties read the scenes directly, so they need gameStartUp to have created
        /// them.
        /// </summary>
        public bool PauseRecentlyDeactivated { get { return pauseMenuScene.RecentlyDeactivated; } }
        public bool OptionsRecentlyDeactivated { get { return optionsMenuScene.RecentlyDeactivated; } }
        public bool PauseSceneActive { get { return pauseMenuScene.Active; } }
        public bool OptionsSceneActive { get { return optionsMenuScene.Active; } }

        PauseMenu pauseMenuScene;

        /// <summary>
        /// Creates the pause scene hidden and inactive and hooks its notification handler.
        /// </summary>
        private void initializePauseMenu()
        {
            pauseMenuScene = (PauseMenu)XWorld.Instance.CreateObject(true, typeof(PauseMenu), "PauseMenu", @"MelmeVan.Content\Archetypes\UI\PauseMenu.xml");
            pauseMenuScene.Visible = false;
            pauseMenuScene.Deactivate();
            pauseMenuScene.SceneNotification += new ControlNotification(pauseMenuScene_SceneNotification);
        }

        /// <summary>
        /// Every message first hides and deactivates the pause scene. Resume and exit then unpause
        /// the world and turn 2D physics back on, undoing ShowPauseMenu. OPTIONS leaves the world
        /// paused and sets fromPauseFlag, so closing the options returns to this menu.
        /// </summary>
        void pauseMenuScene_SceneNotification(string message)
        {
            pauseMenuScene.Visible = false;
            pauseMenuScene.Deactivate();
            switch (message)
            {
                case "RESUME":
                    XWorld.Instance.PauseGame(false);
                    Engine.Instance.Physics2DManager.Simulator.Enabled = true;
                    break;

                case "OPTIONS":
                    fromPauseFlag = true;
                    ShowOptionsMenu();
                    break;

                case "EDIT":
                    //Lanzamos el editor en la escena actual
                    DebugEditorLoadLastLevel = true;
                    ChangeGameState(ExampleGameStates.DebugEditor);                    
                    Engine.Instance.Physics2DManager.Simulator.Enabled = true;
                    break;

                case "EXIT":
                    XWorld.Instance.PauseGame(false);
                    Engine.Instance.Physics2DManager.Simulator.Enabled=true;

                    // Saves progress, with the storage icon shown, before going back to the main
                    // menu.
                    SaveGame();
                    ChangeGameState(ExampleGameStates.MainMenu);

                    break;
            }
        }
        private PauseMenu.Modes lastPauseMode;
        /// <summary>
        /// Returns without change while the pause scene reports RecentlyDeactivated. Otherwise it
        /// remembers the mode for the options round trip, pauses the world, turns off 2D physics
        /// and shows the scene in that mode.
        /// </summary>
        public void ShowPauseMenu(PauseMenu.Modes pauseMode)
        {
            if (pauseMenuScene.RecentlyDeactivated) return;
            lastPauseMode = pauseMode;
            XWorld.Instance.PauseGame(true);
            Engine.Instance.Physics2DManager.Simulator.Enabled = false;
            pauseMenuScene.Visible = true;
            pauseMenuScene.Activate();
            pauseMenuScene.SetMode(pauseMode, false);
        }

        #endregion

        #region Dialog panel
        DialogPanelScene dialogPanel;
        public DialogPanelScene DialogPanel
        {
            get { return dialogPanel; }
        }
        /// <summary>
        /// The dialog, question, tip and audiogram panels are all built the same way: created from
        /// an XML archetype with this object as owner, then hidden and deactivated. Other code
        /// opens them through the public properties.
        /// </summary>
        private void createDialogPanel()
        {
            dialogPanel = (DialogPanelScene)XWorld.Instance.CreateObject(typeof(DialogPanelScene), this, "DialogPanel", @"MelmeVan.Content\Archetypes\UI\DialogPanel.xml");
            dialogPanel.Visible = false;
            dialogPanel.Deactivate();
        }
        #endregion

        #region Question panel
        QuestionPanelScene questionPanel;
        public QuestionPanelScene QuestionPanel
        {
            get { return questionPanel; }
        }
        private void createQuestionPanel()
        {
            questionPanel = (QuestionPanelScene)XWorld.Instance.CreateObject(typeof(QuestionPanelScene), this, "QuestionPanel", @"MelmeVan.Content\Archetypes\UI\QuestionPanel.xml");
            questionPanel.Visible = false;
            questionPanel.Deactivate();
        }
        #endregion

        #region TipPanel
        TipScene tipPanel;
        public TipScene TipPanel
        {
            get { return tipPanel; }
        }
        private void createTipPanel()
        {
            tipPanel = (TipScene)XWorld.Instance.CreateObject(typeof(TipScene), this, "TipPanel", @"MelmeVan.Content\Archetypes\UI\Tips.xml");
            tipPanel.Visible = false;
            tipPanel.Deactivate();
        }
        #endregion

        #region AudogramPanel
        AudiogramToolScene audiogramPopUp;
        public AudiogramToolScene AudiogramPanel
        {
            get { return audiogramPopUp; }
        }
        private void createAudiogramScene()
        {
            audiogramPopUp = (AudiogramToolScene)XWorld.Instance.CreateObject(typeof(AudiogramToolScene), this, "AudiogramTool", @"MelmeVan.Content\Archetypes\UI\Audiogram.xml");
            audiogramPopUp.Visible = false;
            audiogramPopUp.Deactivate();
        }
        #endregion


        /// <summary>
        /// Closes only the panels that exist and are visible. The null checks matter because
        /// ChangeGameState can run before gameStartUp has created the panels.
        /// </summary>
        private void hideAllPanels()
        {
            if ((tipPanel!=null) && (tipPanel.Visible))
            {
                tipPanel.Deactivate();
                tipPanel.Visible = false;
            }
            if ((questionPanel!=null) && (questionPanel.Visible))
            {
                questionPanel.Deactivate();
                questionPanel.Visible = false;
            }
            if ((dialogPanel!=null) && (dialogPanel.Visible))
            {
                dialogPanel.Deactivate();
                dialogPanel.Visible = false;
            }

            if ((audiogramPopUp != null) && (audiogramPopUp.Visible))
            {
                audiogramPopUp.Deactivate();
                audiogramPopUp.Visible = false;
            }
        }

        /// <summary>
        /// True when any of the six scenes reports a recent deactivation. It has no null checks, so
        /// it needs startup to have finished.
        /// </summary>
        public bool AnyPanelRecentlyDeactivated 
        { 
            get 
            {
                return pauseMenuScene.RecentlyDeactivated ||
                        optionsMenuScene.RecentlyDeactivated ||
                        tipPanel.RecentlyDeactivated || 
                        questionPanel.RecentlyDeactivated || 
                        dialogPanel.RecentlyDeactivated ||
                        audiogramPopUp.RecentlyDeactivated; 
            } 
        }

        /// <summary>
        /// Clears the recent-deactivation flag on all six scenes; until this is called,
        /// ShowPauseMenu keeps returning early for the pause scene.
        /// </summary>
        public void ResetRecentDeactivation()
        {
            pauseMenuScene.RecentlyDeactivatedReset();
            optionsMenuScene.RecentlyDeactivatedReset();
            tipPanel.RecentlyDeactivatedReset();
            questionPanel.RecentlyDeactivatedReset();
            dialogPanel.RecentlyDeactivatedReset();
            audiogramPopUp.RecentlyDeactivatedReset();

        }
        #region Loading screens

        public DalderiaLoadingScreen LoadingScreen { get { return loadingScreen; } }
        public SplashScreen SplashScreen { get { return splashScreen; } }


        DalderiaLoadingScreen loadingScreen;
        SplashScreen splashScreen;
        SavegameScreen savegameScreen;
        /// <summary>
        /// Builds the splash screen and the map loading screen from XML and the savegame icon
        /// screen in code. This runs in the Starting state, before the splash screen is shown or
        /// LoadMap is called.
        /// </summary>
        private void initializeLoadingScreens()
        {
            splashScreen = Tomahawk.Runtime.LoadingScreens.LoadingScreen.Deserialize<SplashScreen>(@"MelmeVan.Content\Archetypes\UI\SplashScreen.xml");
            splashScreen.Initialize();

            loadingScreen = Tomahawk.Runtime.LoadingScreens.LoadingScreen.Deserialize<DalderiaLoadingScreen>(@"MelmeVan.Content\Archetypes\UI\LoadingScreen.xml");
            loadingScreen.Initialize();

            savegameScreen = new SavegameScreen();
            savegameScreen.Initialize(Engine.Instance.ResourceManager.CoreContentManager);
        }

        #endregion

        #region BUY SCREEN

        BuyScene buyScene;
        /// <summary>
        /// Optional callback run when the buy screen is continued past; null means no callback.
        /// </summary>
        private Engine.EngineNotification buySceneCallback;

        /// <summary>
        /// Each call creates a new buy scene from its archetype, sets whether the exit button shows
        /// and activates it. The handler is attached after activation.
        /// </summary>
        public void ShowBuyScreen(Engine.EngineNotification buyCallback, bool allowExit)
        {
            buySceneCallback = buyCallback;
            buyScene = (BuyScene)XWorld.Instance.CreateObject(true, typeof(BuyScene), this, "", @"MelmeVan.Content\Archetypes\UI\Buy.xml");
            buyScene.Visible = true;
            buyScene.ShowExit = allowExit;
            buyScene.Activate();
            buyScene.SceneNotification += new ControlNotification(buyScene_SceneNotification);
        }

        /// <summary>
        /// On CONTINUE, isMandatory is worked out before the scene is destroyed, because it reads
        /// ShowExit from that scene. The handler is detached and the scene is hidden, destroyed and
        /// cleared. The stored callback then runs, and the main menu is rebuilt when exit was
        /// offered or the main menu state is current. EXIT ends the game.
        /// </summary>
        void buyScene_SceneNotification(string message)
        {
            //when it closes it has to lead to the main menu!
            if (message=="CONTINUE")
            {             
                bool isMandatory = buyScene.ShowExit || (Engine.Instance.CurrentGameState is MainMenuGameState);

                buyScene.SceneNotification -= new ControlNotification(buyScene_SceneNotification);
                buyScene.Visible = false;
                buyScene.Deactivate();
                buyScene.Destroy();                
                buyScene = null;
                if (buySceneCallback != null)
                    buySceneCallback();
                if (isMandatory)
                    ChangeGameState(ExampleGameStates.MainMenu);
            }

            if (message == "EXIT")
                EndGame();
        }
        /// <summary>
        /// False when no buy scene exists, which is the case after CONTINUE has destroyed it.
        /// </summary>
        public bool BuySceneActive
        {
            get 
            {
                bool retVal = false;
                if (buyScene != null)
                    retVal = buyScene.Active;
                return retVal; 
            }
        }
        #endregion
    }
}
