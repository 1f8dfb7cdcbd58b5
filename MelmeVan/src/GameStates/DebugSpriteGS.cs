/*
 * A game state that, on load, loads pending resources into this state's content manager. On
 * initialize it creates a SpriteCatalog named SpriteCatalogTest from an archetype XML path. Unload
 * and destroy do nothing.
 */
using MelmeVan.Logic.Sprite;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;

namespace MelmeVan.GameStates
{
    public class DebugSpriteGS : Tomahawk.Runtime.GameState
    {
        #region GameState Implementation

        protected override void OnLoad()
        {
            Engine.Instance.ResourceManager.LoadPendantResources(this.ContentManager);
        }

        protected override void OnInitialize()
        {
            SpriteCatalog sc = XWorld.Instance.CreateObject(true, typeof(SpriteCatalog), "SpriteCatalogTest", @"melmevan.content\archetypes\pawns\TestAIPath.xml") as SpriteCatalog;
        }

        protected override void OnUnload()
        {
        }

        protected override void OnDestroy()
        {
        }
        #endregion

    }
}
