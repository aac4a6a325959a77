/*
 * Supplies the add-in's main ribbon: Office fetches its XML from an embedded resource through
 * GetCustomUI, hands the ribbon object to Ribbon_Load, then calls onClick, onGetLabel and
 * onGetVisible by control id. Most clicks are routed to a shared MenuFunctions instance, while the
 * data-folder and About buttons are handled inline. The OpenFiles and DisableFiles buttons swap
 * visibility with the add-in's isActive flag, and invalidating the ribbon after either makes
 * Office re-query the callbacks.
 */
using Microsoft.Office.Core;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utilities;
using Office = Microsoft.Office.Core;

namespace ActuarialExcelAddin.Menus
{
    [ComVisible(true)]
    public class NormalMenu : IRibbonExtensibility
    {
        /// <summary>
        /// Set by Ribbon_Load; it stays null until Office calls that, and the Invalidate calls
        /// below depend on it.
        /// </summary>
        private IRibbonUI ribbon;
        /// <summary>
        /// One MenuFunctions instance is reused for every button, so any state it holds carries
        /// over between clicks.
        /// </summary>
        private MenuFunctions menuFunctions;

        public NormalMenu()
        {
            menuFunctions = new MenuFunctions();
        }

        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("ActuarialExcelAddin.Menus.NormalMenu.xml");
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        #region Ribbon Callbacks

        public void onClick(Office.IRibbonControl control)
        {
            // Dispatches on the control ids defined in the ribbon XML; an id with no case does
            // nothing.
            switch (control.Id)
            {
                case "FeuilleInput":
                    menuFunctions.CreateInputSheet();
                    break;

                case "FeuilleResultats":
                    //It is called when the user asks to create a new results sheets via the menu.
                    menuFunctions.CreateResultSheet("");
                    break;

                case "FeuilleResultatsBatch":
                    //It is called when the user asks to create a new results sheets via the menu.
                    menuFunctions.BatchClick();
                    break;

                case "TableauResultats":
                    break;

                case "ImprimerReleves":
                    menuFunctions.PrintStatements();
                    break;

                case "ColorierOnglets":
                    menuFunctions.ColorTab();
                    break;

                case "ColorierLignes":
                    menuFunctions.ColorLine();
                    break;

                case "CopierParametres":
                    menuFunctions.PrintPivotDescr();
                    break;

                case "FichierDonnees":
                    // The registry value "Data" holds the data folder; the browser opens on it,
                    // and the new path is saved only when the user confirms a different folder,
                    // after which a restart is requested.
                    System.Windows.Forms.FolderBrowserDialog folder_explorer = new FolderBrowserDialog();
                    string directory = LicenceKeyExtractor.GetRegistryValue(0, "Data").ToString();
                    folder_explorer.SelectedPath = directory;
                    if ((folder_explorer.ShowDialog() == DialogResult.OK) && (directory != folder_explorer.SelectedPath))
                    {
                        LicenceKeyExtractor.SetRegistryValue(0, "Data", folder_explorer.SelectedPath);
                        System.Windows.Forms.MessageBox.Show(Resources.Mess.PleaseRestart, "Restart", MessageBoxButtons.OK);
                    }
                    break;

                case "ChangerCle":
                    menuFunctions.RegistrationProcess();
                    break;

                case "About":
                    ActuarialExcelAddin.Forms.AboutBox about = new ActuarialExcelAddin.Forms.AboutBox();
                    _ = about.ShowDialog();
                    // ShowDialog does not dispose the form when it closes, so it is disposed here.
                    about.Dispose();
                    break;

                case "UpdateData":
                    menuFunctions.UpdateData();
                    break;

                case "UpdateSoftware":
                    menuFunctions.UpdateSoftware();
                    break;

                case "Settings":
                    menuFunctions.Settings();
                    break;

                case "Doc":
                    menuFunctions.OpenDoc();
                    break;

                case "OpenFiles":
                    // Activation happens only if OpenFiles reports success, but the ribbon is
                    // refreshed either way so the visible button matches isActive.
                    if (menuFunctions.OpenFiles())
                        Globals.ThisAddIn.Activate();
                    ribbon.Invalidate();
                    break;

                case "DisableFiles":
                    menuFunctions.CloseFiles();
                    Globals.ThisAddIn.DeActivate();
                    ribbon.Invalidate();
                    break;

            }
        }

        public string onGetLabel(Office.IRibbonControl control)
        {
            // Labels come from the Mess resources keyed by control id; a missing key gives null.
            return ActuarialExcelAddin.Resources.Mess.ResourceManager.GetString(control.Id);
        }

        public bool onGetVisible(Office.IRibbonControl control)
        {
            // Exactly one of OpenFiles and DisableFiles is visible at a time; every other control
            // is always visible.
            switch (control.Id)
            {
                case "DisableFiles":
                    return Globals.ThisAddIn.isActive;

                case "OpenFiles":
                    return !Globals.ThisAddIn.isActive;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Finds the embedded resource whose name matches case-insensitively and returns its full
        /// text, or null if no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        #endregion Ribbon Callbacks
    }
}
