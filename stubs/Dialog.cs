// Stand-in for the Tekla Structures API (the host CAD program is not available here): the plug-in dialog frame and its pickers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Plugins;

namespace Tekla.Structures.Dialog
{
    public enum dotdiaUnitTypes_e
    {
        dotdiaUnitLength
    }

    public class FormBase : Form
    {
        // The host's setting: lengths shown with two decimals.
        public static int GetUnitDecimals(dotdiaUnitTypes_e unitType)
        {
            return 2;
        }
    }

    public class PluginFormBase : FormBase
    {
        public T GetAttributeValue<T>(Control control)
        {
            return (T)Convert.ChangeType(ValueOf(control), typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetAttributeValue(Control control, object value)
        {
            if (control is CheckBox box)
            {
                box.Checked = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            else if (control is ComboBox combo)
            {
                combo.SelectedIndex = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            else
            {
                control.Text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        // Hands the bound values to the host; an unchecked CheckBox leaves its attribute out.
        public void Apply()
        {
            List<Control> bound = All(this).Where(c => StructuresExtender.NameOf(c) != null).ToList();
            Dictionary<string, object> values = PluginHost.AppliedValues;
            values.Clear();
            foreach (Control control in bound.Where(c => !(c is CheckBox)))
            {
                values[StructuresExtender.NameOf(control)] = ValueOf(control);
            }
            foreach (CheckBox box in bound.OfType<CheckBox>().Where(b => !b.Checked))
            {
                values.Remove(StructuresExtender.NameOf(box));
            }
        }

        private static object ValueOf(Control control)
        {
            if (control is CheckBox box)
            {
                return box.Checked;
            }
            return control is ComboBox combo ? (object)combo.SelectedIndex : control.Text;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }
    }

    // Binds a control to a plug-in attribute name.
    public class StructuresExtender : Component, IExtenderProvider
    {
        private static readonly ConditionalWeakTable<Control, string> names = new ConditionalWeakTable<Control, string>();

        public bool CanExtend(object extendee)
        {
            return extendee is Control;
        }

        public void SetAttributeName(Control control, string name)
        {
            names.Remove(control);
            names.Add(control, name);
        }

        public string GetAttributeName(Control control)
        {
            return NameOf(control);
        }

        internal static string NameOf(Control control)
        {
            return names.TryGetValue(control, out string name) ? name : null;
        }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    public class MaterialSelectionForm : Form
    {
        private readonly ListBox list;

        public MaterialSelectionForm(List<MaterialItem> materials, string current)
        {
            list = SelectionLayout.Build(this, "Select material", materials.Select(m => m.MaterialName), current);
        }

        public string SelectedMaterial => (string)list.SelectedItem;
    }

    public class ProfileSelectionForm : Form
    {
        private readonly ListBox list;

        public ProfileSelectionForm(List<LibraryProfileItem> library, List<ParametricProfileItem> parametric, string current)
        {
            IEnumerable<string> names = library.Select(p => p.ProfileName).Concat(parametric.Select(p => p.ProfilePrefix));
            list = SelectionLayout.Build(this, "Select profile", names, current);
        }

        public string SelectedProfile => (string)list.SelectedItem;
    }

    // A list of the names with the current one selected, above OK and Cancel.
    internal static class SelectionLayout
    {
        internal static ListBox Build(Form form, string title, IEnumerable<string> names, string current)
        {
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(names.ToArray<object>());
            list.SelectedIndex = list.Items.IndexOf(current ?? "");
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            form.Text = title;
            form.ClientSize = new Size(260, 300);
            form.StartPosition = FormStartPosition.CenterParent;
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.Add(list);
            form.Controls.Add(buttons);
            return list;
        }
    }
}
