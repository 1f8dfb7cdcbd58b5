/*
 * Draws one dynamic image as a placeable UI control by forwarding the control's lifecycle to a
 * single DynamicImageComponent. Initialization hooks the image to the scene's canvas layer and
 * hands it the control's render rectangle, rotation, origin and depth; the same hand-off runs
 * again before each render. Visibility, alpha and color changes are passed straight to the image,
 * and readiness requires both the base control and the image to be ready.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic.UI.Components;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// A simple class that draws a dynamic image in game.
    /// </summary>
    public class XUIDynamicImage : XUIPlaceableControl
    {
        /// <summary>
        /// Read from the "Image" element; it must be set before OnInitialize runs, because no
        /// default is created here.
        /// </summary>
        [XmlElement("Image")]
        public DynamicImageComponent Image;

        public XUIDynamicImage()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A depth of exactly 0 is replaced by 0.1 so the image gets a non-zero layer; any
            // other configured depth is kept.
            if (Position.Depth == 0f)
                Position.Depth = 0.1f;

            // The image has to be attached to the canvas layer before passPositionToSprites hands
            // it geometry.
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
            // Re-pushes geometry before every render so base-class changes to the render rectangle
            // or rotation reach the image.
            passPositionToSprites();

        }

        protected override void OnPositionChange()
        {
            base.OnPositionChange();
        }
        /// <summary>
        /// Transfers the current control position to its sprites
        /// </summary>
        void passPositionToSprites()
        {
            // renderRect, renderRot and renderOrigin come from the base control; they are passed
            // by reference into the image setters.
            Image.SetPosition(ref renderRect);
            Image.SetRotation(renderRot, ref renderOrigin);
            Image.SetDepth(Position.Depth);
        }

        protected override void OnFocus()
        {
            base.OnFocus();
        }

        protected override void OnUnfocus()
        {
            base.OnUnfocus();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();

            Image.Destroy();

        }

        protected override bool checkResourcesReady()
        {
            // Short-circuits, so the image is only asked once the base resources report ready.
            return base.checkResourcesReady() && Image.IsReady();
        }

        protected override void OnAlphaChange(byte newAlpha)
        {
            base.OnAlphaChange(newAlpha);
            Image.Alpha = newAlpha;
        }

        public void SetColor(ref XStyleManager.FontColor fontColor)
        {
            Image.SetColor(ref fontColor);
        }
    }
}
