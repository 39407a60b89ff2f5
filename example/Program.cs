using System;
using System.Windows.Forms;

namespace LJRichTextBox.Example
{
    /// <summary>
    /// Hosts two LJRichTextBox controls: a highlighted template and a digits-only box.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            var template = new LJRichTextBox { Left = 12, Top = 12, Width = 460 };
            var digits = new LJRichTextBox { Left = 12, Top = 48, Width = 460, RegexValidate = true, RegexValidateText = @"\d" };

            var form = new Form { Text = "LJRichTextBox example", ClientSize = new System.Drawing.Size(484, 84) };
            form.Controls.Add(template);
            form.Controls.Add(digits);
            // Formatting applied before the control's handle exists is dropped under Mono, so the
            // sample template is set once the window is shown.
            form.Shown += (sender, e) => template.Text = "{-Page.Url-}?id={-var.Id-}&t={-Sys.TS13-}";

            Application.Run(form);
        }
    }
}
