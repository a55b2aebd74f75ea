using System;
using System.Windows.Forms;

using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Plugins;

namespace PribeVik
{
	public partial class PribeVikForm : PluginFormBase
	{
		public PribeVikForm()
		{
			this.InitializeComponent();
		}

		private void ModeChanged(object a, EventArgs b)
		{
			bool c = this.modeSelector.SelectedIndex == 2;
			this.innerTextBox.Enabled = c;
			this.innerCheckBox.Enabled = c;
			c |= this.modeSelector.SelectedIndex == 1;
			this.outerComboBox.Enabled = (this.outerCheckBox.Enabled = c);
			if (c)
			{
				this.subComboBox.Enabled = (this.subCheckBox.Enabled = c);
				this.abb(this.optionsGroup.Controls, this.subComboBox.SelectedIndex == 1, new Control[] { this.subComboBox, this.subCheckBox });
				return;
			}
			this.abb(this.optionsGroup.Controls, c, new Control[0]);
		}

		private void SubOptionChanged(object a, EventArgs b)
		{
			this.abb(this.optionsGroup.Controls, this.subComboBox.SelectedIndex == 1, new Control[] { this.subComboBox, this.subCheckBox });
		}

		private void MarkTextChanged(object a, EventArgs b)
		{
			string c = base.GetAttributeValue<string>(this.markTextBox);
			c = new MarkValueResolver(this).PickMaterial(c);
			base.SetAttributeValue(this.markTextBox, c);
		}

		private void LabelTextChanged(object a, EventArgs b)
		{
			string c = base.GetAttributeValue<string>(this.labelTextBox);
			c = new LabelValueResolver(this).PickProfileSafely(c);
			base.SetAttributeValue(this.labelTextBox, c);
		}

		private void SecondModeChanged(object a, EventArgs b)
		{
			this.extraCheckBox.Enabled = this.extraComboBox.Enabled = (this.secondModeComboBox.SelectedIndex == 1);
		}

		private void TitleTextChanged(object a, EventArgs b)
		{
			string c = base.GetAttributeValue<string>(this.titleTextBox);
			c = new MarkValueResolver(this).PickMaterial(c);
			base.SetAttributeValue(this.titleTextBox, c);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void abb(Control.ControlCollection controls, bool enabled, Control[] except)
		{
			foreach (Control control in controls)
			{
				if (Array.IndexOf(except, control) < 0)
				{
					control.Enabled = enabled;
				}
			}
		}
	}
}
