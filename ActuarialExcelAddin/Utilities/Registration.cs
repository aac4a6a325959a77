/*
 * Handles the licence key stored in the local-machine hive. The singleton shows a dialog built in
 * code, prefilled with the stored key, and stores the trimmed entry on OK. The static check reads
 * the key back and asks the licence server to validate it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// The licence: the key entered by the user, stored in the registry and checked by the licence server.
    /// </summary>
    public class Registration
    {
        const string LICENCEKEY = "LicenceKey";

        public static Registration Instance { get; } = new Registration();

        /// <summary>
        /// Shows the registration form; on OK the key entered is stored.
        /// </summary>
        public DialogResult ShowRegistrationForm()
        {
            using (Form form = new Form())
            {
                // An absent key or value reads as an empty string, so the box then starts blank.
                TextBox keyBox = new TextBox() { Location = new Point(12, 30), Width = 300, Text = LicenceKeyExtractor.GetRegistryValue(1, LICENCEKEY).ToString() };
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 62) };
                Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 62) };
                form.Text = "Registration";
                form.ClientSize = new Size(324, 97);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.Controls.AddRange(new Control[] { new Label() { Text = "Licence key", Location = new Point(12, 9), AutoSize = true }, keyBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                // Modal: the buttons' DialogResult values close the form, while AcceptButton and
                // CancelButton map Enter and Escape to them.
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Stored trimmed, so " ABC " becomes "ABC". Cancel leaves the stored key
                    // untouched.
                    LicenceKeyExtractor.SetRegistryValue(1, LICENCEKEY, keyBox.Text.Trim());
                }
                return result;
            }
        }

        public static bool HasValidLicenseKey()
        {
            string key = LicenceKeyExtractor.GetRegistryValue(1, LICENCEKEY).ToString();
            // An empty key fails without contacting the server, because && short-circuits.
            return key != "" && LicenceServer.Validate(key);
        }
    }
}
