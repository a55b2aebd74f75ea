using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Datatype;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;

namespace PribeVik
{
	public partial class PribeVikForm : PluginFormBase
	{
		#region Pickers
		internal class MaterialPicker
		{
			public MaterialPicker(Form parentForm)
			{
				this.parentForm = parentForm;
			}

			public String PickMaterial(String matName)
			{
				if (cachedMaterials == null)
				{
					LoadMaterials();
				}
				using MaterialSelectionForm dialog = new MaterialSelectionForm(cachedMaterials, matName);
				dialog.Icon = parentForm.Icon;
				dialog.ShowDialog();
				if (dialog.DialogResult != DialogResult.OK)
				{
					return matName;
				}
				return dialog.SelectedMaterial;
			}

			private void LoadMaterials()
			{
				Cursor.Current = Cursors.WaitCursor;
				cachedMaterials = new List<MaterialItem>();
				MaterialItemEnumerator enumerator = new CatalogHandler().GetMaterialItems();
				while (enumerator.MoveNext())
				{
					try
					{
						MaterialItem current = enumerator.Current;
						if (current != null)
						{
							cachedMaterials.Add(current);
						}
					}
					catch
					{
					}
				}
				Cursor.Current = Cursors.Default;
			}

			private static System.Collections.Generic.List<MaterialItem> cachedMaterials;

			public Form parentForm;
		}

		internal class ProfilePicker
		{
			public ProfilePicker(Form parentForm)
			{
				this.parentForm = parentForm;
			}

			public String PickProfile(String ProfName)
			{
				if (libraryProfiles == null || parametricProfiles == null)
				{
					LoadProfiles();
				}
				using ProfileSelectionForm dialog = new ProfileSelectionForm(libraryProfiles, parametricProfiles, ProfName);
				dialog.Icon = parentForm.Icon;
				dialog.ShowDialog();
				if (dialog.DialogResult != DialogResult.OK)
				{
					return ProfName;
				}
				return dialog.SelectedProfile;
			}

			private void LoadProfiles()
			{
				Cursor.Current = Cursors.WaitCursor;
				libraryProfiles = new List<LibraryProfileItem>();
				parametricProfiles = new List<ParametricProfileItem>();
				ProfileItemEnumerator enumerator = new CatalogHandler().GetProfileItems();
				while (enumerator.MoveNext())
				{
					try
					{
						ProfileItem current = enumerator.Current;
						if (current is LibraryProfileItem libraryProfileItem)
						{
							if (libraryProfileItem.ProfileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_PL)
							{
								libraryProfiles.Add(libraryProfileItem);
								continue;
							}
						}
						if (current is ParametricProfileItem parametricProfileItem && parametricProfileItem.ProfileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_PL)
						{
							parametricProfiles.Add(parametricProfileItem);
						}
					}
					catch
					{
					}
				}
				Cursor.Current = Cursors.Default;
			}

			private static List<LibraryProfileItem> libraryProfiles;
			private static List<ParametricProfileItem> parametricProfiles;
			public Form parentForm;
		}

		internal class SafeProfilePicker
		{
			public SafeProfilePicker(Form parentForm)
			{
				this.parentForm = parentForm;
			}

			public String PickProfileSafely(String ProfName)
			{
				ProfileSelectionForm dialog = null;
				if (libraryProfiles == null || parametricProfiles == null)
				{
					LoadProfilesSafely();
				}
				try
				{
					dialog = new ProfileSelectionForm(libraryProfiles, parametricProfiles, ProfName);
					dialog.Icon = parentForm.Icon;
					dialog.ShowDialog();
				}
				catch
				{
				}
				using (dialog)
				{
					if (dialog.DialogResult != DialogResult.OK)
					{
						return ProfName;
					}
					return dialog.SelectedProfile;
				}
			}

			private void LoadProfilesSafely()
			{
				Cursor.Current = Cursors.WaitCursor;
				libraryProfiles = new List<LibraryProfileItem>();
				parametricProfiles = new List<ParametricProfileItem>();
				ProfileItemEnumerator enumerator = new CatalogHandler().GetProfileItems();
				while (enumerator.MoveNext())
				{
					try
					{
						ProfileItem current = enumerator.Current;
						if (!(current is LibraryProfileItem))
						{
							continue;
						}
						LibraryProfileItem libraryProfileItem = current as LibraryProfileItem;
						libraryProfiles.Add(libraryProfileItem);
					}
					catch
					{
					}
				}
				Cursor.Current = Cursors.Default;
			}

