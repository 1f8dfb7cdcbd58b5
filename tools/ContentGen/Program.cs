using System.IO;

namespace ContentGen
{
    /// <summary>
    /// Writes the content that cannot be built on this machine (effects, XACT banks) into the folder
    /// given as the only argument, under the names the code loads them by.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            foreach (Effects.Fx fx in Effects.All)
            {
                Write(args[0], fx.Name + ".xnb", Effects.Xnb(fx));
            }
            Xact.Write(args[0]);
        }

        /// <summary>
        /// Content names use backslashes, as the code spells them.
        /// </summary>
        internal static void Write(string root, string name, byte[] data)
        {
            string path = Path.Combine(root, name.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }
    }
}
