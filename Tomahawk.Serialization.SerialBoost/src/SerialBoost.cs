using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Tomahawk.Serialization.Reflection;
using Tomahawk.Serialization.SerialBoost.IO;

namespace Tomahawk.Serialization.SerialBoost
{
    /// <summary>
    /// Entry point of the serialization system. Archetypes are XML files read with XmlSerializer,
    /// or entries of archetype packages (*.sbp files under the content root) holding the object in
    /// the binary format of its boost serializer. Objects saved or sent are XML.
    /// </summary>
    public class SerialBoost
    {
        private const string PackagePattern = "*.sbp";

        private static readonly SerialBoost instance = new SerialBoost();

        private readonly Dictionary<Type, XmlSerializer> xmlSerializers = new Dictionary<Type, XmlSerializer>();
        private readonly Dictionary<string, byte[]> packagedArchetypes = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<Type, IBoostSerializer> boostSerializers;

        /// <summary>
        /// The single instance.
        /// </summary>
        public static SerialBoost Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// When true, archetypes found in a loaded package are read from it instead of their XML file.
        /// </summary>
        public bool UsePackages { get; set; }

        #region Archetypes

        /// <summary>
        /// Reads every package file (*.sbp) under the content root. Each holds a big-endian Int32
        /// entry count, then per entry: the archetype path (string), the byte count (Int32) and the
        /// object in the boost binary format. A root that does not exist holds no packages.
        /// </summary>
        public void LoadArchetypePackages(string contentRoot)
        {
            string root = ResolvePath(contentRoot);
            if (!Directory.Exists(root))
                return;
            foreach (string file in Directory.GetFiles(root, PackagePattern, SearchOption.AllDirectories))
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    EndianBinaryReader reader = new EndianBinaryReader(stream);
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string archetype = reader.ReadString();
                        byte[] data = new byte[reader.ReadInt32()];
                        stream.ReadExactly(data);
                        this.packagedArchetypes[packageKey(archetype)] = data;
                    }
                }
            }
        }

        /// <summary>
        /// Reads an archetype: from a loaded package when UsePackages is on and the package holds it,
        /// else from its XML file. With checkUnpackaged the unpackaged file is checked first: when it
        /// exists it is read, even if a package holds the archetype too.
        /// </summary>
        public object Deserialize(bool checkUnpackaged, Type objectType, string archetype)
        {
            byte[] data;
            if (this.UsePackages && !(checkUnpackaged && File.Exists(ResolvePath(archetype)))
                && this.packagedArchetypes.TryGetValue(packageKey(archetype), out data))
            {
                return this.getBoostSerializer(objectType).Deserialize(new EndianBinaryReader(new MemoryStream(data)));
            }
            return this.Deserialize(objectType, archetype);
        }

        #endregion

        #region XML

        /// <summary>
        /// Reads an object of the given type from an XML file. The path may use backslashes and any
        /// case, relative to the working directory or the program's folder.
        /// </summary>
        public object Deserialize(Type objectType, string filePath)
        {
            using (FileStream stream = File.OpenRead(ResolvePath(filePath)))
            {
                return this.Deserialize(objectType, stream);
            }
        }

        /// <summary>
        /// Reads an object of the given type from XML in a stream.
        /// </summary>
        public object Deserialize(Type objectType, Stream xmlStream)
        {
            return this.GetXmlSerializer(objectType).Deserialize(xmlStream);
        }

        /// <summary>
        /// Writes the object as XML (UTF-8 without byte order mark, with the xml declaration and the
        /// root element carrying its namespace attributes) to a new stream positioned at its start.
        /// </summary>
        public MemoryStream Serialize(object obj)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                this.GetXmlSerializer(obj.GetType()).Serialize(writer, obj);
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Returns the XmlSerializer of a type, made once (the lock lets tests and threads share it).
        /// </summary>
        public XmlSerializer GetXmlSerializer(Type type)
        {
            XmlSerializer serializer;
            lock (this.xmlSerializers)
            {
                if (!this.xmlSerializers.TryGetValue(type, out serializer))
                {
                    serializer = new XmlSerializer(type);
                    this.xmlSerializers[type] = serializer;
                }
            }
            return serializer;
        }

        #endregion

        #region Boost serializers

        /// <summary>
        /// Creates an object of the type: through its boost serializer when it has one, else with
        /// its parameterless constructor.
        /// </summary>
        public object CreateInstance(Type type)
        {
            IBoostSerializer serializer = this.getBoostSerializer(type);
            return serializer != null ? serializer.CreateInstance() : Activator.CreateInstance(type);
        }

        /// <summary>
        /// Returns the boost serializer of the type, or null when it has none (or the type is null).
        /// The serializers are the BoostSerializer subclasses of the program's assemblies, found
        /// on the first call.
        /// </summary>
        public IBoostSerializer getBoostSerializer(Type type)
        {
            if (this.boostSerializers == null)
                this.boostSerializers = findBoostSerializers();
            IBoostSerializer serializer = null;
            if (type != null)
                this.boostSerializers.TryGetValue(type, out serializer);
            return serializer;
        }

        /// <summary>
        /// Loads the assemblies of the program's folder that are not loaded yet (BoostSerializers.dll
        /// is referenced by nothing), then makes one instance of every BoostSerializer subclass in
        /// the assemblies that reference this one, keyed by the type its TypeName names.
        /// </summary>
        private static Dictionary<Type, IBoostSerializer> findBoostSerializers()
        {
            HashSet<string> loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                loaded.Add(assembly.GetName().Name);
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (loaded.Contains(Path.GetFileNameWithoutExtension(file)))
                    continue;
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    // A native library beside the program.
                }
            }

            string coreName = typeof(BoostSerializer).Assembly.GetName().Name;
            Dictionary<Type, IBoostSerializer> found = new Dictionary<Type, IBoostSerializer>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !Array.Exists(assembly.GetReferencedAssemblies(), name => name.Name == coreName))
                    continue;
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsAbstract || !typeof(BoostSerializer).IsAssignableFrom(type))
                        continue;
                    IBoostSerializer serializer = (IBoostSerializer)Activator.CreateInstance(type);
                    Type target = AssemblyIndexer.Instance.GetTypeFromAssemblies(serializer.TypeName);
                    if (target != null)
                        found[target] = serializer;
                }
            }
            return found;
        }

        #endregion

        #region Paths

        private static string packageKey(string archetype)
        {
            return archetype.Replace('/', '\\');
        }

        /// <summary>
        /// Finds a path as the code spells it (backslashes, any case; relative paths against the
        /// working directory, then the program's folder) on a case-sensitive file system, one
        /// segment at a time. When nothing matches, the path comes back with '/' separators.
        /// </summary>
        public static string ResolvePath(string path)
        {
            string unixPath = path.Replace('\\', '/');
            string[] bases = Path.IsPathRooted(unixPath)
                ? new string[] { Path.GetPathRoot(unixPath) }
                : new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            foreach (string basePath in bases)
            {
                string current = basePath;
                foreach (string segment in unixPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    current = findEntry(current, segment);
                    if (current == null)
                        break;
                }
                if (current != null)
                    return current;
            }
            return unixPath;
        }

        private static string findEntry(string directory, string name)
        {
            string exact = Path.Combine(directory, name);
            if (File.Exists(exact) || Directory.Exists(exact))
                return exact;
            if (!Directory.Exists(directory))
                return null;
            foreach (string entry in Directory.EnumerateFileSystemEntries(directory))
            {
                if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        #endregion
    }
}
