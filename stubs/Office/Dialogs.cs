// Acts in the modal dialogs (WinForms forms, message boxes) an add-in shows, as the user sitting
// at Outlook would: list the dialog's controls, set a control's value, click a button.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace OfficeStandIn
{
    public static class Dialogs
    {
        /// <summary>The modal dialog in front, or null.</summary>
        public static Form Active()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        }

        public static IList<string> Describe(Form dialog)
        {
            List<string> lines = new List<string> { string.Format("dialog \"{0}\" ({1})", dialog.Text, dialog.GetType().Name) };
            // Mono's message box draws its text: the user reads it all the same.
            FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null) lines.Add("  message \"" + text.GetValue(dialog) + "\"");
            Describe(dialog, "  ", lines);
            return lines;
        }

        private static void Describe(Control parent, string indent, List<string> lines)
        {
            foreach (Control c in parent.Controls)
            {
                string value = Value(c);
                lines.Add(string.Format("{0}{1} {2} \"{3}\"{4}{5}", indent, c.GetType().Name, c.Name, c.Text, value == null ? "" : " = " + value, c.Enabled ? "" : " (disabled)"));
                Describe(c, indent + "  ", lines);
            }
        }

        private static string Value(Control c)
        {
            if (c is CheckBox) return ((CheckBox)c).Checked.ToString();
            if (c is RadioButton) return ((RadioButton)c).Checked.ToString();
            if (c is DateTimePicker) return ((DateTimePicker)c).Value.ToString("HH:mm dd.MM.yyyy", CultureInfo.InvariantCulture);
            if (c is ComboBox) return "[" + string.Join(", ", ((ComboBox)c).Items.Cast<object>()) + "]";
            if (c is ListView) return "[" + string.Join(", ", ((ListView)c).Items.Cast<ListViewItem>().Select(i => (i.Selected ? "*" : "") + i.Text.Replace("\n", " "))) + "]";
            return null;
        }

        /// <summary>Sets a control (found by name) as the user would: text boxes and combo boxes
        /// take the text (a combo box item of that text is selected), check boxes and option buttons
        /// "true"/"false", a date picker "HH:mm dd.MM.yyyy", a list view selects the item of that text (line breaks as spaces).</summary>
        public static void Set(Form dialog, string name, string value)
        {
            Control c = Find(dialog, name);
            if (c is CheckBox) ((CheckBox)c).Checked = bool.Parse(value);
            else if (c is RadioButton) ((RadioButton)c).Checked = bool.Parse(value);
            else if (c is DateTimePicker) ((DateTimePicker)c).Value = DateTime.ParseExact(value, "HH:mm dd.MM.yyyy", CultureInfo.InvariantCulture);
            else if (c is ComboBox)
            {
                ComboBox box = (ComboBox)c;
                int index = box.FindStringExact(value);
                if (index >= 0) box.SelectedIndex = index; else box.Text = value;
            }
            else if (c is ListView)
            {
                foreach (ListViewItem item in ((ListView)c).Items)
                    item.Selected = item.Text.Replace("\n", " ") == value;
                // A selection may swap the pages of a tab control: Mono then leaves the page it
                // selects hidden, where Windows shows it.
                foreach (TabControl tabs in dialog.Controls.OfType<TabControl>())
                {
                    int index = tabs.SelectedIndex;
                    tabs.SelectedIndex = -1;
                    tabs.SelectedIndex = index;
                }
            }
            else c.Text = value;
        }

        /// <summary>Clicks the button whose name or text (without '&amp;') is given.</summary>
        public static void Click(Form dialog, string nameOrText)
        {
            Button button = Find(dialog, nameOrText) as Button;
            if (button == null)
                throw new ArgumentException(nameOrText + " is no button");
            button.PerformClick();
        }

        private static Control Find(Control parent, string key)
        {
            foreach (Control c in parent.Controls)
                if (c.Name == key || c.Text.Replace("&", "") == key)
                    return c;
            foreach (Control c in parent.Controls)
            {
                Control inner = Find(c, key);
                if (inner != null) return inner;
            }
            if (parent is Form) throw new ArgumentException("no control '" + key + "' in the dialog");
            return null;
        }
    }
}
