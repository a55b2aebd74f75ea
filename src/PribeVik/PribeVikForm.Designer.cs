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
		#region undocinode_Mediators
		internal class MarkValueResolver
		{
			public MarkValueResolver(Form parentForm)
			{
				this.parentForm = parentForm;
			}

			public String PickMaterial(String matName)
			{
				MaterialSelectionForm dialog = null;
				List<MaterialItem> list = cachedMaterials;
				if (list == null)
				{
					LoadMaterials();
				}
				dialog = new MaterialSelectionForm(cachedMaterials, matName);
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
				ProfileSelectionForm dialog = null;
				List<LibraryProfileItem> list = libraryProfiles;
				if (list == null || parametricProfiles == null)
				{
					LoadProfiles();
				}
				dialog = new ProfileSelectionForm(libraryProfiles, parametricProfiles, ProfName);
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

		internal class LabelValueResolver
		{
			public LabelValueResolver(Form parentForm)
			{
				this.parentForm = parentForm;
			}

			public String PickProfileSafely(String ProfName)
			{
				ProfileSelectionForm dialog = null;
				List<LibraryProfileItem> list = libraryProfiles;
				if (list == null || parametricProfiles == null)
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
				if (dialog.DialogResult != DialogResult.OK)
				{
					return ProfName;
				}
				return dialog.SelectedProfile;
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
	}
}
