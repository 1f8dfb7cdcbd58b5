/*
 * Loads a map from XML and builds the running level from it. Child registration collects spawn
 * points. Initialization then indexes elements by ID, loads sprite catalogs, indexes scripts,
 * creates scene management, spawns the player pawn and its controller at a chosen spawn point, and
 * creates the camera manager. Before play, elements are handed to scene management and the camera
 * is placed. Each update passes the camera position to scene management. Editor mode hands no
 * elements over and adds a stencil element that follows the camera cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Runtime;
using System.Xml.Serialization;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime.Input;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Player;

namespace MelmeVan.Logic.Map
{
    /// <summary>
    /// Map object.
    /// </summary>
    public class Map : XObject

    {
        #region Properties
        /// <summary>
        /// Element list of the map
        /// </summary>
        [XmlElement("MapElements")]
        public SerializableList<MapElement> MapElements;

        /// <summary>
        /// Path to the archetypes file used by the map
        /// </summary>
        [XmlElement("SpriteCatalogs")]
        public SerializableList<string> SpriteCatalogs;

        [XmlElement("InitialCameraXPosition")]
        public float InitialCameraXPosition;

        [XmlElement("InitialCameraYPosition")]
        public float InitialCameraYPosition;

        [XmlElement("UseInitialCameraPosition")]
        public bool UseInitialCameraPosition;

        /// <summary>
        /// Used only when UseInitialCameraPosition is set. True keeps the camera following the
        /// player after the given start; false leaves the camera free.
        /// </summary>
        [XmlElement("AutomatedAdjustToPlayer")]
        public bool AutomatedAdjustToPlayer = true;

        /// <summary>
        /// Scripts of the map
        /// </summary>
        [XmlElement("ScriptSequences")]
        public SerializableList<Script> ScriptSequences;

        #endregion

        #region Members

        /// <summary>
        /// Keyed by element ID, and holds at most one MusicME.
        /// </summary>
        private Dictionary<string, MapElement> indexedMapElements;

        private Dictionary<string, SpriteCatalog> indexedSpriteCatalogs;

        private Dictionary<string, Script> indexedScripts;

        private MapCameraManager cameraManager;

        [XmlIgnore]
        public MapCameraManager MapCameraManager
        {
            get { return cameraManager; }
        }

        private StencilME stencilME;

        [XmlIgnore]
        public StencilME StencilME
        {
            get { return stencilME; }
        }

        private SceneManagement sceneManagement;

        /// <summary>
        /// Filled only during OnRegisterChildren; createPlayerPawn chooses from it.
        /// </summary>
        private List<SpawnPointME> spawnPoints;

        private TipScene tipPopUp;

        public enum MapPlayMode:int { Runtime, Editor}

        [XmlIgnore]
        public MapPlayMode PlayMode { get; set; }

        #endregion

        /// <summary>
        /// Object constructor.
        /// </summary>
        public Map()
        {
            MapElements = new SerializableList<MapElement>();
            SpriteCatalogs = new SerializableList<string>();

            indexedMapElements = new Dictionary<string, MapElement>();
            indexedSpriteCatalogs = new Dictionary<string, SpriteCatalog>();

            indexedScripts = new Dictionary<string, Script>();
            spawnPoints = new List<SpawnPointME>();

            PlayMode = MapPlayMode.Runtime;
        }

        #region XObject Members

        protected override void OnRegisterChildren()
        {
            base.OnRegisterChildren();

            for (int i = 0; i < MapElements.Count; i++)
            {
                // Every element is registered as a child here whatever its ID, but only spawn
                // points are collected.
                RegisterAsChildren(MapElements[i]);

                //See if it is a spawn as well
                this.indexSpecialMapElements(MapElements[i]);
            }

            if (ScriptSequences != null)
                for (int i = 0; i < ScriptSequences.Count; i++)
                    RegisterAsChildren(ScriptSequences[i]);
        }

        private void indexSpecialMapElements(MapElement mapElement)
        {
            SpawnPointME spm = mapElement as SpawnPointME;

            if (spm != null)
                spawnPoints.Add(spm);
            
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.UpdateRequired = true;

            // Indexing runs before any object is created, so a bad element ID fails first. The
            // player pawn is created after scene management and before the camera manager.
            this.indexMapElements();

            this.createSpriteCatalogs();

            this.indexScriptSequences();

            sceneManagement = XWorld.Instance.CreateObject(true, typeof(SceneManagement), this, "SceneManagement", "") as SceneManagement;

            this.createPlayerPawn();
            

            cameraManager = XWorld.Instance.CreateObject(true, typeof(MapCameraManager), this, "MapCameraManager", "MelmeVan.Content\\Config\\MapCameraManager.xml") as MapCameraManager;

            // Only editor mode has a stencil, and every other use of stencilME checks PlayMode
            // first.
            if (PlayMode == MapPlayMode.Editor)
                stencilME = XWorld.Instance.CreateObject(true, typeof(StencilME), this, "ScencilME", "") as StencilME;
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // In editor mode no element is handed to scene management.
            if (PlayMode != MapPlayMode.Editor)
                for (int i = 0; i < indexedMapElements.Count; i++)
                    sceneManagement.AddElement(indexedMapElements.ElementAt(i).Value);

            // Without a spawn point no player exists, and the camera is neither positioned nor
            // given a mode.
            if (spawnPoint != null)
            {
                spawnPoint.TriggerStartGameSequence();

                if (!UseInitialCameraPosition)
                {
                    cameraManager.SetInitialPosition(spawnPoint.MapPosition.x, spawnPoint.MapPosition.y);
                    cameraManager.SetFocusOnPlayerMode();
                }
                else
                {
                    cameraManager.SetInitialPosition(InitialCameraXPosition, InitialCameraYPosition);
                    if (!AutomatedAdjustToPlayer)
                        cameraManager.SetFreeMode();
                    else
                        cameraManager.SetFocusOnPlayerMode();
                }
                

            }

            // Assumes a MelmeVanManager object exists; a missing one throws here.
            MelmeVanManager gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
            gameManager.ResetRecentDeactivation();
          
        }

        /// <summary>
        /// A plain stored value that the audiogram scene steps between 0 and 4. Nothing in the map
        /// reads it.
        /// </summary>
        [XmlIgnore]
        public int FrecuencyLevel
        {
            get { return currentFrecuency; }
            set { currentFrecuency = value; }
        }
        #region Private Methods

        private void indexMapElements()
        {
            bool indexedTip = false;
            bool indexedAudio = false;
            bool indexedMusic = false;

            var audio = XWorld.Instance.GetObject("AudioManager") as AudioManager;

            for (int i = 0; i < MapElements.Count; i++)
            {
                // A null or empty ID aborts loading, and a repeated ID throws from Dictionary.Add.
                if (MapElements[i].ID != null && MapElements[i].ID != "")
                {
                    MapElement me = MapElements[i];

                    indexedMapElements.Add(MapElements[i].ID, MapElements[i]);

                    if (!indexedTip)
                        if (me is TipME)
                            indexedTip = true;

                    if (!indexedAudio)
                        if (me is AudioBoxME)
                            indexedAudio = true;

                    // Only the first MusicME stays indexed. Later ones are added and then removed
                    // by ID at once, so scene management never receives them. When the map has no
                    // MusicME, the audio manager's score is stopped.
                    if (me is MusicME)
                    {
                        if (!indexedMusic)
                            indexedMusic = true;
                        else
                            indexedMapElements.Remove(me.ID);
                    }
                }
                else
                    throw new Exception("Unnamed map elements not allowed!");
            }

            if (!indexedMusic)
                audio.StopScore();
        }


        /// <summary>
        /// Load Sprite Catalog based Archetypes
        /// </summary>
        private void createSpriteCatalogs()
        {
            for (int i = 0; i < SpriteCatalogs.Count; i++)
            {
                string archFile = SpriteCatalogs[i];
                this.addSpriteCatalog(archFile);
            }
        }



        /// <summary>
        /// Load Script Sequences
        /// </summary>
        private void indexScriptSequences()
        {
            // Scripts without an ID are skipped rather than rejected, unlike map elements.
            // Duplicate IDs throw.
            indexedScripts = new Dictionary<string, Script>();

            if (ScriptSequences != null)
                for (int i = 0; i < ScriptSequences.Count; i++)
                {
                    Script s = ScriptSequences[i];

                    if (s.ID != null && s.ID != "")
                        indexedScripts.Add(s.ID, s);
                }
        }

        private SpriteCatalog addSpriteCatalog(string scArch)
        {
            SpriteCatalog sc = XWorld.Instance.CreateObject(true, typeof(SpriteCatalog), this, "", scArch) as SpriteCatalog;

            if (sc == null)
                throw new Exception("Error adding an Sprite Catalog");

            // Keyed by the ID the created catalog carries, not by its file path. Two catalogs with
            // the same ID throw.
            indexedSpriteCatalogs.Add(sc.ID, sc);

            return sc;
        }




        SpawnPointME spawnPoint;
        private PlayerPawn playerPawn;
        private PlayerController playerController;

        /// <summary>
        /// Prefers the spawn point whose Anchor equals this map's Anchor and falls back to the
        /// first one collected. If there is none, playerPawn and playerController stay null.
        /// </summary>
        private void createPlayerPawn()
        {
            foreach (SpawnPointME sp in spawnPoints)
            {
                if (sp.Anchor == Anchor)
                {
                    spawnPoint = sp;
                    break;
                }
            }

            if (spawnPoint == null && spawnPoints.Count > 0)
                spawnPoint = spawnPoints[0];

            if (spawnPoint != null)
            {
                playerPawn = XWorld.Instance.CreateObject(false, typeof(PlayerPawn), this, "", "MelmeVan.Content\\Archetypes\\Pawns\\Player.xml") as PlayerPawn;
                playerPawn.MapPosition = spawnPoint.MapPosition;

                // Initialize runs only after MapPosition has been set from the spawn point. Pawn
                // and controller then reference each other, and the controller is bound to the
                // engine's default player.
                playerPawn.Initialize();

                playerController = XWorld.Instance.CreateObject(true, typeof(PlayerController), this, "", "MelmeVan.Content\\Archetypes\\Pawns\\PlayerController.xml") as PlayerController;
                playerController.AssociatedPlayer = Engine.Instance.PlayerManager.DefaultPlayer;
                playerController.ControlledPawn = playerPawn;
                playerPawn.Controller = playerController;
            }
        }

        
        #endregion


        internal SpriteCatalog EditorAddSpriteCatalog(string filePath)
        {
            SpriteCatalogs.Add(filePath);
            // The path is also added to SpriteCatalogs, so it is serialized with the map.
            return this.addSpriteCatalog(filePath);
        }


        #endregion

        #region Controls

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            sceneManagement.Update(cameraManager.Position, elapsedTime);


            if (PlayMode == MapPlayMode.Editor)
            {
                stencilME.MapPosition.x = cameraManager.CursorPosition.X;
                stencilME.MapPosition.y = cameraManager.CursorPosition.Y;
            }

        }

        private int currentFrecuency;

        [XmlIgnore]
        public int Anchor;

        /// <summary>
        /// Deactivates every KikarazuME whose x is at or below the player's x. Elements further on
        /// keep their state, and none is reactivated. It needs a player pawn, which exists only
        /// when a spawn point was found.
        /// </summary>
        public void AdjustKikarazu()
        {
            KikarazuME me = null;
           
            for (int i = 0; i < indexedMapElements.Count; i++)
                if (((me = indexedMapElements.ElementAt(i).Value as KikarazuME) != null))
                {
                    if(me.MapPosition.x <= playerPawn.MapPosition.x)
                        me.Active = false;
                }
               
        }

        /// <summary>
        /// Returns null for an unknown ID. A null ID throws, as Dictionary.TryGetValue does.
        /// </summary>
        public MapElement GetMapElement(string itemId)
        {
            MapElement me = null;

            indexedMapElements.TryGetValue(itemId, out me);
            
            return me;
        }

        public Script GetScript(string itemId)
        {
            Script s = null;

            indexedScripts.TryGetValue(itemId, out s);

            return s;
        }

        public SpriteCatalog GetSpriteCatalog(string itemId)
        {
            SpriteCatalog sc = null;

            indexedSpriteCatalogs.TryGetValue(itemId, out sc);

            return sc;
        }

        #endregion

        /// <summary>
        /// Has no effect outside editor mode. The stencil and the camera cursor are shown
        /// alternately.
        /// </summary>
        public void SetStencilMode(bool stencil)
        {
            if (PlayMode == MapPlayMode.Editor)
            {
                stencilME.SetVisibility(stencil);
                cameraManager.SetCursorVisibility(!stencil);
            }
            
        }
    }
}
