using ActuarialExcelAddin.Menus;
using System;
using System.Collections.Generic;
using Utilities;
using Excel = Microsoft.Office.Interop.Excel;

namespace ActuarialExcelAddin
{
    public partial class ThisAddIn
    {
        // Use our custom wrapper logger.
        public Logger Logger { get; private set; }

        // True while the data files are open (OpenFiles)
        public bool isActive { get; private set; }

        // The data workbooks opened by OpenFiles: Qx, Stat, Stocks
        public List<Excel.Workbook> Workbooks { get; set; } = new List<Excel.Workbook>();

        /// <summary>
        /// Reading Constants.DataPath runs the static initialization of Constants, which reads the
        /// registry and creates the data folder. Shutdown writes through this Logger, so Startup
        /// must run before Shutdown.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Logger = new Logger(Constants.DataPath + "ActuarialExcelAddin.log");
            Logger.WriteLog("Add-in started");
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            Logger.WriteLog("Add-in stopped");
        }

        public void Activate()
        {
            isActive = true;
        }

        public void DeActivate()
        {
            isActive = false;
        }

        /// <summary>
        /// The ribbon handed to Office: the full menu with a valid licence, else the registration menu.
        /// </summary>
        public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The menu is chosen when Office asks for it, from the licence stored at that moment.
            if (Registration.HasValidLicenseKey())
            {
                return new NormalMenu();
            }
            return new RegistrationMenu();
        }

        #region VSTO generated code

        private void InternalStartup()
        {
            // InternalStartup is called from the constructor, so both handlers are attached before
            // the host raises Startup.
            this.Startup += new EventHandler(ThisAddIn_Startup);
            this.Shutdown += new EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
