/*
 * Warning scene with a single save button. Pressing it re-enables saving, deactivates the scene,
 * initializes the storage manager and prompts for a device. Once the storage manager reports all
 * devices selected, the scene notifies "OK".
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;

namespace MelmeVan.Logic.UI
{
    public class SaveWarnScene : XUIScene
    {
        private XUIButton saveButton;
        private bool doneWithSavegames;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.saveButton = (XUIButton)this.GetControlByName("saveButton");
            this.saveButton.ButtonPressed += this.saveButton_ButtonPressed;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.saveButton.Focus();
            this.initializeKeypadInput();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // The flag is set on the update that sees AllDevicesSelected, so "OK" is sent on the
            // following update and on each later one.
            if (this.doneWithSavegames)
            {
                this.Notify("OK");
            }
            else if (Engine.Instance.StorageManager.AllDevicesSelected)
            {
                this.doneWithSavegames = true;
            }
        }

        private void saveButton_ButtonPressed(XUIControl sourceControl)
        {
            // Saving is re-enabled before storage is initialized and the device prompt is shown.
            Engine.Instance.StorageManager.SaveDisabled = false;
            this.Deactivate();
            Engine.Instance.StorageManager.Initialize();
            Engine.Instance.StorageManager.PromptForDevice();
        }
    }
}
