using System.Windows.Forms;

namespace ActuarialExcelAddin.Forms
{
    public partial class SelectID : Form
    {
        public SelectID()
        {
            InitializeComponent();
        }

        // The list of IDs: single IDs and ranges such as "1-3,7"
        public string DefaultValue
        {
            // Returns the text as typed, without checking the ID syntax.
            get { return tbIDs.Text; }
            set { tbIDs.Text = value; }
        }
    }
}
