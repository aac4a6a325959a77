/*
 * Compares each data file's local creation date with a date read from a downloaded version list
 * and re-downloads the files the user ticks. Three parallel arrays of labels and one of
 * checkboxes, filled in the constructor, let both the startup check and the Update button loop
 * over the files by index. The startup check stores each row's status text so the checkbox
 * handlers can bring it back when a box is cleared. On update, each workbook that is out of date
 * is closed, its file replaced, and the workbook reopened hidden in the running Excel application.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Utilities;

namespace ActuarialExcelAddin.Forms
{
    public partial class Update_Form : Form
    {
        /// <summary>
        /// Indexed by file slot: 0 is the Qx row, 1 the Stat row and 2 the Stocks row, as the
        /// constructor assigns them.
        /// </summary>
        public Label[] localDates = new Label[Constants.filesCount];
        public Label[] remoteDates = new Label[Constants.filesCount];
        public Label[] states = new Label[Constants.filesCount];
        public CheckBox[] toUpdate = new CheckBox[Constants.filesCount];
        /// <summary>
        /// Status text saved at the end of Init_states; it stays null if the version list could not
        /// be downloaded.
        /// </summary>
        public string[] initializedStates = new string[Constants.filesCount];
        /// <summary>
        /// Creating the form also shows it: the constructor ends in ShowDialog, so it does not
        /// return until the dialog closes.
        /// </summary>
        public Update_Form()
        {
            InitializeComponent();
            localDates[0] = QxLocalV;
            localDates[1] = StatLocalV;
            localDates[2] = StockLocalV;
            remoteDates[0] = QxRemoteV;
            remoteDates[1] = StatRemoteV;
            remoteDates[2] = StockRemoteV;
            states[0] = lBelvevelQx;
            states[1] = lBelvevelStat;
            states[2] = lBelvevelStocks;
            toUpdate[0] = CBBelvevelQx;
            toUpdate[1] = CBBelvevelStat;
            toUpdate[2] = CBStocks;
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // Runs before ShowDialog, so the network check finishes before the user sees the
            // window.
            Init_states();
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            ShowDialog();
        }
        private void button1_Click(object sender, EventArgs e)
        {
            // Disposing the modal form closes it and lets ShowDialog in the constructor return.
            Dispose();
        }
        /// <summary>
        /// Fills the local and remote date columns and sets each row to Out of date or Up to date
        /// without downloading any data file.
        /// </summary>
        private void Init_states()
        {
            int i;
            var myWebClient = new WebClient();
            DateTime[] dLocals = new DateTime[Constants.filesCount];
            for (i=0; i < Constants.filesCount;i++)
            {
                if (File.Exists(Constants.paths[i]))
                {
                    // The creation time counts as the local version, because BUpdate_Click stamps
                    // the remote date onto each file it replaces.
                    dLocals[i] = File.GetCreationTime(Constants.paths[i]);
                }
                else
                {
                    // A missing file gets the earliest possible date, so any remote date parsed
                    // for it compares as newer and the row shows Out of date.
                    dLocals[i] = DateTime.MinValue;
                }
                this.localDates[i].Text = dLocals[i].ToString("yyyy-MM-dd");
            }
            Refresh();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                myWebClient.DownloadFile(Constants.VERSIONFILEURL, Constants.DataPath + Constants.VERSIONFILENAME);
            }
            catch (Exception err)
            {
                MessageBox.Show("Downloaded  the file error " + err.Message, "Downloaded the file", MessageBoxButtons.OK);
                // Returning here leaves the remote column at "-" and initializedStates unset.
                return;
            }
            finally
            {
                myWebClient.Dispose();
            }
            string[] lines = File.ReadAllText(Constants.DataPath + Constants.VERSIONFILENAME).Replace('\r', ' ').Split('\n');
            DateTime[] dRemotes = new DateTime[Constants.filesCount];
            i = 0;
            // Only lines that split on single spaces into exactly two fields count; the second
            // field is parsed as a date and the n-th such line feeds slot n, so the list order
            // must match the file order.
            foreach (String line in lines)
            {
                string[] cols = line.Split(' ');
                if (cols.Length == 2)
                {
                    dRemotes[i] = Convert.ToDateTime(cols[1]);
                    this.remoteDates[i].Text = dRemotes[i].ToString("yyyy-MM-dd");
                    Refresh();
                    i++;
                }
            }
            bool[] toUpdate = new bool[Constants.filesCount];
            for (i = 0; i < Constants.filesCount; i++)
            {
                // Slots with no parsed line keep the default DateTime, which is never later than a
                // local date, so they read Up to date.
                if (dRemotes[i] > dLocals[i])
                {
                    toUpdate[i] = true;
                    this.states[i].Text = "Out of date";
                }
                else
                {
                    this.states[i].Text = "Up to date";
                }
                if (!this.toUpdate[i].Checked)
                {
                    toUpdate[i] = false;
                }
                Refresh();
            }
            // Saved so that clearing a checkbox restores this text in place of "Selected".
            initializedStates[0] = this.states[0].Text;
            initializedStates[1] = this.states[1].Text;
            initializedStates[2] = this.states[2].Text;
        }

        /// <summary>
        /// Runs the same comparison again, then downloads only rows that are both ticked and out of
        /// date.
        /// </summary>
        private void BUpdate_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            int i;
            DateTime[] dLocals = new DateTime[Constants.filesCount];
            for (i = 0; i < Constants.filesCount; i++)
            {
                if (File.Exists(Constants.paths[i]))
                {
                    dLocals[i] = File.GetCreationTime(Constants.paths[i]);
                }
                else
                {
                    dLocals[i] = DateTime.MinValue;
                }
                this.localDates[i].Text = dLocals[i].ToString("yyyy-MM-dd");
                Refresh();
            }
            using (WebClient myWebClient = new WebClient())
            {
                // With no proxy set, requests go directly to the server.
                myWebClient.Proxy = null;
                try
                {
                    myWebClient.DownloadFile(Constants.VERSIONFILEURL, Constants.DataPath + Constants.VERSIONFILENAME);
                }
                catch (Exception err)
                {
                    MessageBox.Show("Downloaded  the file error " + err.Message, "Downloaded the file", MessageBoxButtons.OK);
                    return;
                }
            }
            string[] lines = File.ReadAllText(Constants.DataPath + Constants.VERSIONFILENAME).Replace('\r', ' ').Split('\n');
            DateTime[] dRemotes = new DateTime[Constants.filesCount];
            i = 0;
            foreach (String line in lines)
            {
                string[] cols = line.Split(' ');
                if (cols.Length == 2)
                {
                    dRemotes[i] = Convert.ToDateTime(cols[1]);
                    this.remoteDates[i].Text = dRemotes[i].ToString("yyyy-MM-dd");
                    Refresh();
                    i++;
                }
            }
            bool[] toUpdate = new bool[Constants.filesCount];
            for (  i = 0; i < Constants.filesCount; i++)
            {
                if (dRemotes[i] > dLocals[i])
                {
                    toUpdate[i] = true;
                    this.states[i].Text = "Out of date";
                }
                else
                {
                    this.states[i].Text = "Up to date";
                }
                if (!this.toUpdate[i].Checked)
                {
                    toUpdate[i] = false;
                    // Unticked rows show "-" and are skipped by the download loop below.
                    this.states[i].Text = "-";
                }
                Refresh();
            }
            for (int j = 0; j < Constants.filesCount; j++)
            {
                if (toUpdate[j])             
                {
                    string url = Constants.urls[j];
                    using (WebClient myWebClient = new WebClient())
                    {
                        myWebClient.Proxy = null;
                        try
                        {
                            // Turned off so Excel shows no prompts while the workbook is closed
                            // and reopened; both the success and error paths turn it back on.
                            Globals.ThisAddIn.Application.DisplayAlerts = false;
                            states[j].Text = "Downloading";
                            // A failed download deletes its file: the data file is replaced only once the new one is here
                            myWebClient.DownloadFile(url, Constants.paths[j] + ".tmp");
                            ((Microsoft.Office.Interop.Excel._Workbook)Globals.ThisAddIn.Workbooks[j]).Close(Missing.Value, Missing.Value, Missing.Value);
                            // Copy then delete, instead of a move, so an existing data file is
                            // overwritten in place.
                            File.Copy(Constants.paths[j] + ".tmp", Constants.paths[j], true);
                            File.Delete(Constants.paths[j] + ".tmp");
                            // Stamping the remote date makes a later check see local equal to
                            // remote, so the row reads Up to date.
                            File.SetCreationTime(Constants.paths[j], dRemotes[j]);
                            // The thirteenth argument, AddToMru, is false, so the reopened file is
                            // not added to Excel's recent files list; the new workbook replaces
                            // the old reference in the same slot.
                            Globals.ThisAddIn.Workbooks[j] = Globals.ThisAddIn.Application.Workbooks.Open(Constants.paths[j], Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, false, 
                                Missing.Value, Missing.Value);
                            // Hides the reopened workbook's window.
                            Globals.ThisAddIn.Workbooks[j].Windows[1].Visible = false;
                            states[j].Text = "Up To Date";
                            localDates[j].Text = dRemotes[j].ToString("yyyy-MM-dd");
                            Refresh();
                            Globals.ThisAddIn.Application.DisplayAlerts = true;
                        }
                        catch (Exception ex)
                        {
                            // An error on one file is logged and marks only that row; the loop
                            // goes on to the next file.
                            Globals.ThisAddIn.Logger.WriteLog("Error in update software: " + ex.Message);
                            states[j].Text = "Error";
                            Globals.ThisAddIn.Application.DisplayAlerts = true;
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Ticking a box marks its row as Selected; clearing it restores the status from the
        /// startup check, or empty text if that check stopped early.
        /// </summary>
        private void CBBelvevelQx_CheckedChanged(object sender, EventArgs e)
        {
            if ( CBBelvevelQx.Checked)
            {
                lBelvevelQx.Text = "Selected";
            }
            else
            {
                lBelvevelQx.Text = initializedStates[0];
            }
        }

        /// <summary>
        /// Same pattern as the Qx handler, for slot 1.
        /// </summary>
        private void CBBelvevelStat_CheckedChanged(object sender, EventArgs e)
        {
            if (CBBelvevelStat.Checked)
            {
                lBelvevelStat.Text = "Selected";
            }
            else
            {
                lBelvevelStat.Text = initializedStates[1];
            }
        }

        /// <summary>
        /// Same pattern as the Qx handler, for slot 2.
        /// </summary>
        private void CBStocks_CheckedChanged(object sender, EventArgs e)
        {
            if (CBStocks.Checked)
            {
                lBelvevelStocks.Text = "Selected";
            }
            else
            {
                lBelvevelStocks.Text = initializedStates[2];
            }
        }
    }
}
