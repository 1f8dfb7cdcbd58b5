using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Timeline;
using Tomahawk.Serialization.SerialBoost;
using Xunit;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The UI part of the engine (003): a timeline, which the UI scenes and loading screens run, and
    /// a UI scene's index of its controls.
    /// </summary>
    public class UITests
    {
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

        /// <summary>
        /// A panel taken out of a scene takes its children out of the scene's index too, so it can
        /// be put back.
        /// </summary>
        [Fact]
        public void APanelTakenOutOfASceneWithItsChildrenCanBePutBack()
        {
            XUIScene scene = new XUIScene();
            XUIControl panel = new XUIControl { UIName = "panel" };
            XUIControl label = new XUIControl { UIName = "label" };
            panel.ChildControls.Add(label);
            scene.AddChildControl(panel);

            scene.RemoveChildControl(panel);
            scene.AddChildControl(panel);
            Assert.Same(label, scene.GetControlByName("label"));
        }
    }
}
