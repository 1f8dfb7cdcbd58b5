using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// What the engine tests do by hand that Engine.Initialize and Engine.Run do in the game.
    /// </summary>
    internal static class EngineSetup
    {
        /// <summary>
        /// The engine's managers exist after Engine.Initialize only; tests put one in by hand.
        /// </summary>
        public static void SetManager(string field, object manager)
        {
            typeof(TomahawkEngine).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TomahawkEngine.Instance, manager);
        }

        /// <summary>
        /// Writes a file under the test's output folder and gives its full path.
        /// </summary>
        public static string WriteFile(string relativePath, string text)
        {
            string path = Path.Combine(AppContext.BaseDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Engine.Run makes its own device manager, and a game takes one only: leaves none.
        /// </summary>
        public static void RemoveGraphicsDeviceManager()
        {
            TomahawkEngine.Instance.Services.RemoveService(typeof(IGraphicsDeviceManager));
            TomahawkEngine.Instance.Services.RemoveService(typeof(IGraphicsDeviceService));
            typeof(Game).GetField("_graphicsDeviceManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TomahawkEngine.Instance, null);
            typeof(Game).GetField("_graphicsDeviceService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TomahawkEngine.Instance, null);
        }
    }
}
