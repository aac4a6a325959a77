using System.Reflection;
using System.Windows.Forms;

namespace ActuarialExcelAddin.Forms
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            this.labelProductName.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            this.labelVersion.Text = "Version " + assembly.GetName().Version.ToString();
            this.labelCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            // Reads the label set above, so it must stay after that line: a product "X" gives the
            // title "About X".
            this.Text = "About " + this.labelProductName.Text;
        }
    }
}
