using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.Materials.SASEffect;
using Tomahawk.Runtime.Logic;

using Tomahawk.Runtime.Logic.UI;

using Tomahawk.Serialization.SerialBoost;

using MelmeVan.Logic;
using MelmeVan.Logic.UI;

namespace ExampleGame
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            SerialBoost.Instance.LoadArchetypePackages("MelmeVan.Content");

            Engine.Instance.OnAfterInitialize += Instance_OnAfterInitialize;
            Engine.Instance.OnBeforeInitialize += Instance_OnBeforeInitialize;

            Engine.Instance.EngineConfigArchetype = @"MelmeVan.Content\Config\TomahawkConfig.xml";

            Engine.Instance.Run();
        }

        static void Instance_OnBeforeInitialize()
        {
        }

        static void Instance_OnAfterInitialize()
        {
            Engine.Instance.RenderManager.GenerateRenderGroupId = GenerateRenderGroupId;
            XWorld.Instance.CreateObject(typeof(MelmeVanManager), "MelmeVanManager", @"MelmeVan.Content\Archetypes\MelmeVanManager.xml");
            
        }

        static RenderGroup GenerateRenderGroupId(string name)
        {
            if (string.Compare(name, "GLOW", true) == 0)
                return RenderGroup.User1_Composite;
            if (string.Compare(name, "ELECTRICITY", true) == 0)
                return RenderGroup.User2_Composite;
            if (string.Compare(name, "ELECTRICITYGLOW", true) == 0)
                return RenderGroup.User3_Composite;
            if (string.Compare(name, "EXPLOSION", true) == 0)
                return RenderGroup.User4_Composite;
            if (string.Compare(name, "EXPLOSIONGLOW", true) == 0)
                return RenderGroup.User5_Composite;
			if (string.Compare(name, "ICONS", true) == 0)
                return RenderGroup.User6_Composite;
			if (string.Compare(name, "HYPEREXPLOSION", true) == 0)
                return RenderGroup.User7_Composite;
            if (string.Compare(name, "HYPEREXPLOSIONGLOW", true) == 0)
                return RenderGroup.User8_Composite;
            return RenderGroup.Generic_0;
        }
    }
#endif
}
