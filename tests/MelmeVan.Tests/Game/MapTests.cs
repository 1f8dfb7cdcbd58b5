/*
 * Drives the running game through its fixture: each test loads a map on the game's thread, waits
 * until the map and its player are in play, then moves the player, presses keys or changes map
 * elements and checks what follows. Every read or write of game objects is wrapped in game.Invoke,
 * and the test waits through game.WaitUntil and game.Frames rather than stepping the engine
 * itself. The constructor and Dispose bracket each test with the main menu, so tests share no map
 * state. SpriteTests reads sprite catalogs from content and checks texture coordinates and
 * animation order without the running game.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MelmeVan.Logic;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Map.Components;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Scripts.Commands;
using MelmeVan.Logic.Sprite;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Attributes;
using Tomahawk.Runtime.Components;
using Tomahawk.Runtime.Console;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Scene;
using Tomahawk.Serialization.SerialBoost;
using Xunit;
using GameMap = MelmeVan.Logic.Map.Map;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.GameLogic
{
    /// <summary>
    /// The map jobs, and the engine's free camera and console on a map, in the running game: each
    /// test loads a map as the main menu and the end points do (MelmeVanManager.LoadMap, then
    /// PlayMapGS) and goes back to the main menu.
    /// </summary>
    [Collection("RunningGame")]
    public class MapTests : IDisposable
    {
        /// <summary>
        /// EndPointLoadsTheNextMapAtItsAnchor compares Second with GetLastPlayedLevel, so these
        /// strings must match exactly what LoadMap is given and the manager records.
        /// </summary>
        private const string Intro = @"MelmeVan.Content\Archetypes\Maps\IntroMap.map";
        private const string Second = @"MelmeVan.Content\Archetypes\Maps\SecondMap.map";
        // The floor's top (y 0 + 0.132 x 32 px x 6 / 2) plus half the player (0.132 x 128 px / 2).
        private const float Standing = 12.672f + 8.448f;

        /// <summary>
        /// One running game is shared by every test in the "RunningGame" collection; the tests must
        /// leave it in the main menu.
        /// </summary>
        private readonly RunningGame game;
        /// <summary>
        /// Looked up once per test in the constructor; all of the tests' manager calls go through
        /// this reference on the game's thread.
        /// </summary>
        private readonly MelmeVanManager manager;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test: the game is
        /// brought to the main menu first, then the manager is fetched by its world name.
        /// </summary>
        public MapTests(RunningGame game)
        {
            this.game = game;
            game.MainMenu();
            manager = game.Invoke(() => (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager"));
        }

        /// <summary>
        /// xUnit calls this after each test, failed or not: the state change runs on the game's
        /// thread, then the fixture waits for the main menu again.
        /// </summary>
        public void Dispose()
        {
            game.Invoke(() => { manager.ChangeGameState(MelmeVanManager.ExampleGameStates.MainMenu); return true; });
            game.MainMenu();
        }

        /// <summary>
        /// Yields null when there is no local controller or its pawn is not a PlayerPawn, as in the
        /// main menu; waitForMap relies on this null to keep waiting.
        /// </summary>
        private static PlayerPawn player()
        {
            XLocalController[] controllers = XWorld.Instance.GetLocalControllers();
            return controllers.Length == 0 ? null : controllers[0].ControlledPawn as PlayerPawn;
        }

        /// <summary>
        /// Waits for a map other than the given one whose player has begun play.
        /// </summary>
        private GameMap waitForMap(GameMap previous)
        {
            // The lambda is polled, so player() is looked up afresh on each poll; a player with a
            // collision component is taken as the sign that play has begun, not just that the map
            // object exists.
            game.WaitUntil(() => XWorld.Instance.GetObject("Map") != previous && player() != null && player().CollisionComponent != null, "the map and its player");
            // Read after the wait, on the game's thread, so the map returned is the one the
            // condition saw.
            return game.Invoke(() => (GameMap)XWorld.Instance.GetObject("Map"));
        }

        /// <summary>
        /// Passing null as the previous map lets any loaded map end the wait; the lambda returns
        /// true only to fit Invoke's value-returning form.
        /// </summary>
        private GameMap play(string path, int anchor)
        {
            game.Invoke(() => { manager.LoadMap(path, anchor); return true; });
            return waitForMap(null);
        }

        /// <summary>
        /// The engine's active camera at the time of the call; the free camera test reads it from
        /// an update handler.
        /// </summary>
        private static Camera camera()
        {
            return TomahawkEngine.Instance.CameraManager.ActiveCamera;
        }

        /// <summary>
        /// ApplyRawPosition takes its position by ref, hence the local Vector2; the tests use this
        /// to place the player instead of walking him.
        /// </summary>
        private void moveTo(float x, float y)
        {
            game.Invoke(() => { Vector2 at = new Vector2(x, y); player().ApplyRawPosition(ref at); return true; });
        }

        [Fact]
        public void MapLoadsAndThePlayerSpawnsAtTheAnchorsSpawnPoint()
        {
            // Anchor 1 selects Spawn1 on the second map.
            GameMap map = play(Second, 1);

            // Spawn1 (x 100, anchor 1) walks the player right for 0.5 s (80 units a second);
            // Spawn0 is at x 0.
            Assert.Equal(1, map.Anchor);
            // 100 to 140 is the spawn point plus at most the start walk: 100 + 80 x 0.5 = 140.
            Assert.InRange(game.Invoke(() => player().MapPosition.x), 100, 140);
            // Its sprite's quad is drawn where the player is.
            Assert.Equal(0, game.Invoke(() => player().Components.OfType<XMaterialPlaneComponent>().Single().SceneNode.WorldMatrix.Translation.X - player().MapPosition.x), 2);
        }

        [Fact]
        public void PlayerLandsOnTheFloorAndAWallStopsHim()
        {
            play(Intro, 0);
            // Standing is 12.672 + 8.448 = 21.12; the player must be within 0.01 of it and almost
            // no time in the air, so a fall still in progress does not pass.
            game.WaitUntil(() => player().MovementComponent.TimeInAir < 0.1f && Math.Abs(player().MapPosition.y - Standing) < 0.01f, "the player on the floor");

            // x 320 is 30 units left of the wall at 350, and 60 frames of walking right at 80
            // units a second is enough to reach it.
            moveTo(320, Standing);
            game.Invoke(() => { player().StartAutoMovement(PlayerPawn.AutoMovementDirections.Right); return true; });
            game.Frames(60);

            // The wall's box (0.132 x 32 px x 2.5) at x 350 stops the player's box (0.132 x 64 px) at
            // 340.5; read after the player's step (80 x 1/60) and before the physics push it back.
            Vector2 stopped = game.Invoke(() => new Vector2(player().MapPosition.x, player().MapPosition.y));
            // 340.5 is where the boxes touch; one step of 80 x 1/60 = 1.33 past it gives about
            // 341.83, hence the upper bound 341.9.
            Assert.InRange(stopped.X, 340.4f, 341.9f);
            // The stop must not lift or drop the player by more than half a unit.
            Assert.InRange(stopped.Y, Standing - 0.5f, Standing + 0.5f);
        }

        [Fact]
        public void PlayerSlappedAgainMidSlapFallsBackToTheFloorAfterwards()
        {
            GameMap map = play(Intro, 0);
            // Waiting for the start walk to end keeps the automatic movement from carrying the
            // player away from where moveTo puts him.
            game.WaitUntil(() => player().AutoMovementDirection == PlayerPawn.AutoMovementDirections.None, "the start walk's end");
            // Right of the frog (x 1200) its slap throws the player 70 to the left over 1.4 s; the
            // tongue is back after 0.6 s with the player still in reach, and it slaps again. The
            // frog speaks once its second tongue is back, after that slap.
            moveTo(1220, Standing);
            // The dialog only appears after the second slap, so seeing it means the slap came
            // while the first was still moving the player.
            game.WaitUntil(() => RunningGame.Shown("DialogPanel"), "the frog's words");

            // Set 20 above the floor and left of the frog, the player has to fall back; the wait's
            // limit is raised to 10.
            moveTo(1150, Standing + 20);
            game.WaitUntil(() => player().MovementComponent.TimeInAir < 0.1f && Math.Abs(player().MapPosition.y - Standing) < 0.01f, "the player back on the floor", 10);
        }

        [Fact]
        public void TriggerRunsItsScriptToTheEnd()
        {
            GameMap map = play(Intro, 0);
            moveTo(100, Standing);
            // The trigger is entered at x 100; Return closes the dialog so the script can go on.
            game.WaitUntil(() => RunningGame.Shown("DialogPanel"), "the intro's dialog");
            game.Press("Return");
            // The script's own end is awaited, with the limit raised to 20, before checking what
            // it did.
            game.WaitUntil(() => !map.GetScript("Intro").IsPlaying, "the intro script's end", 20);

            // The script's effects: the sign shows its open sprite, the map camera sits at Z 250
            // and the player has control again.
            Assert.Equal("scenery.SignOpen", game.Invoke(() => ((ScenaryME)map.GetMapElement("Sign")).SpriteId));
            Assert.Equal(250, game.Invoke(() => map.MapCameraManager.Position.Z));
            Assert.True(game.Invoke(() => ((PlayerController)player().Controller).ControlledByPlayer));
        }

        [Fact]
        public void QuestionPanelTakesAnAnswer()
        {
            // Anchor 1 starts the player at x 100; x 200 is where the exam's trigger shows the
            // question.
            GameMap map = play(Second, 1);
            moveTo(200, Standing);
            game.WaitUntil(() => RunningGame.Shown("QuestionPanel"), "the exam's question");
            // Twenty frames pass before input so the panel is showing before the first Return.
            game.Frames(20);
            game.Press("Return");
            game.Press("Return");
            // Two Returns on the first choice leave the question up and the exam script still
            // playing.
            Assert.True(game.Invoke(() => RunningGame.Shown("QuestionPanel") && map.GetScript("Exam").IsPlaying));

            // One choice down, then two Returns, and the script ends and the panel closes.
            game.Press("Down");
            game.Press("Return");
            game.Press("Return");
            game.WaitUntil(() => !map.GetScript("Exam").IsPlaying, "the exam script's end");
            Assert.False(game.Invoke(() => RunningGame.Shown("QuestionPanel")));
            // The exam's end turns the bird on with a waypoint component to follow.
            Assert.True(game.Invoke(() => map.GetMapElement("Bird").Active && map.GetMapElement("Bird").WayPointComponent != null));
        }

        [Fact]
        public void EndPointLoadsTheNextMapAtItsAnchor()
        {
            GameMap intro = play(Intro, 0);
            // x 1340 is on the intro map's end point.
            moveTo(1340, Standing);

            // Passing the intro map makes the wait hold until a different map has replaced it and
            // its player is in play.
            GameMap second = waitForMap(intro);
            Assert.Equal(1, second.Anchor);
            Assert.NotNull(game.Invoke(() => second.GetMapElement("TrigExam")));
            // The manager records the path of the map loaded through the end point.
            Assert.Equal(Second, game.Invoke(() => manager.GetLastPlayedLevel()));
        }

        [Fact]
        public void GridShowsOnlyTheElementsNearTheCamera()
        {
            GameMap map = play(Intro, 0);
            // A few frames let the grid decide what is near the camera at the start.
            game.Frames(10);
            Assert.True(game.Invoke(() => map.GetMapElement("Sign").IsActive));
            Assert.False(game.Invoke(() => map.GetMapElement("Frog").IsActive));

            // At x 1150 the frog, at 1200, is near the camera and the sign far from it.
            moveTo(1150, Standing);
            game.WaitUntil(() => map.GetMapElement("Frog").IsActive, "the frog shown");
            Assert.False(game.Invoke(() => map.GetMapElement("Sign").IsActive));
        }

        [Fact]
        public void AnimalFollowsItsWaypointChain()
        {
            GameMap map = play(Intro, 0);
            MapElement dog = game.Invoke(() => map.GetMapElement("Dog"));
            // Highest y seen once the dog is past WP2 at x 780.
            float top = 0;
            // Stays true only if every poll left of x 780 finds the dog at y 16.
            bool straight = true;
            // WP1 (700) to WP2 (780) straight, an arc of Height 20 to WP3 (840), straight back to WP1.
            game.WaitUntil(() =>
            {
                if (dog.MapPosition.x < 780)
                    straight &= Math.Abs(dog.MapPosition.y - 16) < 0.01f;
                else
                    top = Math.Max(top, dog.MapPosition.y);
                // The first wait ends just short of WP3 at 840, so only the outward leg is
                // sampled.
                return dog.MapPosition.x > 835;
            }, "the dog at WP3", 20);
            game.WaitUntil(() => dog.MapPosition.x < 705, "the dog back at WP1", 20);

            Assert.True(straight);
            // Base y 16 plus the arc's Height 20 gives 36; sampling by frame can miss the peak,
            // hence the lower bound 35.
            Assert.InRange(top, 35, 36.5);
        }

        [Fact]
        public void AnimalClimbsAVerticalChainAndComesBackDown()
        {
            GameMap map = play(Intro, 0);
            MapElement dog = game.Invoke(() => map.GetMapElement("Dog"));
            // WP2 and WP3 right above WP1: the dog climbs from (700, 16) to WP2 (700, 40), on to
            // WP3 (700, 60) in a straight line despite WP2's Height, and back down to WP1.
            game.Invoke(() =>
            {
                map.GetMapElement("WP2").MapPosition.x = 700;
                map.GetMapElement("WP2").MapPosition.y = 40;
                map.GetMapElement("WP3").MapPosition.x = 700;
                map.GetMapElement("WP3").MapPosition.y = 60;
                // Reboot restarts the chain so it reads the moved waypoints.
                dog.WayPointComponent.Reboot();
                return true;
            });
            float last = 16;
            bool climbing = false;
            game.WaitUntil(() =>
            {
                // True once the dog is seen rising between 45 and 55, the stretch between WP2 at
                // 40 and WP3 at 60.
                climbing |= dog.MapPosition.y > last && dog.MapPosition.y > 45 && dog.MapPosition.y < 55;
                // Kept for the next poll, so rising means higher than the previous reading.
                last = dog.MapPosition.y;
                return dog.MapPosition.y > 59;
            }, "the dog at WP3", 20);
            // Back below 17 means it has returned to WP1 at y 16.
            game.WaitUntil(() => dog.MapPosition.y < 17, "the dog back at WP1", 20);

            Assert.True(climbing);
        }

        [Fact]
        public void AnimalArcsFromAsFarLeftOfZeroAsTheArcsTopIsRight()
        {
            GameMap map = play(Intro, 0);
            MapElement dog = game.Invoke(() => map.GetMapElement("Dog"));
            float top = 0;
            // The arc of Height 20 from WP2 at x -60 to WP3 at 180 has its top at x 60.
            game.Invoke(() =>
            {
                map.GetMapElement("WP2").MapPosition.x = -60;
                map.GetMapElement("WP3").MapPosition.x = 180;
                // Sends the dog to WP2 first, so the arc to WP3 is run from x -60.
                dog.WayPointComponent.SetInitialWayPoint("WP2");
                return true;
            });
            // The dog must reach the left side of zero before the arc is measured.
            game.WaitUntil(() => dog.MapPosition.x < 0, "the dog at WP2");
            game.WaitUntil(() =>
            {
                top = Math.Max(top, dog.MapPosition.y);
                return dog.MapPosition.x > 175;
            }, "the dog at WP3", 20);

            // The peak is the same 16 + 20 = 36 as the arc between the map's own waypoints.
            Assert.InRange(top, 35, 36.5);
        }

        [Fact]
        public void AnimalAtTheEndOfItsPathKeepsItsOrientation()
        {
            GameMap map = play(Intro, 0);
            MapElement dog = game.Invoke(() => map.GetMapElement("Dog"));
            // At x 770 the player is close enough for the dog to be shown and updated.
            moveTo(770, Standing);
            game.WaitUntil(() => dog.IsActive, "the dog shown");
            // A chain that ends at WP3: the path stops and the dog stands still.
            game.Invoke(() =>
            {
                ((WayPointME)map.GetMapElement("WP3")).Next = "";
                dog.WayPointComponent.SetInitialWayPoint("WP3");
                return true;
            });
            // IsStop reports that the path has no next waypoint to go to.
            game.WaitUntil(() => dog.WayPointComponent.IsStop, "the dog stopped");

            // The orientation must still be a number after the dog stops.
            Assert.False(float.IsNaN(game.Invoke(() => dog.MapOrientation)));
        }

        [Fact]
        public void WaypointSetBeforeTheComponentStartsIsTheOneFollowed()
        {
            GameMap map = play(Intro, 0);
            MapElement sign = game.Invoke(() => map.GetMapElement("Sign"));
            game.Invoke(() =>
            {
                // The component is created for the sign, which has no path of its own, and is
                // initialized only after its waypoint is set.
                WayPointComponent path = (WayPointComponent)XWorld.Instance.CreateObject(false, typeof(WayPointComponent), sign, "", "");
                path.SetInitialWayPoint("WP2");
                path.Initialize();
                return true;
            });
            // x 180 is where the sign stands before the component moves it.
            game.WaitUntil(() => sign.MapPosition.x != 180, "the sign moved");

            // WP2 (780) arcs to WP3 (840).
            Assert.InRange(game.Invoke(() => sign.MapPosition.x), 780, 840);
        }

        [Fact]
        public void FreeCameraStartsAtEachNewMapsCameraAndTheKeypadMovesIt()
        {
            // As Overlay/FreeCam/Enabled turns it on; it starts at the main menu's camera (Z 0).
            FreeCamParameters on = new FreeCamParameters { enabled = true };
            // The map's camera moves the view in each update and the free camera after it: the
            // view drawn is the one found before the next update.
            Vector3 drawn = Vector3.Zero;
            // Runs before each engine update, so it records the view left by the previous update,
            // the one actually drawn.
            TomahawkEngine.UpdateNotification record = elapsedTime => drawn = camera().EyePosition;
            FreeCamComponent freeCam = game.Invoke(() =>
            {
                // Registration adds the free camera as an engine component; Single below fails if
                // it was added more than once.
                FreeCamComponent.Register(TomahawkEngine.Instance, ref on);
                TomahawkEngine.Instance.OnBeforeUpdate += record;
                return TomahawkEngine.Instance.Components.OfType<FreeCamComponent>().Single();
            });
            try
            {
                GameMap map = play(Second, 1);
                // Read on the game's thread after the map and player are in play.
                Vector3 start = game.Invoke(() => drawn);
                // The map's camera starts over the spawn point (x 100) at its distance.
                Assert.Equal(game.Invoke(() => map.MapCameraManager.Position.Z), start.Z);
                // The map camera follows the player from x 100, who may already have walked a
                // little right.
                Assert.InRange(start.X, 100, 105);

                // KP_6 is the keypad key the test expects to move the free camera right.
                game.Press("KP_6");

                Vector3 moved = game.Invoke(() => drawn);
                // Only X may change: more than 5 to the right, with Y and Z as they were.
                Assert.True(moved.X > start.X + 5);
                Assert.Equal(new Vector2(start.Y, start.Z), new Vector2(moved.Y, moved.Z));
            }
            finally
            {
                // Removing the handler and the component in finally keeps a failed test from
                // leaving the free camera on for later tests.
                game.Invoke(() =>
                {
                    TomahawkEngine.Instance.OnBeforeUpdate -= record;
                    return TomahawkEngine.Instance.Components.Remove(freeCam);
                });
            }
        }

        [Fact]
        public void ConsoleRunsACommandTypedDuringPlay()
        {
            play(Second, 0);
            // As Console/Enabled turns it on, with the engine's own handler for typed lines.
            XEngineConfiguration.ConsoleParameters on = new XEngineConfiguration.ConsoleParameters { enabled = true };
            // The engine's line handler is not public, so it is found by reflection and bound to
            // the engine below.
            MethodInfo handler = typeof(TomahawkEngine).GetMethod("HandleConsoleInput", BindingFlags.NonPublic | BindingFlags.Instance);
            ConsoleComponent console = game.Invoke(() =>
            {
                ConsoleComponent.Register(TomahawkEngine.Instance, ref on);
                // The prompt string is what the log is checked for, echoed before the typed
                // command.
                ConsoleComponent.Prompt(">> ", (InputHandler)handler.CreateDelegate(typeof(InputHandler), TomahawkEngine.Instance));
                return ConsoleComponent.Instance;
            });
            try
            {
                // The keys are pressed in order: grave, then the letters of help, then Return.
                foreach (string key in new string[] { "grave", "h", "e", "l", "p", "Return" })
                    game.Press(key);

                // Written under the fixture's storage folder and read back on the test's thread.
                string path = Path.Combine(game.Storage, "console-test.log");
                // The using block closes the stream before the file is read below.
                game.Invoke(() => { using (FileStream stream = File.Create(path)) console.WriteToFile(stream); return true; });
                string log = File.ReadAllText(path);
                Assert.Contains(">> help", log);
                Assert.Contains("Available commands", log);
            }
            finally
            {
                // The other tests run with the console the game's configuration asks for (none).
                game.Invoke(() =>
                {
                    TomahawkEngine.Instance.Components.Remove(console);
                    // The static instance field is cleared by reflection, as it is not public, so
                    // a later Register starts with no console.
                    typeof(ConsoleComponent).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    return true;
                });
            }
        }

        [Fact]
        public void MusicStartsWhenThePlayerComesNearIt()
        {
            // SecondMap's Music (Examen) is at x 100, y 40, ThreesholdDistance 50; Spawn0 at x 0.
            play(Second, 0);
            // At x 0 the player is 100 units across from the music, outside its 50.
            game.Frames(10);
            Assert.NotEqual(MelmeVanManager.MusicScores.Examen, game.Invoke(() => manager.CurrentPlayingScore));

            // At x 80 and y 21.12 the music is about 20 across and 19 up, well inside 50.
            moveTo(80, Standing);
            game.WaitUntil(() => manager.CurrentPlayingScore == MelmeVanManager.MusicScores.Examen, "the map's score");
        }

        [Fact]
        public void CatWithAStillSpriteRunsOffWhenThePlayerComesNear()
        {
            GameMap map = play(Intro, 0);
            KikarazuME cat = game.Invoke(() => (KikarazuME)map.GetMapElement("Cat"));
            // The Cat (x 930, ThreesholdDistance 40, LifeTime 2) given a sprite with no animation.
            game.Invoke(() => { cat.SpriteId = "scenery.Sign"; cat.EditorUpdateSprite(); return true; });
            // The spawn's walk must end first, or it would carry the player past where moveTo puts
            // him.
            game.WaitUntil(() => player().AutoMovementDirection == PlayerPawn.AutoMovementDirections.None, "the spawn's walk");
            // x 920 is 10 short of the cat, inside its 40.
            moveTo(920, Standing);

            game.WaitUntil(() => !cat.Active, "the cat's run", 20);
            // The cat has gone more than 10 units right before turning inactive.
            Assert.True(game.Invoke(() => cat.MapPosition.x) > 940);
        }

        [Fact]
        public void AudioBoxOpensTheAudiogramToolOnlyWhileEnabled()
        {
            play(Intro, 0);
            // The AudioBox (x 450, ThreesholdDistance 15), turned off and on as a script's Enable
            // command does.
            Action<bool> enable = on => game.Invoke(() =>
            {
                // Built and fired directly, as a script would, with the map element named by its
                // ID.
                EnableScriptCommand command = new EnableScriptCommand { MapElementID = "AudioBox", Enable = on };
                command.Initialize();
                command.OnTrigger();
                return true;
            });
            // Disabled before the player reaches it, so the first space press must do nothing.
            enable(false);
            game.WaitUntil(() => player().AutoMovementDirection == PlayerPawn.AutoMovementDirections.None, "the spawn's walk");
            moveTo(450, Standing);
            game.Frames(10);
            game.Press("space");
            game.Frames(5);
            // Neither the tool nor the pause may appear while the box is disabled.
            Assert.False(game.Invoke(() => RunningGame.Shown("AudiogramTool") || XWorld.Instance.IsGamePaused));

            enable(true);
            game.Press("space");
            game.WaitUntil(() => RunningGame.Shown("AudiogramTool") && XWorld.Instance.IsGamePaused, "the audiogram tool");
            game.Press("Return");
            // Return closes the tool, which ends the pause.
            game.WaitUntil(() => !XWorld.Instance.IsGamePaused, "the tool closed");
        }

        [Fact]
        public void TriggerEnabledDuringItsScriptPlaysItsRepeatsOnTheNextEntry()
        {
            GameMap map = play(Intro, 0);
            TriggerME trigger = game.Invoke(() => (TriggerME)map.GetMapElement("TrigIntro"));
            Script intro = game.Invoke(() => map.GetScript("Intro"));
            // RepeatTimes 2 makes each entry play the script twice.
            game.Invoke(() => { trigger.RepeatTimes = 2; return true; });
            moveTo(100, Standing);

            // Enabled again in its first play (as EnableTriggerScriptCommand does) and left by the
            // player (at most 40 further on his start walk), the trigger plays twice, waits for him
            // to come in again, plays twice more, then stops.
            for (int run = 0; run < 4; run++)
            {
                // On the third run the player walks into the trigger again, which starts the
                // second pair of plays.
                if (run == 2)
                    moveTo(100, Standing);
                game.WaitUntil(() => RunningGame.Shown("DialogPanel"), "the intro's dialog, play " + (run + 1), 20);
                // Only in the first play: the trigger is enabled again and the player moved out to
                // x 20.
                if (run == 0)
                {
                    game.Invoke(() => { trigger.SetEnabled(true); return true; });
                    moveTo(20, Standing);
                }
                game.Press("Return");
                // Each play's dialog must close before the next is awaited.
                game.WaitUntil(() => !RunningGame.Shown("DialogPanel"), "the dialog closed");
            }
            game.WaitUntil(() => !intro.IsPlaying, "the intro script's end", 20);
            // Thirty more frames show that no fifth play starts.
            game.Frames(30);
            Assert.False(game.Invoke(() => intro.IsPlaying));
        }

        [Fact]
        public void DelayableOnomShowsAfterItsStartupDelay()
        {
            GameMap map = play(Intro, 0);
            MapElement onom = game.Invoke(() => map.GetMapElement("Onom2"));
            moveTo(560, Standing);
            // Onom2 must be in view before its frequency is matched.
            game.WaitUntil(() => onom.IsActive, "Onom2 in view");

            // As the audiogram tool raises the map's frequency to the onom's (startup delay: 1 s).
            game.Invoke(() => { map.FrecuencyLevel = 2; return true; });
            // After 20 frames the one-second startup delay has not run out.
            game.Frames(20);
            Assert.False(game.Invoke(() => onom.SceneComponent.SceneNode.Visible));
            game.WaitUntil(() => onom.SceneComponent.SceneNode.Visible, "Onom2 shown", 5);
        }

        [Fact]
        public void OnomLeavingTheViewTakesItsColliderAway()
        {
            GameMap map = play(Intro, 0);
            MapElement onom = game.Invoke(() => map.GetMapElement("Onom1"));
            StaticCollisionBoxComponent box = game.Invoke(() => onom.Components.OfType<StaticCollisionBoxComponent>().Single());
            // Frequency 1 matches Onom1, so it can be shown when in view.
            game.Invoke(() => { map.FrecuencyLevel = 1; return true; });
            moveTo(480, Standing);
            // The collider is on only while the onom shows.
            game.WaitUntil(() => onom.SceneComponent.SceneNode.Visible && box.Enabled, "Onom1 and its collider");

            // x 1100 is far enough from Onom1 for the grid to take it out of view.
            moveTo(1100, Standing);
            game.WaitUntil(() => !onom.IsActive, "Onom1 out of view");
            Assert.False(game.Invoke(() => onom.SceneComponent.SceneNode.Visible || box.Enabled));
        }

        [Fact]
        public void StencilDrawsTheSpriteItsMapNames()
        {
            GameMap map = play(Second, 0);
            StencilME stencil = game.Invoke(() => (StencilME)map.GetMapElement("Stencil"));

            Assert.True(game.Invoke(() =>
            {
                // Visibility is set and read in the same call, so no frame runs in between.
                stencil.SetVisibility(true);
                return stencil.Components.OfType<XMaterialPlaneComponent>().Single().SceneNode.Visible;
            }));
        }
    }

    /// <summary>
    /// The sprite rules the map elements draw with, read from the game's own catalogs.
    /// </summary>
    public class SpriteTests
    {
        private static SpriteCatalog catalog(string name)
        {
            // Read from the game's content folder by name; Initialize must run before sprites are
            // taken from it.
            SpriteCatalog catalog = (SpriteCatalog)SerialBoost.Instance.Deserialize(false, typeof(SpriteCatalog), @"MelmeVan.Content\Sprites\" + name + ".xml");
            catalog.Initialize();
            return catalog;
        }

        [Fact]
        public void CatalogCellIsItsPixelRectangleInTextureSpace()
        {
            float left, top, right, bottom;
            catalog("Scenery").GetSprite("Wall").GetSpriteCoords(-1, out left, out top, out right, out bottom);

            // The cell spans pixels 224 to 256 across and 48 to 112 down in a 256-pixel texture:
            // 0.875, 0.1875, 1 and 0.4375.
            Assert.Equal(new Vector4(224 / 256f, 48 / 256f, 1, 112 / 256f), new Vector4(left, top, right, bottom));
        }

        [Fact]
        public void AnimationStepsItsFramesAndMovesOnToItsEndAnimation()
        {
            SpriteCatalog frog = catalog("Frog");
            SpriteAnimator animator = new SpriteAnimator((AnimSpriteDefinition)frog.GetSprite("Frog"));
            int finished = 0;
            animator.AnimationFinished += () => finished++;
            animator.Initialize();
            animator.SetCurrentAnimation("TongueL");
            float left, top, right, bottom, cellLeft, cellTop, cellRight, cellBottom;

            // After 0.3 s TongueL shows cell 2 of the catalog and has not yet finished.
            animator.Update(0.3f);
            animator.GetSpriteCoords(out left, out top, out right, out bottom);
            frog.GetCellCoords(2, out cellLeft, out cellTop, out cellRight, out cellBottom);
            Assert.Equal(new Vector4(cellLeft, cellTop, cellRight, cellBottom), new Vector4(left, top, right, bottom));
            Assert.Equal(0, finished);

            // Another 0.3 s ends TongueL once and moves on to StandL, its end animation.
            animator.Update(0.3f);
            Assert.Equal(1, finished);
            Assert.Equal("StandL", animator.GetCurrentAnim());
        }

        [Fact]
        public void FinishHandlerStartsAnotherAnimationWithItsOwnEnd()
        {
            SpriteAnimator animator = new SpriteAnimator((AnimSpriteDefinition)catalog("Frog").GetSprite("Frog"));
            animator.Initialize();
            animator.SetCurrentAnimation("TongueL");
            // The handler runs when TongueL finishes and chooses the next animation itself.
            animator.AnimationFinished += () => animator.SetCurrentAnimation("DigGadgetL");

            animator.Update(0.3f);
            animator.Update(0.3f);
            // DigGadgetL remains current: TongueL's own end animation does not override the
            // handler's choice.
            Assert.Equal("DigGadgetL", animator.GetCurrentAnim());
        }
    }
}
