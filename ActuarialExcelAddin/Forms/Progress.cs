/*
 * A progress dialog with no control box. The caller sets the maximum, resets the bar, sets the
 * message and increments once per step. Between steps it polls continueProcess, which the Cancel
 * button clears. Finish then fills the bar.
 */
using System;
using System.Windows.Forms;

namespace ActuarialExcelAddin.Forms
{
    public partial class Progress : Form
    {
        // Turns false when the user clicks Cancel: the running process stops at its next step
        public bool continueProcess = true;

        public Progress()
        {
            InitializeComponent();
        }

        public void SetMaximum(int maximum)
        {
            progressBar1.Maximum = maximum;
        }

        public void Reset()
        {
            progressBar1.Value = 0;
        }

        public void Increment()
        {
            // ProgressBar.Increment stops at Maximum, so extra steps do not throw.
            progressBar1.Increment(1);
        }

        public void SetText(string text)
        {
            lMessage.Text = text;
        }

        public void Finish()
        {
            // Fills the bar whatever number of steps actually ran.
            progressBar1.Value = progressBar1.Maximum;
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            // Only raises the flag: the form stays open, and the running loop must check the flag
            // to stop.
            continueProcess = false;
        }
    }
}
