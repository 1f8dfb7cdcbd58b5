using System.Xml.Serialization;
using Tomahawk.Runtime.Components;
using Tomahawk.Runtime.Logic;

namespace Tomahawk.Runtime.Attributes
{
    /// <summary>
    /// The engine settings, read by Engine.Run from the configuration archetype through
    /// XWorld.CreateObject. Every setting is a field, since some are passed on by reference.
    /// </summary>
    public class XEngineConfiguration : XObject
    {
        #region Types

        public struct VideoParameters
        {
            [XmlElement("VSync")]
            public bool vsync;
            [XmlElement("ScreenWidth")]
            public int screenWidth;
            [XmlElement("ScreenHeight")]
            public int screenHeight;
            [XmlElement("VirtualCanvasWidth")]
            public int virtualCanvasWidth;
            [XmlElement("VirtualCanvasHeight")]
            public int virtualCanvasHeight;
            /// <summary>
            /// Samples per pixel of the back buffer; 0 turns multisampling off.
            /// </summary>
            [XmlElement("Multisampling")]
            public int multisampling;
            [XmlElement("SceneShader")]
            public string sceneShaderName;
            [XmlElement("ObjectShaderOverride")]
            public string objectShaderOverrideName;
        }

        public struct ConsoleParameters
        {
            [XmlElement("Enabled")]
            public bool enabled;
        }

        public struct PhysicsParameters
        {
            [XmlElement("Enabled")]
            public bool enabled;
            [XmlElement("Enabled2D")]
            public bool enabled2D;
        }

        public struct AudioParameters
        {
            /// <summary>
            /// The XACT settings file (.xgs); an empty string turns audio off.
            /// </summary>
            [XmlElement("Settings")]
            public string settings;
        }

        public struct GameLoopParameters
        {
            [XmlElement("FixedStep")]
            public bool FixedStep;
            /// <summary>
            /// Seconds per update when FixedStep is on.
            /// </summary>
            [XmlElement("TargetElapsed")]
            public double TargetElapsed;
        }

        public struct OverlayParameters
        {
            [XmlElement("Framerate")]
            public FramerateParameters framerate;
            [XmlElement("FreeCam")]
            public FreeCamParameters freeCam;
            [XmlElement("Info")]
            public InfoParameters info;
        }

        #endregion

        #region Fields

        [XmlElement("SerialBoostEnabled")]
        public bool SerialBoostEnabled;

        [XmlElement("SimulateTrialMode")]
        public bool SimulateTrialMode;

        [XmlElement("Video")]
        public VideoParameters _Video;

        [XmlElement("Console")]
        public ConsoleParameters _Console;

        [XmlElement("Physics")]
        public PhysicsParameters _Physics;

        [XmlElement("Audio")]
        public AudioParameters _Audio;

        [XmlElement("GameLoop")]
        public GameLoopParameters _GameLoop;

        [XmlElement("Overlay")]
        public OverlayParameters _Overlay;

        #endregion
    }
}
