/*
 * Places a text on the canvas for a UI control: TextComponent makes its sprite with the named
 * style when the control is initialized, and every frame the layout pass hands it the control's
 * rectangle, scale and rotation. Visibility, alpha and the ready check go through to the
 * component, and OnBeforeDestroy removes its sprite and its language-change handler.
 */
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic.UI.Components;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// A text placed on the canvas. It never takes focus.
    /// </summary>
    public class XUILabel : XUIPlaceableControl
    {
        [XmlElement("Text")]
        public TextComponent TextComponent;

        public XUILabel()
        {
            CanHaveFocus = false;
            // Made here so the component exists even when no Text element replaces it.
            TextComponent = new TextComponent();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            TextComponent.Initialize(ParentUIScene.CanvasLayer);
            //Pass the proper position to the sprite
            passPositionToSprites();
        }

        protected override void OnChangeVisibility(bool newValue)
        {
            base.OnChangeVisibility(newValue);
            TextComponent.SetVisibility(newValue);
        }

        protected override void OnPrepareSpritesForRendering()
        {
            base.OnPrepareSpritesForRendering();
            passPositionToSprites();
        }

        /// <summary>
        /// Transfers the current control position to its text
        /// </summary>
        void passPositionToSprites()
        {
            TextComponent.SetPosition(ref renderRect);
            // The font takes a single scale, so the two axes are averaged: a render scale of (1.0,
            // 0.5) gives 0.75.
            TextComponent.SetFontScale(0.5f * (renderScale.X + renderScale.Y));
            TextComponent.SetRotation(renderRot, ref renderOrigin);
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            TextComponent.Destroy();
        }

        protected override bool checkResourcesReady()
        {
            return base.checkResourcesReady() && TextComponent.IsReady();
        }

        protected override void OnAlphaChange(byte newAlpha)
        {
            base.OnAlphaChange(newAlpha);
            TextComponent.Alpha = newAlpha;
        }
    }
}
