using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// Answers the modal dialogs (forms and message boxes) that an action opens, in turn, as a user would.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// Runs the action; each dialog it opens is given to the next answer (none left: closed with Cancel). Gives the dialogs' titles.
        /// </summary>
        public static List<string> Answer(Action action, params Action<Form>[] answers)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            // A Windows Forms timer ticks through the message loop, which a modal dialog keeps
            // running, so ticks arrive while action is still blocked in it.
            var timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Copied with ToList because answering closes forms and changes OpenForms. handled
                // keeps a form that has not closed by the next tick from being answered twice.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                {
                    handled.Add(form);
                    seen.Add(form.Text);
                    // Answers go by order of appearance: the third dialog seen gets answers[2].
                    if (seen.Count <= answers.Length)
                        answers[seen.Count - 1](form);
                    else
                        form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>
        /// Types in the dialog's first text box, then clicks the button with that text.
        /// </summary>
        public static Action<Form> Type(string text, string button = "OK") => form =>
        {
            All(form).OfType<TextBox>().First().Text = text;
            Click(button)(form);
        };

        /// <summary>
        /// Throws if no button carries that text.
        /// </summary>
        public static Action<Form> Click(string button) => form => All(form).OfType<Button>().First(b => b.Text == button).PerformClick();

        /// <summary>
        /// Setting DialogResult on a modal form closes it.
        /// </summary>
        public static readonly Action<Form> OK = form => form.DialogResult = DialogResult.OK;

        /// <summary>
        /// OK, keeping the message box's text.
        /// </summary>
        public static Action<Form> OKAndRead(List<string> texts) => form =>
        {
            // The field name must match the message box form's private field; otherwise GetField
            // gives null and this throws.
            texts.Add((string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
            OK(form);
        };

        /// <summary>
        /// Matches by control name or by type name; throws when nothing matches.
        /// </summary>
        public static Control Find(Form form, string name) => All(form).First(c => c.Name == name || c.GetType().Name == name);

        /// <summary>
        /// Depth first, each parent before its children.
        /// </summary>
        static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
