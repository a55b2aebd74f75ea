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

		private void ResultTypeChanged(object sender, EventArgs e)
		{
			bool enabled = this.resultTypeComboBox.SelectedIndex == 2;
			this.distanceTextBox.Enabled = enabled;
			this.distanceCheckBox.Enabled = enabled;
			enabled |= this.resultTypeComboBox.SelectedIndex == 1;
			this.bigAttachmentComboBox.Enabled = (this.bigAttachmentCheckBox.Enabled = enabled);
			if (enabled)
			{
				this.createUnlistedComboBox.Enabled = (this.createUnlistedCheckBox.Enabled = enabled);
				this.SetEnabled(this.unlistedGroupBox.Controls, this.createUnlistedComboBox.SelectedIndex == 1, new Control[] { this.createUnlistedComboBox, this.createUnlistedCheckBox });
				return;
			}
			this.SetEnabled(this.unlistedGroupBox.Controls, enabled, new Control[0]);
		}

		private void CreateUnlistedChanged(object sender, EventArgs e)
		{
			this.SetEnabled(this.unlistedGroupBox.Controls, this.createUnlistedComboBox.SelectedIndex == 1, new Control[] { this.createUnlistedComboBox, this.createUnlistedCheckBox });
		}

		private void PickUnlistedMaterial(object sender, EventArgs e)
		{
			string material = base.GetAttributeValue<string>(this.unlistedMaterialTextBox);
			material = new MaterialPicker(this).PickMaterial(material);
			base.SetAttributeValue(this.unlistedMaterialTextBox, material);
		}

		private void PickUnlistedProfile(object sender, EventArgs e)
		{
			string profile = base.GetAttributeValue<string>(this.unlistedProfileTextBox);
			profile = new SafeProfilePicker(this).PickProfileSafely(profile);
			base.SetAttributeValue(this.unlistedProfileTextBox, profile);
		}

		private void CreateLevelChanged(object sender, EventArgs e)
		{
			this.levelAttachmentCheckBox.Enabled = this.levelAttachmentComboBox.Enabled = (this.createLevelComboBox.SelectedIndex == 1);
		}

		private void PickLevelMaterial(object sender, EventArgs e)
		{
			string material = base.GetAttributeValue<string>(this.levelMaterialTextBox);
			material = new MaterialPicker(this).PickMaterial(material);
			base.SetAttributeValue(this.levelMaterialTextBox, material);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void SetEnabled(Control.ControlCollection controls, bool enabled, Control[] except)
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
