using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The current folder and the environment are the process's own, shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace USBAutorun.Tests
{
    /// <summary>
    /// Under Mono only the first thread that runs a message loop gets working events, so one STA
    /// thread runs it for the whole test run and every form is made and driven on it.
    /// </summary>
    static class Ui
    {
        const int TimeoutMs = 15000;
        static Control _anchor;

        static Ui()
        {
            // The thread must not touch Ui's static fields while this constructor waits for it.
            var ready = new ManualResetEvent(false);
            Control anchor = null;
            var thread = new Thread(() =>
            {
                anchor = new Control();
                IntPtr handle = anchor.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            _anchor = anchor;
        }

        /// <summary>
        /// Runs f on the UI thread; a modal box left open makes this fail instead of hang.
        /// </summary>
        public static T Run<T>(Func<T> f)
        {
            IAsyncResult result = _anchor.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(TimeoutMs), "the UI thread did not answer in time");
            return (T)_anchor.EndInvoke(result);
        }

        public static void Run(Action a)
        {
            Run(() => { a(); return true; });
        }

        /// <summary>
        /// Starts what opens a modal box, which returns only when the box is answered.
        /// </summary>
        public static void Post(Action a)
        {
            _anchor.BeginInvoke(a);
        }

        public static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TimeoutMs);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public static Form WaitForForm(Func<Form, bool> match)
        {
            Form found = null;
            WaitUntil(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f))) != null, "a form");
            return found;
        }
    }

    /// <summary>
    /// Each test runs in a folder of its own, holding devices.conf and the stand-in's device file.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "usbautorun-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldFolder = Directory.GetCurrentDirectory();
        private USBAutorunForm _form;

        protected UiTest()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("PNP_DEVICES_FILE", Path.Combine(Folder, "pnp-devices.txt"));
            File.WriteAllText(Environment.GetEnvironmentVariable("PNP_DEVICES_FILE"), "");
        }

        /// <summary>
        /// Plugs a device in the stand-in's device file, and gives its watcher time to see it.
        /// </summary>
        protected static void Plug(string id, string name)
        {
            File.AppendAllText(Environment.GetEnvironmentVariable("PNP_DEVICES_FILE"), id + "\t" + name + "\n");
            Thread.Sleep(600);
        }

        protected static void Unplug(string id)
        {
            string file = Environment.GetEnvironmentVariable("PNP_DEVICES_FILE");
            File.WriteAllLines(file, File.ReadAllLines(file).Where(line => !line.StartsWith(id + "\t")));
            Thread.Sleep(600);
        }

        /// <summary>
        /// Writes devices.conf in the layout the program saves: DataSet XML with its schema.
        /// </summary>
        protected static void WriteDevicesConf(string version, params DeviceEntity[] devices)
        {
            const string column = "<xs:element type='xs:string' minOccurs='0' name=";
            File.WriteAllText("devices.conf", "<Devices><xs:schema id='Devices' xmlns='' xmlns:xs='http://www.w3.org/2001/XMLSchema'"
                + " xmlns:msdata='urn:schemas-microsoft-com:xml-msdata'><xs:element name='Devices' msdata:IsDataSet='true'>"
                + "<xs:complexType><xs:choice minOccurs='0' maxOccurs='unbounded'><xs:element name='DevicesHeader'><xs:complexType>"
                + "<xs:sequence>" + column + "'Version'/></xs:sequence></xs:complexType></xs:element><xs:element name='Devices'>"
                + "<xs:complexType><xs:sequence>" + column + "'ID'/>" + column + "'Name'/>" + column + "'FilePathName'/>"
                + "</xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema>"
                + "<DevicesHeader><Version>" + version + "</Version></DevicesHeader>"
                + string.Concat(devices.Select(d => "<Devices><ID>" + SecurityElement.Escape(d.DeviceID) + "</ID><Name>" + d.DeviceName
                    + "</Name><FilePathName>" + d.FilePathName + "</FilePathName></Devices>")) + "</Devices>");
        }

        /// <summary>
        /// Makes and shows the main form as Application.Run does, and waits for it to hide to the tray.
        /// </summary>
        protected USBAutorunForm Start()
        {
            _form = Ui.Run(() => { var form = new USBAutorunForm(); form.Show(); return form; });
            Ui.WaitUntil(() => !_form.Visible, "the window to hide on first show");
            return _form;
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Finds a control by name; call it on the UI thread.
        /// </summary>
        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        protected static string Log(Form form)
        {
            return Ui.Run(() => Find<TextBox>(form, "textBoxLog").Text);
        }

        protected static void WaitForLog(Form form, string text)
        {
            Ui.WaitUntil(() => Find<TextBox>(form, "textBoxLog").Text.Contains(text), "\"" + text + "\" in the log");
        }

        protected static ToolStripItem ToolStripItem(Form form, string name)
        {
            // Mono's Items.Find does not look into drop-down menus.
            return Ui.Run(() => Find<ToolStrip>(form, "toolStripTop").Items.Cast<ToolStripItem>()
                .SelectMany(item => new[] { item }.Concat((item as ToolStripDropDownItem)?.DropDownItems.Cast<ToolStripItem>() ?? new ToolStripItem[0]))
                .First(item => item.Name == name));
        }

        protected static ToolStripItem TrayMenuItem(Form form, string name)
        {
            return Ui.Run(() => Field<NotifyIcon>(form, "notifyIcon").ContextMenuStrip.Items[name]);
        }

        /// <summary>
        /// Opens the device dialog through the toolbar menu item; it stays open, modal.
        /// </summary>
        protected static Form OpenDevicesDialog(Form form, string menuItem)
        {
            ToolStripItem item = ToolStripItem(form, menuItem);
            Ui.Post(() => item.PerformClick());
            return Ui.WaitForForm(f => f is USBDevicesForm);
        }

        /// <summary>
        /// Answers the modal box with this caption by clicking its button with this text.
        /// </summary>
        protected static void Answer(string caption, string button)
        {
            Form box = Ui.WaitForForm(f => !(f is USBDevicesForm) && f.Text == caption);
            Ui.Run(() => box.Controls.OfType<Button>().First(c => c.Text == button).PerformClick());
            Ui.WaitUntil(() => !box.Visible, "the \"" + caption + "\" box to close");
        }

        public void Dispose()
        {
            if (_form != null)
                Ui.Run(() =>
                {
                    Field<System.ComponentModel.BackgroundWorker>(_form, "backgroundWorker").CancelAsync();
                    if (!_form.IsDisposed)
                    {
                        NotifyIcon tray = Field<NotifyIcon>(_form, "notifyIcon");
                        tray.Visible = false;
                        tray.Dispose();
                        _form.Dispose();
                    }
                });
            Directory.SetCurrentDirectory(_oldFolder);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
