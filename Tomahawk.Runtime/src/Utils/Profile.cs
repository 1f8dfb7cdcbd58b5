using System.Collections.Generic;

namespace Tomahawk.Runtime.Utils
{
    /// <summary>
    /// A named performance section. Get hands out one instance per section name.
    /// </summary>
    public class Profile
    {
        private static Dictionary<string, Profile> sections = new Dictionary<string, Profile>();

        private string name;

        private Profile(string name)
        {
            this.name = name;
        }

        public static Profile Get(string section)
        {
            Profile profile;
            if (!sections.TryGetValue(section, out profile))
            {
                profile = new Profile(section);
                sections.Add(section, profile);
            }
            return profile;
        }
    }
}
