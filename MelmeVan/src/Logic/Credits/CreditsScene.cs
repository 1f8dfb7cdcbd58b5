/*
 * Runs a credits roll. On initialization it builds the credits sequence from the named archetype
 * and creates one label or image per entry, stacked downward from y = 800. On each active update
 * it moves every control upward at one shared speed. A control is shown only while it overlaps the
 * 0–800 band, and its opacity is read from an alpha curve at its current top. The scene sends DONE
 * when Escape or the player's Back button is pressed, or once the whole stack has scrolled off the
 * top.
 */
using System;
using System.Collections.Generic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Resources.Generic;
using System.Xml.Serialization;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Player;

namespace MelmeVan.Logic.Credits
{
    public class CreditsScene : XUIScene
    {
        /// <summary>
        /// Archetype name passed to CreateObject to build the CreditsSequence that holds the
        /// entries.
        /// </summary>
        [XmlElement("Sequence")]
        public String SequenceArchetype;

        private CreditsSequence sequence;
        /// <summary>
        /// Holds only the controls that were actually created, in sequence order; separators add
        /// height but have no entry here.
        /// </summary>
        private List<XUIPlaceableControl> controls;
        private Curve alphaCurve;

        private MelmeVanManager gameManager;

        /// <summary>
        /// Bottom edge of the whole stack. It is set after layout and then lowered by the same step
        /// as the controls on each update, so a value below zero means the last entry has left the
        /// top.
        /// </summary>
        private float maxYPos;
        private const int DEFAULT_SCROLL_SPEED = 50;
        /// <summary>
        /// Overwritten in createControls, so this default holds only before layout.
        /// </summary>
        private float scrollSpeed = DEFAULT_SCROLL_SPEED;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            sequence = (CreditsSequence)XWorld.Instance.CreateObject(typeof(CreditsSequence), this, "", SequenceArchetype);
            alphaCurve = new Curve("MelmeVan.Content\\Credits\\AlphaCurve");

            createControls();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            Visible = true;
        }

        private void createControls()
        {
            // Entries start at 800, which is outside the visible test (top < 800), so the roll
            // begins offscreen.
            int yPos = 800;
            controls = new List<XUIPlaceableControl>();
            foreach (CreditsElement element in sequence.Elements)
            {
                XUIPlaceableControl c = null;
                // Uses exact type comparison: SeparatorElement, and any other type, gets no
                // control, but its height still advances yPos.
                if (element.GetType() == typeof(CategoryElement))
                {
                    XUILabel label = (XUILabel)XWorld.Instance.CreateObject(false, typeof(XUILabel), this, "", "");
                    label.Position.Depth = 0.5f;
                    label.Position.Width = 800;
                    label.Position.Left = 640;
                    label.Position.Top = yPos;
                    label.Position.Height = element.Height;
                    label.TextComponent.Text = element.Value;
                    // Text starting with ## is left to localization; any other value is shown
                    // exactly as written.
                    label.TextComponent.Unlocalized = !element.Value.StartsWith("##");
                    label.TextComponent.StyleName = "CreditCategoryText";
                    c = label;
                }
                else if (element.GetType() == typeof(LineElement))
                {
                    XUILabel label = (XUILabel)XWorld.Instance.CreateObject(false, typeof(XUILabel), this, "", "");
                    label.Position.Depth = 0.5f;
                    label.Position.Width = 800;
                    label.Position.Left = 640;
                    label.Position.Top = yPos;
                    label.Position.Height = element.Height;
                    label.TextComponent.Text = element.Value;
                    label.TextComponent.Unlocalized = !element.Value.StartsWith("##");
                    label.TextComponent.StyleName = "CreditLineText";
                    c = label;
                }
                else if (element.GetType() == typeof(ImageElement))
                {
                    XUIImage image = (XUIImage)XWorld.Instance.CreateObject(false, typeof(XUIImage), this, "", "");
                    image.Image.textureAsset = element.Value;
                    image.Position.Depth = 0.5f;
                    image.Position.Width = 600;
                    image.Position.Left = 340;
                    image.Position.Top = yPos;
                    image.Position.Height = element.Height;
                    c = image;
                }

                // Each control is initialized before it is added as a child, then tracked for
                // scrolling.
                if (c != null)
                {
                    c.Initialize();
                    AddChildControl(c);
                    controls.Add(c);
                }
                yPos += element.Height;
            }
            maxYPos = yPos;
            // Dividing by 102 makes every roll last about 102 units of elapsed time, whatever its
            // length. For example, one category and four lines give 800 + 50 + 120 = 970, a speed
            // of about 9.5, and maxYPos reaches zero after 102 units.
            scrollSpeed = maxYPos / 102;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Input handling and scrolling both pause while the scene is inactive.
            if (Active)
            {
                processInput();
                updateControlsPositionAndVisibility(elapsedTime);
            }
        }

        private void processInput()
        {
            InputManager inputManager = Engine.Instance.InputManager;
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;

            if (inputManager.TestKeyboardPressed(Keys.Escape) ||
                inputManager.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.Back))
            {
                Notify("DONE");
            }
        }

        private void updateControlsPositionAndVisibility(float elapsedTime)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                XUIPlaceableControl control = controls[i];
                // Moves the control up by speed × elapsed time; for example, a speed of 9.5 with
                // 0.5 elapsed lifts it by 4.75.
                control.SetPosition(control.Position.Left, control.Position.Top - elapsedTime * scrollSpeed);
                // Treats the control as on screen while any part of it lies between 0 and 800: its
                // top is above 800 and its bottom is below 0.
                if (control.Position.Top < 800 && control.Position.Top + control.Position.Height > 0)
                {
                    control.Visible = true;
                    // The curve value at the control's top is clamped to 0–255 before the byte
                    // cast, so out-of-range values cannot wrap around.
                    float alpha = alphaCurve.XnaCurve.Evaluate(control.Position.Top);
                    if (alpha > 255)
                    {
                        alpha = 255;
                    }
                    if (alpha < 0)
                    {
                        alpha = 0;
                    }
                    control.Alpha = (byte)alpha;
                }
                else
                {
                    control.Visible = false;
                }
            }
            // Follows the last entry's bottom edge using the same step as the controls.
            maxYPos -= elapsedTime * scrollSpeed;
            if (maxYPos < 0)
            {
                Notify("DONE");
            }
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
        }
    }
}
