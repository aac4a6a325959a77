// Stand-in for Excel-DNA (ExcelDna.Integration, ExcelDna.IntelliSense) and ExcelDnaDoc (ExcelDna.Documentation),
// which are not served here: only the members the add-in calls. ExcelHost does the runtime's part
// (registering the worksheet functions), with these types.
using System;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Implemented by the add-in: called when Excel loads and unloads it.
    /// </summary>
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    /// <summary>
    /// Describes one argument of a worksheet function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name;
        public string Description;
    }

    /// <summary>
    /// The value of an argument left out of the call.
    /// </summary>
    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();
        private ExcelMissing() { }
    }

    /// <summary>
    /// The value of an argument that refers to an empty cell.
    /// </summary>
    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();
        private ExcelEmpty() { }
    }

    /// <summary>
    /// An error value a worksheet function returns to its cell.
    /// </summary>
    public enum ExcelError
    {
        /// <summary>
        /// Implicitly 0 here; Excel-DNA gives ExcelErrorValue the value 15.
        /// </summary>
        ExcelErrorValue
    }

    public static class ExcelDnaUtil
    {
        /// <summary>
        /// The Excel application that loaded the add-in (set by the host).
        /// </summary>
        public static object Application { get; set; }
    }

    public static class ExcelIntegration
    {
        /// <summary>
        /// With no handler registered this stub hands back the exception itself, where Excel-DNA
        /// returns #VALUE!.
        /// </summary>
        static Func<object, object> unhandledExceptionHandler = ex => ex;

        public static void RegisterUnhandledExceptionHandler(Func<object, object> handler)
        {
            unhandledExceptionHandler = handler;
        }

        /// <summary>
        /// What a worksheet function that threw returns to the cell.
        /// </summary>
        public static object HandleUnhandledException(object exception)
        {
            return unhandledExceptionHandler(exception);
        }
    }
}

namespace ExcelDna.IntelliSense
{
    /// <summary>
    /// Excel's in-cell function tips: nothing to show without Excel's window.
    /// </summary>
    public static class IntelliSenseServer
    {
        public static void Install() { }

        public static void Uninstall() { }
    }
}

namespace ExcelDna.Documentation
{
    /// <summary>
    /// Documents a worksheet function (ExcelDnaDoc).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionDocAttribute : Attribute
    {
        public string Name;
        public string Description;
        public string HelpTopic;
        public string Category;
        public string Summary;
        public string Returns;
        public string Remarks;
        public bool IsThreadSafe;
    }
}
