/*
 * Drives the main form on the shared UI thread through its tray menu, toolbar, close box and log,
 * after writing devices.conf and the device file in the test's own folder. Plug and Unplug edit
 * the device file, and its watcher then sends WM_DEVICECHANGE to the open forms. A device plugged
 * before Start is already present and sends no arrival; one plugged after Start is a change the
 * form logs. Results are read from USBDevicesIDToUse, from the log text box, from private fields
 * reached by reflection, and from files the started programs write.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace USBAutorun.Tests
{
    public class USBAutorunFormTests : UiTest
    {
        /// <summary>
        /// The ampersand in these IDs is why WriteDevicesConf escapes the ID before writing it into
        /// the XML.
        /// </summary>
        const string StickID = @"USB\VID_0781&PID_5567\123";
        const string CardID = @"USB\VID_05E3&PID_0723\9";
        /// <summary>
        /// Shared between tests without risk, because DeviceEntity's setters are private.
        /// </summary>
        static readonly DeviceEntity Stick = new DeviceEntity("Stick", StickID, "/bin/pwd");

        [Fact]
        public void StartReadsDevicesConfAndHidesToTheTray()
        {
            WriteDevicesConf("1.0.0.0", Stick);

            USBAutorunForm form = Start();

            DeviceEntity device = Assert.Single(form.USBDevicesIDToUse);
            Assert.Equal(new[] { "Stick", StickID, "/bin/pwd" }, new[] { device.DeviceName, device.DeviceID, device.FilePathName });
            // Start has already waited for the window to hide, so a visible tray icon and a busy
            // worker show that it hid to the tray and did not close.
            Assert.True(Ui.Run(() => Field<NotifyIcon>(form, "notifyIcon").Visible));
            Assert.True(Ui.Run(() => Field<BackgroundWorker>(form, "backgroundWorker").IsBusy));
        }

        [Fact]
        public void TrayOpenShowsTheWindow()
        {
            USBAutorunForm form = Start();
            ToolStripItem open = TrayMenuItem(form, "toolStripMenuItemOpen");

            Ui.Run(() => open.PerformClick());

            Assert.True(Ui.Run(() => form.Visible && form.ShowIcon));
        }

        [Fact]
        public void CloseAsksFirstNoHidesYesCloses()
        {
            USBAutorunForm form = Start();
            Ui.Run(() => form.Show());

            // Post, not Run: Close waits on a modal box, so Run would time out before the box is
            // answered.
            Ui.Post(() => form.Close());
            Answer("Close?", "No");
            Ui.WaitUntil(() => !form.Visible, "the window to hide");
            // No only hides the window; the form stays alive, so the tray menu can still close it.
            Assert.False(Ui.Run(() => form.IsDisposed));

            ToolStripItem close = TrayMenuItem(form, "toolStripMenuItemClose");
            Ui.Post(() => close.PerformClick());
            Answer("Close?", "Yes");
            Ui.WaitUntil(() => form.IsDisposed, "the form to close");
        }

        [Fact]
        public void OtherHeaderVersionIsRewrittenKeepingItsDevices()
        {
            WriteDevicesConf("0.9.0.0", Stick);

            USBAutorunForm form = Start();

            Assert.Equal(StickID, Assert.Single(form.USBDevicesIDToUse).DeviceID);
            // The header is rewritten to the current version, and a fresh read still yields the
            // stick, so the device rows survived the rewrite.
            Assert.Contains("<Version>1.0.0.0</Version>", File.ReadAllText("devices.conf"));
            Assert.Equal(StickID, Assert.Single(Ui.Run(() => form.ReadDeviceFile())).DeviceID);
        }

        [Fact]
        public void RegisteredArrivalRunsItsProgram()
        {
            // More output than a pipe holds comes before the folder.
            File.WriteAllText("loud.sh", "#!/bin/sh\nhead -c 70000 /dev/zero | tr '\\0' x | fold -w 1000\npwd\n");
            // Process.Start needs an executable script, so chmod must finish first.
            Process.Start("chmod", "+x loud.sh").WaitForExit();
            WriteDevicesConf("1.0.0.0", Stick, new DeviceEntity("Card", CardID, Path.Combine(Folder, "loud.sh")));
            // Already present at Start, so no arrival is sent for the stick and the log must never
            // name it.
            Plug(StickID, "Stick");
            USBAutorunForm form = Start();

            Plug(CardID, "Card");

            WaitForLog(form, "Card Connected");
            // The script's last line, pwd, prints the test folder, so the folder appears in the
            // log only after the output above it is read through.
            Assert.Contains(Folder, Log(form));
            Assert.DoesNotContain("Stick", Log(form));
        }

        [Fact]
        public void RegisteredRemovalIsLogged()
        {
            WriteDevicesConf("1.0.0.0", Stick);
            Plug(StickID, "Stick");
            USBAutorunForm form = Start();

            Unplug(StickID);

            WaitForLog(form, "Stick is Disconnected");
        }

        [Fact]
        public void UnregisteredArrivalRunsNothingAndAMissingProgramIsLogged()
        {
            WriteDevicesConf("1.0.0.0", new DeviceEntity("Broken", CardID, "/nonexistent/program"));
            USBAutorunForm form = Start();

            Plug(StickID, "Stick");
            Plug(CardID, "Broken");

            // The program path does not exist, so running it fails and the exception's type
            // reaches the log.
            WaitForLog(form, "Win32Exception");
            Assert.DoesNotContain("Stick", Log(form));
            Assert.DoesNotContain("not recognized", Log(form));
            Unplug(CardID);
            WaitForLog(form, "Broken is Disconnected");
        }

        /// <summary>
        /// Mono's Process.Start first runs the URL as a path below the current folder, and only
        /// then tries the system's URL opener, so a recorder placed at that path sees the page.
        /// </summary>
        [Fact]
        public void DonationHandsThePageToProcessStart()
        {
            const string page = "https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=YOUR_PAYPAL_BUTTON_ID&lc=US"
                + "&item_name=USBAutorun&currency_code=USD&bn=PP%2dDonationsBF%3abtn_donate_SM%2egif%3aNonHosted";
            // Replace turns the double slash into one, giving the relative path below Folder that
            // Mono tries first.
            string recorder = Path.Combine(Folder, page.Replace("//", "/"));
            Directory.CreateDirectory(Path.GetDirectoryName(recorder));
            File.WriteAllText(recorder, "#!/bin/sh\necho started > \"" + Folder + "/opened.txt\"\n");
            Process.Start("chmod", "+x '" + recorder + "'").WaitForExit();
            USBAutorunForm form = Start();
            ToolStripItem donation = ToolStripItem(form, "toolStripButtonDonation");

            Ui.Run(() => donation.PerformClick());

            // The path is relative because Folder is the current folder.
            Ui.WaitUntil(() => File.Exists("opened.txt"), "the donation page to be started");
        }
    }
}
