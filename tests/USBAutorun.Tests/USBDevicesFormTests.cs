/*
 * Drives USBDevicesForm through the main form's toolbar menu items. Each dialog opens modal
 * through Post, and its controls are filled and clicked within one Run on the UI thread. Each test
 * then checks the owner's USBDevicesIDToUse and also what ReadDeviceFile reads back from
 * devices.conf.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace USBAutorun.Tests
{
    public class USBDevicesFormTests : UiTest
    {
        const string StickID = @"USB\VID_0781&PID_5567\123";

        [Fact]
        public void SelectRegistersThePickedDeviceAndSavesIt()
        {
            Plug(@"USB\ROOT_HUB20\4&1", "Root Hub");
            // The list box shows devices in the file's order, so with the root hub plugged first,
            // index 1 is the stick.
            Plug(StickID, "Stick");
            USBAutorunForm form = Start();
            Form dialog = OpenDevicesDialog(form, "selectDevicesToolStripMenuItem");

            Ui.Run(() =>
            {
                Find<ListBox>(dialog, "listBoxDevices").SelectedIndex = 1;
                Find<TextBox>(dialog, "textBoxFilePathName").Text = "/bin/pwd";
                Find<Button>(dialog, "buttonOK").PerformClick();
            });

            Ui.WaitUntil(() => !dialog.Visible, "the dialog to close");
            Assert.Contains("Devices is saved!", Log(form));
            // The dialog's change must reach both the list in memory and the saved file.
            foreach (var devices in new[] { form.USBDevicesIDToUse, Ui.Run(() => form.ReadDeviceFile()) })
            {
                DeviceEntity device = Assert.Single(devices);
                Assert.Equal(new[] { "Stick", StickID, "/bin/pwd" }, new[] { device.DeviceName, device.DeviceID, device.FilePathName });
            }
        }

        [Fact]
        public void UnSelectRemovesThePickedDeviceAndSaves()
        {
            WriteDevicesConf("1.0.0.0", new DeviceEntity("Stick", StickID, "/bin/pwd"));
            USBAutorunForm form = Start();
            Form dialog = OpenDevicesDialog(form, "unSelectUSBDeviceToolStripMenuItem");

            Ui.Run(() =>
            {
                // Index 0 is the single device written to devices.conf.
                Find<ListBox>(dialog, "listBoxDevices").SelectedIndex = 0;
                Find<Button>(dialog, "buttonOK").PerformClick();
            });

            Ui.WaitUntil(() => !dialog.Visible, "the dialog to close");
            Assert.Empty(form.USBDevicesIDToUse);
            Assert.Empty(Ui.Run(() => form.ReadDeviceFile()));
        }

        [Fact]
        public void OkNeedsADeviceAndAProgramAndCancelChangesNothing()
        {
            Plug(StickID, "Stick");
            USBAutorunForm form = Start();
            Form dialog = OpenDevicesDialog(form, "selectDevicesToolStripMenuItem");
            Button ok = Ui.Run(() => Find<Button>(dialog, "buttonOK"));

            // With no device selected, OK warns and returns; the warning box carries the dialog's
            // caption, USB Devices.
            Ui.Post(() => ok.PerformClick());
            Answer("USB Devices", "OK");
            Ui.Run(() => Find<ListBox>(dialog, "listBoxDevices").SelectedIndex = 0);
            // Now a device is chosen but the program box is empty, so OK warns again and the
            // dialog stays open.
            Ui.Post(() => ok.PerformClick());
            Answer("USB Devices", "OK");
            Assert.True(Ui.Run(() => dialog.Visible));

            Ui.Run(() => Find<Button>(dialog, "buttonCancel").PerformClick());

            Ui.WaitUntil(() => !dialog.Visible, "the dialog to close");
            Assert.Empty(form.USBDevicesIDToUse);
            // Cancel closes the dialog with nothing registered, so devices.conf is never written.
            Assert.False(File.Exists("devices.conf"));
        }
    }
}
