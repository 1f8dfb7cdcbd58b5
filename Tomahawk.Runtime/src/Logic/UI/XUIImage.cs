/*
 * Places a texture on the canvas for a UI control: the Image component makes its sprite when the
 * control is initialized, and every frame the layout pass hands it the control's rectangle,
 * rotation and depth. Visibility, alpha and the ready check go through to the component, and
 * OnBeforeDestroy removes the sprite.
 */
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic.UI.Components;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// A texture placed on the canvas. It never takes focus.
    /// </summary>
    public class XUIImage : XUIPlaceableControl
    {
        /// <summary>
        /// Image is a struct held as a field, so each call here changes this field itself; calling
        /// on a copied local would leave this field's sprite unset.
        /// </summary>
        [XmlElement("Image")]
        public ImageComponent Image;

        public XUIImage()
        {
            CanHaveFocus = false;
            Image.ResourcePool = ResourceManager.ResourcePool.GameState;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The sprite exists only after this call, so the position is passed right after it.
            Image.Initialize(ParentUIScene.CanvasLayer);
            //Pass the proper position to the sprite
            passPositionToSprites();
        }

        protected override void OnChangeVisibility(bool newValue)
        {
            base.OnChangeVisibility(newValue);
            Image.SetVisibility(newValue);
        }

        protected override void OnPrepareSpritesForRendering()
        {
            base.OnPrepareSpritesForRendering();
            passPositionToSprites();
        }

        /// <summary>
        /// Transfers the current control position to its sprite
        /// </summary>
        void passPositionToSprites()
        {
            Image.SetPosition(ref renderRect);
            Image.SetRotation(renderRot, ref renderOrigin);
            Image.SetDepth(Position.Depth);
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            Image.Destroy();
        }

        protected override bool checkResourcesReady()
        {
            return base.checkResourcesReady() && Image.IsReady();
        }

        protected override void OnAlphaChange(byte newAlpha)
        {
            base.OnAlphaChange(newAlpha);
            Image.Alpha = newAlpha;
        }
    }
}
