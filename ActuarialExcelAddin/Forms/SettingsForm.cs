/*
 * Edits two user settings. The constructor loads the checkbox and the server text from the saved
 * settings. OK writes both back and saves them. Cancel closes the form without writing anything.
 */
using System;
using System.Windows.Forms;

namespace ActuarialExcelAddin.Forms
{
    public partial class SettingsForm : Form
    {
        public SettingsForm()
        {
            InitializeComponent();
            cbNewCleanString.Checked = Utilities.Properties.Settings.Default.new_clean_string;
            tbUpdateServer.Text = Utilities.Properties.Settings.Default.update_server;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            Utilities.Properties.Settings.Default.new_clean_string = cbNewCleanString.Checked;
            Utilities.Properties.Settings.Default.update_server = tbUpdateServer.Text;
            // Without Save the new values last only while this session runs.
            Utilities.Properties.Settings.Default.Save();
        }
    }
}
