using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Timeline;
using Tomahawk.Serialization.SerialBoost;
using Xunit;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The UI part of the engine (003): a menu scene read from its XML archetype, and a timeline.
    /// The engine's managers exist after Engine.Initialize only, so the test puts them in by hand.
    /// </summary>
    [Collection("Engine")]
    public class UITests
    {
        /// <summary>
        /// A menu that reports which button was pressed.
        /// </summary>
        public class MenuScene : XUIScene
        {
            protected override void OnInitialize()
            {
                base.OnInitialize();
                ((XUIButton)GetControlByName("btPlay")).ButtonPressed += control => Notify("PLAY");
                ((XUIButton)GetControlByName("btExit")).ButtonPressed += control => Notify("EXIT");
            }

            public void Tick(float elapsedTime)
            {
                OnUpdate(elapsedTime);
            }
        }

        public class Dial
        {
            public float Angle;
        }

        private class CurveContent : ContentManager
        {
            private Curve curve;
            public CurveContent(Curve curve) : base(new GameServiceContainer()) { this.curve = curve; }
            public override T Load<T>(string assetName) { return (T)(object)curve; }
        }

        private const string MenuXml = @"<MenuScene uiname=""Menu"" layer=""Canvas1"">
  <Input enabled=""true"" keyboard=""true"" player=""None"" />
  <ChildControls>
    <XUIButton type=""Tomahawk.Runtime.Logic.UI.XUIButton"" uiname=""btPlay"">
      <Position left=""600"" top=""280"" width=""200"" height=""40"" />
      <Focus up=""btExit"" down=""btExit"" />
      <Text text=""Play"" />
    </XUIButton>
    <XUIButton type=""Tomahawk.Runtime.Logic.UI.XUIButton"" uiname=""btExit"">
      <Position left=""600"" top=""320"" width=""200"" height=""40"" />
      <Focus up=""btPlay"" down=""btPlay"" />
      <Text text=""Exit"" />
    </XUIButton>
  </ChildControls>
</MenuScene>";

        [Fact]
        public void SceneMovesFocusWithTheKeysAndNotifiesTheActivatedButton()
        {
            InputManager input = new InputManager();
            EngineSetup.SetManager("inputManager", input);
            EngineSetup.SetManager("localizationManager", new LocalizationManager());
            EngineSetup.SetManager("canvasManager", new CanvasManager(null));
            string path = EngineSetup.WriteFile("UITests/Menu.xml", MenuXml);

            MenuScene scene = (MenuScene)XWorld.Instance.CreateObject(typeof(MenuScene), "UITestsMenu", path);
            List<string> notified = new List<string>();
            scene.SceneNotification += message => notified.Add(message);
            XUIButton play = (XUIButton)scene.GetControlByName("btPlay");
            XUIButton exit = (XUIButton)scene.GetControlByName("btExit");
            Assert.True(play.Focused);

            foreach (Keys key in new Keys[] { Keys.Down, Keys.Enter, Keys.Up, Keys.Enter })
            {
                input.Update(new KeyboardState(key), new GamePadState[4]);
                scene.Tick(0.1f);
                input.Update(new KeyboardState(), new GamePadState[4]);
                scene.Tick(0.1f);
                if (key == Keys.Down)
                    Assert.True(exit.Focused && !play.Focused);
            }

            Assert.True(play.Focused && !exit.Focused);
            Assert.Equal(new string[] { "EXIT", "PLAY" }, notified);
        }

        [Fact]
        public void TimelineTrackChangesItsTargetOverTime()
        {
            string xml = @"<Timeline><Groups><SyncGroup Mode=""Play""><Tracks>
  <FloatTrack type=""Tomahawk.Runtime.Timeline.FloatTrack"" Name=""turn"" Target=""dial"" Property=""Angle""><Value>Curves\Turn</Value></FloatTrack>
</Tracks></SyncGroup></Groups></Timeline>";
            Timeline timeline = (Timeline)SerialBoost.Instance.Deserialize(typeof(Timeline), new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            Curve curve = new Curve();
            curve.Keys.Add(new CurveKey(0, 0));
            curve.Keys.Add(new CurveKey(1, 10));
            timeline.FindTrackByName<FloatTrack>("turn").LoadContents(null, new CurveContent(curve));
            Dial dial = new Dial();

            timeline.Initialize();
            timeline.Connect(name => name == "dial" ? dial : null);
            timeline.Update(0.5f);
            Assert.Equal(5.0f, dial.Angle, 3);
            timeline.Update(0.5f);
            Assert.Equal(10.0f, dial.Angle, 3);
        }
    }
}
