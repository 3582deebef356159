/*
 * Builds the About window from the executing assembly's metadata. The title attribute names the
 * window and heads a label that fills the form, followed by the assembly version and the
 * description attribute. An OK button docked beneath the label closes the form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MSPANotify.Properties;

namespace MSPANotify
{
    /// <summary>
    /// Shows the notifier's title, version and description. Closing it clears aboutBoxIsActive,
    /// so the About item can open it again.
    /// </summary>
    public class AboutBox1 : Form
    {
        public AboutBox1()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The values of both attributes are read below without a check, so the assembly has to
            // carry both a title and a description.
            var title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            var description = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute));

            Text = "About " + title.Title;
            var label = new Label
            {
                Dock = DockStyle.Fill,
                Text = title.Title + Environment.NewLine + "Version " + assembly.GetName().Version +
                       Environment.NewLine + Environment.NewLine + description.Description
            };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) => Close();

            // As AcceptButton, OK is also clicked by the Enter key.
            AcceptButton = ok;
            Controls.Add(label);
            Controls.Add(ok);

            // Because this is hooked on FormClosed, the flag is cleared however the box closes: by
            // OK, by Enter or by the window frame.
            FormClosed += (sender, e) => Settings.Default.aboutBoxIsActive = false;
        }
    }
}