			private static List<LibraryProfileItem> libraryProfiles;
			private static List<ParametricProfileItem> parametricProfiles;
			public Form parentForm;
		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private StructuresExtender structuresExtender;
		private ComboBox resultTypeComboBox;
		private TextBox distanceTextBox;
		private CheckBox distanceCheckBox;
		private ComboBox bigAttachmentComboBox;
		private CheckBox bigAttachmentCheckBox;
		private GroupBox unlistedGroupBox;
		private ComboBox createUnlistedComboBox;
		private CheckBox createUnlistedCheckBox;
		private TextBox unlistedProfileTextBox;
		private TextBox unlistedMaterialTextBox;
		private ComboBox createLevelComboBox;
		private ComboBox levelAttachmentComboBox;
		private CheckBox levelAttachmentCheckBox;
		private TextBox levelMaterialTextBox;
		private Button okButton;
		private Button cancelButton;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.structuresExtender = new StructuresExtender();
			this.SuspendLayout();
			this.resultTypeComboBox = this.Bind(new ComboBox(), "typeResult", "Pieces", "Pieces and outline", "Outline only");
			this.distanceTextBox = this.Bind(new TextBox(), "distanceOne");
			this.distanceCheckBox = this.Bind(new CheckBox(), "distanceOne");
			this.bigAttachmentComboBox = this.Bind(new ComboBox(), "bigAttach", "None", "Weld");
			this.bigAttachmentCheckBox = this.Bind(new CheckBox(), "bigAttach");
			this.createUnlistedComboBox = this.Bind(new ComboBox(), "unliCreate", "No", "Yes");
			this.createUnlistedCheckBox = this.Bind(new CheckBox(), "unliCreate");
			this.unlistedProfileTextBox = this.Bind(new TextBox(), "unliProfile");
			this.unlistedMaterialTextBox = this.Bind(new TextBox(), "unliMaterial");
			this.createLevelComboBox = this.Bind(new ComboBox(), "levCreate", "No", "Yes");
			this.levelAttachmentComboBox = this.Bind(new ComboBox(), "levAttach", "None", "Weld", "Assembly");
			this.levelAttachmentCheckBox = this.Bind(new CheckBox(), "levAttach");
			this.levelMaterialTextBox = this.Bind(new TextBox(), "levMaterial");
			this.unlistedGroupBox = new GroupBox { Text = "Seam beams", Location = new Point(6, 90), Size = new Size(338, 112) };
			this.okButton = new Button { Text = "OK", Location = new Point(176, 300) };
			this.cancelButton = new Button { Text = "Cancel", Location = new Point(262, 300) };
			this.Row(this, 10, "Result", this.resultTypeComboBox, null);
			this.Row(this, 38, "Distance", this.distanceTextBox, this.distanceCheckBox);
			this.Row(this, 66, "Attachment", this.bigAttachmentComboBox, this.bigAttachmentCheckBox);
			this.Row(this.unlistedGroupBox, 20, "Create", this.createUnlistedComboBox, this.createUnlistedCheckBox);
			this.Row(this.unlistedGroupBox, 48, "Profile", this.unlistedProfileTextBox, null);
			this.Row(this.unlistedGroupBox, 76, "Material", this.unlistedMaterialTextBox, null);
			this.Row(this, 210, "Level marks", this.createLevelComboBox, null);
			this.Row(this, 238, "Level attachment", this.levelAttachmentComboBox, this.levelAttachmentCheckBox);
			this.Row(this, 266, "Level material", this.levelMaterialTextBox, null);
			this.Controls.AddRange(new Control[] { this.unlistedGroupBox, this.okButton, this.cancelButton });
			this.resultTypeComboBox.SelectedIndexChanged += this.ResultTypeChanged;
			this.createUnlistedComboBox.SelectedIndexChanged += this.CreateUnlistedChanged;
			this.createLevelComboBox.SelectedIndexChanged += this.CreateLevelChanged;
			this.unlistedMaterialTextBox.DoubleClick += this.PickUnlistedMaterial;
			this.unlistedProfileTextBox.DoubleClick += this.PickUnlistedProfile;
			this.levelMaterialTextBox.DoubleClick += this.PickLevelMaterial;
			this.okButton.Click += (sender, e) => { this.Apply(); this.Close(); };
			this.cancelButton.Click += (sender, e) => this.Close();
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(350, 334);
			this.Text = "PribeVik";
			this.ResultTypeChanged(this, EventArgs.Empty);
			this.CreateLevelChanged(this, EventArgs.Empty);
			this.ResumeLayout(false);
		}

		// Binds the control to the attribute; a combo box gets its items, the first one selected.
		private T Bind<T>(T control, string attribute, params string[] items) where T : Control
		{
			this.structuresExtender.SetAttributeName(control, attribute);
			if (control is ComboBox combo)
			{
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				combo.Items.AddRange(items);
				combo.SelectedIndex = 0;
			}
			return control;
		}

		// A caption, then the field's switch, then the field.
		private void Row(Control parent, int y, string caption, Control field, CheckBox check)
		{
			parent.Controls.Add(new Label { Text = caption, Location = new Point(10, y + 3), AutoSize = true });
			if (check != null)
			{
				check.Checked = true;
				check.Location = new Point(130, y + 3);
				check.Size = new Size(16, 16);
				parent.Controls.Add(check);
			}
			field.Location = new Point(150, y);
			field.Width = 180;
			parent.Controls.Add(field);
		}
	}
}
