using System;
using System.Reflection;

namespace Tomahawk.Serialization.Reflection
{
    /// <summary>
    /// Finds types by name in the assemblies loaded into the program (game, engine, serializers).
    /// </summary>
    public class AssemblyIndexer
    {
        private static readonly AssemblyIndexer instance = new AssemblyIndexer();

        /// <summary>
        /// The single indexer.
        /// </summary>
        public static AssemblyIndexer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the type with the given full name (no assembly part) from the loaded assemblies,
        /// or null when none has it. Nested types may be written with '+' (as Type.FullName) or
        /// with '.' (as the boost serializers' TypeName): the dots are turned into '+' from the
        /// right until a type is found.
        /// </summary>
        public Type GetTypeFromAssemblies(string typeName)
        {
            string candidate = typeName;
            while (true)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(candidate);
                    if (type != null)
                        return type;
                }
                int dot = candidate.LastIndexOf('.');
                if (dot < 0)
                    return null;
                candidate = candidate.Substring(0, dot) + "+" + candidate.Substring(dot + 1);
            }
        }
    }
}
