/*
 * A map element that adds no behaviour of its own during setup or play. Initialization, per-frame
 * updates and activation changes are all passed straight to the base map element.
 */
using System;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Input;
using Microsoft.Xna.Framework;

namespace MelmeVan.Logic.Map.MapElements
{
    public class DialogPanelME : MapElement
    {
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);
        }

        public void SetText(String text)
        {
        }

        public void ShowOn()
        {

        }

        public void ShowOff()
        {

        }
    }
}
