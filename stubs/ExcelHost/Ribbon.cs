// Stand-in for Office's ribbon: reads the add-in's ribbon XML, calls its onLoad callback, asks each control's label and visibility
// through getLabel and getVisible, and clicks a control by calling its onAction callback, as Office does.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace ExcelHost
{
    public class Ribbon : IRibbonUI
    {
        class Control : IRibbonControl
        {
            public string Id { get; set; }
        }

        readonly IRibbonExtensibility menu;
        readonly XDocument xml;

        public Ribbon(IRibbonExtensibility menu)
        {
            this.menu = menu;
            xml = XDocument.Parse(menu.GetCustomUI("Microsoft.Excel.Workbook"));
            Call(xml.Root.Attribute("onLoad")?.Value, this);
        }

        public IRibbonExtensibility Menu => menu;

        /// <summary>
        /// Office reads every label and visibility again: here, the controls are printed anew.
        /// </summary>
        public void Invalidate()
        {
            Console.Write(Show());
        }

        /// <summary>
        /// Each control of the XML: its id, label and whether it is shown.
        /// </summary>
        public string Show()
        {
            var text = new StringBuilder();
            foreach (XElement control in Controls())
            {
                var c = new Control { Id = control.Attribute("id").Value };
                object label = Call(control.Attribute("getLabel")?.Value, c) ?? control.Attribute("label")?.Value;
                object visible = Call(control.Attribute("getVisible")?.Value, c) ?? true;
                text.AppendLine($"[{c.Id}] {label}{((bool)visible ? "" : " (hidden)")}");
            }
            return text.ToString();
        }

        public bool IsVisible(string id) => (bool)(Call(Find(id).Attribute("getVisible")?.Value, new Control { Id = id }) ?? true);

        public string Label(string id) => (string)Call(Find(id).Attribute("getLabel")?.Value, new Control { Id = id });

        /// <summary>
        /// A click on the control: its onAction callback. An exception from it is printed, and the host goes on.
        /// </summary>
        public void Click(string id)
        {
            try
            {
                Call(Find(id).Attribute("onAction").Value, new Control { Id = id });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[{id}] {(ex is TargetInvocationException ? ex.InnerException : ex)}");
            }
        }

        XElement Find(string id) => Controls().FirstOrDefault(c => c.Attribute("id").Value == id) ?? throw new ArgumentException("No control " + id + " in the ribbon");

        System.Collections.Generic.IEnumerable<XElement> Controls() => xml.Descendants().Where(e => e.Attribute("onAction") != null);

        object Call(string callback, object argument)
        {
            return callback == null ? null : menu.GetType().GetMethod(callback).Invoke(menu, new[] { argument });
        }
    }
}
