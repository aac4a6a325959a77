/*
 * Drives the ribbon's service commands through the host: opening and closing the data workbooks,
 * downloading newer data from an update server, choosing the data folder, editing settings and
 * showing the About box. The constructor starts the add-in and then builds a Ribbon over a
 * NormalMenu directly, so no licence is needed. It also empties Constants.DataPath and writes
 * three one-row data workbooks into it. Every setting or registry value a test changes is captured
 * beforehand and written back, either in a finally block or in Dispose. The update tests serve
 * files from a python3 http.server bound to a free loopback port.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ActuarialExcelAddin.Menus;
using ExcelHost;
using Utilities;
using Xunit;

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// The ribbon's service commands, behind the licence check (NormalMenu created by the test), on the run's temporary data folder.
    /// </summary>
    public class ServiceCommandsTests : HostFixture
    {
        readonly Ribbon ribbon;
        /// <summary>
        /// Captured before each test. Dispose restores and saves update_server, and the Settings
        /// test restores new_clean_string in its finally block.
        /// </summary>
        readonly string serverBefore = Utilities.Properties.Settings.Default.update_server;
        readonly bool cleanBefore = Utilities.Properties.Settings.Default.new_clean_string;

        public ServiceCommandsTests()
        {
            host.StartRibbonAddIn();
            ribbon = new Ribbon(new NormalMenu());
            // Every file is removed first, so a file deleted or downloaded by an earlier test
            // can't change this test's data.
            foreach (string file in Directory.GetFiles(Constants.DataPath))
                File.Delete(file);
            DataFile(Constants.AUBINQXPATH, "Qx", 0.01);
            DataFile(Constants.AUBINSTATPATH, "CPPStat", 58700);
            DataFile(Constants.AUBINSTOCKSPATH, "Quotes", 100);
        }

        /// <summary>
        /// Writes a one-row sheet holding the year 2020 and the given value. For example, the 58700
        /// written to the Stat file is what =CPP(2020,1) reads back once the files are open.
        /// </summary>
        static string DataFile(string path, string sheet, double value) => Book(path, sheet, new[] { new object[] { 2020, value } }, sheet, "A1:B1");

        /// <summary>
        /// Helper for commands whose dialog titles aren't checked; the answers are applied in
        /// order.
        /// </summary>
        void Click(string id, params System.Action<Form>[] answers) => Dialogs.Answer(() => ribbon.Click(id), answers);

        [Fact]
        public void OpenFiles_FunctionsReadTheDataFiles_DisableFilesClosesThem()
        {
            Assert.Equal(new[] { "Reactivated" }, Dialogs.Answer(() => ribbon.Click("OpenFiles"), Dialogs.OK));
            Assert.True(ribbon.IsVisible("DisableFiles"));
            Assert.False(ribbon.IsVisible("OpenFiles"));
            // The worksheet function can read the Stat file only while the files are open.
            Assert.Equal(58700.0, Eval("=CPP(2020,1)"));
            Assert.Equal(new[] { "Deactivated" }, Dialogs.Answer(() => ribbon.Click("DisableFiles"), Dialogs.OK));
            Assert.True(ribbon.IsVisible("OpenFiles"));
            // Once DisableFiles has closed the files, the same formula gives #VALUE!.
            Assert.Equal("#VALUE!", Eval("=CPP(2020,1)"));
        }

        [Fact]
        public void OpenFiles_MissingFile_GivesTheErrorMessage()
        {
            File.Delete(Constants.AUBINSTOCKSPATH);
            var texts = new List<string>();
            // Two answers are offered, but Assert.Single requires exactly one message. The message
            // must name the stocks workbook, and OpenFiles stays visible because opening failed.
            Click("OpenFiles", Dialogs.OKAndRead(texts), Dialogs.OKAndRead(texts));
            Assert.StartsWith("Error opening file: ", Assert.Single(texts));
            Assert.Contains("Belvevel Stocks.xlsm", texts[0]);
            Assert.True(ribbon.IsVisible("OpenFiles"));
        }

        [Fact]
        public void UpdateData_MarksNewerFilesAndDownloadsTheTickedOne()
        {
            string served = Path.Combine(dir, "server");
            Directory.CreateDirectory(served);
            // Qx is dated 2000 and so is older than the local copy, while Stat and Stocks are
            // dated 2099 and so are newer. Only the Stat workbook is actually placed on the
            // server.
            File.WriteAllText(Path.Combine(served, "version.txt"), "BelvevelQx 2000-01-01\nBelvevelStat 2099-01-01\nBelvevelStocks 2099-01-01\n");
            DataFile(Path.Combine(served, "Belvevel Stat.xlsm"), "CPPStat", 61600);
            int port = FreePort();
            using (Process server = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory \"{served}\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    // The setting is changed before the wait, and Dispose restores it afterwards.
                    Utilities.Properties.Settings.Default.update_server = $"http://127.0.0.1:{port}/";
                    // Blocks until the server accepts a connection, so the form's first request
                    // doesn't hit a port that isn't listening yet.
                    WaitFor(port);
                    // The files are opened first, so the update has to replace a workbook that is
                    // already open.
                    Click("OpenFiles", Dialogs.OK);
                    string[] before = null, after = null;
                    Click("UpdateData", form =>
                    {
                        before = new[] { "lBelvevelQx", "lBelvevelStat", "lBelvevelStocks" }.Select(n => Dialogs.Find(form, n).Text).ToArray();
                        ((CheckBox)Dialogs.Find(form, "CBBelvevelStat")).Checked = true;
                        ((CheckBox)Dialogs.Find(form, "CBStocks")).Checked = true;     // not on the server: its download fails
                        // After Update, Qx shows "-" because it wasn't ticked, Stat downloaded and
                        // shows "Up To Date", and Stocks shows "Error" because the server has no
                        // such file.
                        Dialogs.Click("Update")(form);
                        after = new[] { "lBelvevelQx", "lBelvevelStat", "lBelvevelStocks" }.Select(n => Dialogs.Find(form, n).Text).ToArray();
                        Dialogs.Click("Close")(form);
                    });
                    Assert.Equal(new[] { "Up to date", "Out of date", "Out of date" }, before);
                    Assert.Equal(new[] { "-", "Up To Date", "Error" }, after);
                    // 61600 is the served value, so the downloaded Stat workbook is the one the
                    // function now reads.
                    Assert.Equal(61600.0, Eval("=CPP(2020,1)"));
                    // The update must leave Excel's alerts switched back on.
                    Assert.True(host.Application.DisplayAlerts);
                    Assert.Equal(100.0, host.Application.Range["'[Belvevel Stocks.xlsm]Quotes'!B1"].Value);   // the old file, still open
                    // The files are closed while the server is still running, before the finally
                    // block kills it.
                    Assert.Equal(new[] { "Deactivated" }, Dialogs.Answer(() => ribbon.Click("DisableFiles"), Dialogs.OK));
                }
                finally
                {
                    // Runs even when an assertion fails, so no server process outlives the test.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void UpdateData_NoServer_GivesTheFormsMessage()
        {
            // A free port has nothing listening on it, so every request to this address fails.
            Utilities.Properties.Settings.Default.update_server = $"http://127.0.0.1:{FreePort()}/";
            // The answers are, in order: OK a first message, handle the form, then OK the message
            // raised by Update. BeginInvoke queues Update and Close to run once the form's message
            // loop is running, and the finally block closes the form even if Update throws.
            var titles = Dialogs.Answer(() => ribbon.Click("UpdateData"), Dialogs.OK, form => form.BeginInvoke((System.Action)(() =>
            {
                try
                {
                    Dialogs.Click("Update")(form);
                }
                finally
                {
                    Dialogs.Click("Close")(form);
                }
            })), Dialogs.OK);
            Assert.Equal(new[] { "Downloaded the file", "Updating Data", "Downloaded the file" }, titles);   // the form opens, its Update says so again
        }

        [Fact]
        public void FichierDonnees_AnotherFolderIsStoredAndAsksForRestart()
        {
            // Mono's folder dialog browses from the user's folders: the folder chosen is made in the user's home
            string chosen = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "aea-tests-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(chosen);
            try
            {
                // The folder dialog is answered by selecting the chosen folder's node and pressing
                // OK; the Restart message that follows is then OKed.
                var titles = Dialogs.Answer(() => ribbon.Click("FichierDonnees"), form =>
                {
                    var tree = (TreeView)Dialogs.Find(form, "FolderBrowserTreeView");
                    tree.SelectedNode = Folder(tree.Nodes, chosen);
                    Dialogs.Click("OK")(form);
                }, Dialogs.OK);
                Assert.Equal(new[] { "Browse For Folder", "Restart" }, titles);
                // The chosen folder is stored as the Data value under index 0.
                Assert.Equal(chosen, LicenceKeyExtractor.GetRegistryValue(0, "Data"));
            }
            finally
            {
                // Puts back the folder the fixture recorded and removes the temporary folder,
                // whether or not the asserts passed.
                LicenceKeyExtractor.SetRegistryValue(0, "Data", DataFolderBefore);
                Directory.Delete(chosen);
            }
        }

        [Fact]
        public void Settings_SavesBothValues_CleanStringFollows()
        {
            try
            {
                // Both controls are changed in a single visit to the form, and OK saves both
                // values.
                Click("Settings", form =>
                {
                    ((CheckBox)Dialogs.Find(form, "cbNewCleanString")).Checked = true;
                    Dialogs.Find(form, "tbUpdateServer").Text = "http://127.0.0.1:8000/";
                    Dialogs.Click("OK")(form);
                });
                Assert.True(Utilities.Properties.Settings.Default.new_clean_string);
                Assert.Equal("http://127.0.0.1:8000/", Utilities.Properties.Settings.Default.update_server);
                // With new_clean_string on, CleanString appends an underscore: "AGE" becomes
                // "AGE_".
                Assert.Equal("AGE_", MenuFunctionsUtilities.CleanString("AGE"));
            }
            finally
            {
                // Only the clean-string flag is restored here. The server setting is restored in
                // Dispose, whose Save therefore stores the original values.
                Utilities.Properties.Settings.Default.new_clean_string = cleanBefore;
            }
        }

        [Fact]
        public void About_ShowsProductVersionAndCopyright()
        {
            string[] labels = null;
            Form about = null;
            Click("About", form =>
            {
                about = form;
                labels = new[] { "labelProductName", "labelVersion", "labelCopyright" }.Select(n => Dialogs.Find(form, n).Text).ToArray();
                Dialogs.Click("OK")(form);
            });
            Assert.Equal(new[] { "Actuarial Excel Add-in", "Version 1.0.0.0", "Copyright © Actuarial Excel Add-in" }, labels);
            // Pressing OK must dispose the form, not merely hide it.
            Assert.True(about.IsDisposed);
        }

        /// <summary>
        /// The node of the folder dialog's tree for a path, opening the nodes on the way as a user would.
        /// </summary>
        static TreeNode Folder(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode node in nodes)
            {
                // RealPath is read by reflection from the node's runtime type, because TreeNode
                // itself has no such member.
                string real = (string)node.GetType().GetProperty("RealPath").GetValue(node);
                if (real == path)
                    return node;
                // Root nodes, which have no parent, are always opened. A deeper node is opened
                // only when the path lies under it: "/home/u" is followed for "/home/u/x", but
                // "/home/u2" is not, because the check includes the "/" separator.
                if (node.Parent == null || path.StartsWith(real + "/"))
                {
                    node.Expand();
                    TreeNode found = Folder(node.Nodes, path);
                    if (found != null)
                        return found;
                }
            }
            // Null means the path was found nowhere under this collection, and the caller goes on
            // to its next sibling.
            return null;
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port. The listener is stopped right
            // away, so the port is free for the server or is left unused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void WaitFor(int port)
        {
            // Up to 100 tries, 100 ms apart, give the server about ten seconds. The method returns
            // quietly even if it never connects, and the later clicks then fail instead.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public override void Dispose()
        {
            // Saved as well as restored, because Settings_SavesBothValues stores its values
            // through the form's OK.
            Utilities.Properties.Settings.Default.update_server = serverBefore;
            Utilities.Properties.Settings.Default.Save();
            base.Dispose();
        }
    }
}
