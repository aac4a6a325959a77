/*
 * Supplies the registration ribbon: GetCustomUI returns its XML from an embedded resource,
 * onGetLabel reads button captions from the Mess resources by control id, and onClick reacts only
 * to the "Enregistrer" button by running MenuFunctions.RegistrationProcess.
 */
using Microsoft.Office.Core;

using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Utilities;

using Office = Microsoft.Office.Core;

namespace ActuarialExcelAddin.Menus
{
    //This class is for the initialisation of the software (i.e. autentification of the contract/licence).
    [ComVisible(true)]
    public class RegistrationMenu : IRibbonExtensibility
    {
        private IRibbonUI ribbon;

        public RegistrationMenu()
        {
        }

        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("ActuarialExcelAddin.Menus.RegistrationMenu.xml");
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        #region Ribbon Callbacks

        /// <summary>
        /// A control id with no entry in Mess gives a null label.
        /// </summary>
        public string onGetLabel(Office.IRibbonControl control)
        {
            return ActuarialExcelAddin.Resources.Mess.ResourceManager.GetString(control.Id);
        }

        public void onClick(Office.IRibbonControl control)
        {
            // A fresh MenuFunctions is created per click, so no instance state carries over
            // between registration attempts.
            if (control.Id == "Enregistrer")
            {
                MenuFunctions menu = new MenuFunctions();
                menu.RegistrationProcess();
            }
        }

        /// <summary>
        /// Same lookup as in NormalMenu: a case-insensitive match on the manifest resource name,
        /// with the full text returned and null when no resource matches.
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

        #endregion
    }
}
