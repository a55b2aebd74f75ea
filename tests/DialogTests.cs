using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PribeVik;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Plugins;
using Xunit;

public class DialogTests : IDisposable
{
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    private readonly PribeVikForm form = new PribeVikForm();

    public void Dispose()
    {
        form.Dispose();
    }

    private T Get<T>(string name)
    {
        return (T)typeof(PribeVikForm).GetField(name, Private).GetValue(form);
    }

    private bool[] Enabled(params string[] names)
    {
        return names.Select(n => Get<Control>(n).Enabled).ToArray();
    }

    // Double-clicks the field; a timer answers the modal picker it opens with the choice and the button. Returns what it listed.
    private string[] Pick(string field, string choice, bool ok)
    {
        string[] listed = null;
        using (Timer timer = new Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                Form picker = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f is MaterialSelectionForm || f is ProfileSelectionForm);
                if (picker != null)
                {
                    timer.Stop();
                    ListBox list = picker.Controls.OfType<ListBox>().Single();
                    listed = list.Items.Cast<string>().ToArray();
                    list.SelectedItem = choice;
                    (ok ? picker.AcceptButton : picker.CancelButton).PerformClick();
                }
            };
            timer.Start();
            typeof(Control).GetMethod("OnDoubleClick", Private).Invoke(Get<TextBox>(field), new object[] { EventArgs.Empty });
        }
        return listed;
    }

    // What the plug-in reads from the values the dialog applied.
    private static UnfoldParameters Applied()
    {
        StructuresData data = new StructuresData();
        PluginHost.FillData(data);
        return (UnfoldParameters)typeof(PribeVikPlugin).GetField("parameters", Private).GetValue(new PribeVikPlugin(data));
    }

    [Fact]
    public void UserSetsFieldsPicksFromCatalogAndApplies()
    {
        form.Show();
        ComboBox mode = Get<ComboBox>("resultTypeComboBox");
        string[] fields = { "distanceTextBox", "distanceCheckBox", "bigAttachmentComboBox", "bigAttachmentCheckBox", "createUnlistedComboBox", "createUnlistedCheckBox" };
        mode.SelectedIndex = 2;
        Assert.Equal(new[] { true, true }, Enabled("distanceTextBox", "distanceCheckBox"));
        mode.SelectedIndex = 1;
        Assert.Equal(new[] { false, false, true, true, true, true }, Enabled(fields));
        mode.SelectedIndex = 0;
        Assert.DoesNotContain(true, Enabled(fields));
        mode.SelectedIndex = 2;
        Get<ComboBox>("createUnlistedComboBox").SelectedIndex = 1;
        Assert.Equal(new[] { true, true }, Enabled("unlistedProfileTextBox", "unlistedMaterialTextBox"));
        Get<ComboBox>("createUnlistedComboBox").SelectedIndex = 0;
        Assert.Equal(new[] { false, false, true }, Enabled("unlistedProfileTextBox", "unlistedMaterialTextBox", "createUnlistedComboBox"));
        Get<ComboBox>("createUnlistedComboBox").SelectedIndex = 1;
        Get<ComboBox>("createLevelComboBox").SelectedIndex = 1;
        Assert.Equal(new[] { true, true }, Enabled("levelAttachmentComboBox", "levelAttachmentCheckBox"));

        Assert.Equal(new[] { "S235JR", "S275JR", "S355J2" }, Pick("unlistedMaterialTextBox", "S355J2", true));
        Assert.Equal("S355J2", Get<TextBox>("unlistedMaterialTextBox").Text);
        Pick("unlistedMaterialTextBox", "S235JR", false);
        Assert.Equal("S355J2", Get<TextBox>("unlistedMaterialTextBox").Text);
        Assert.Contains("PL10*200", Pick("unlistedProfileTextBox", "PL10*200", true));
        Get<TextBox>("distanceTextBox").Text = "25";
        Get<Button>("okButton").PerformClick();

        Assert.True(form.IsDisposed);
        UnfoldParameters applied = Applied();
        Assert.Equal(UnfoldParameters.ResultType2.Single, applied.ResultType);
        Assert.Equal(25, applied.Distance);
        Assert.True(applied.CreateUnlisted);
        Assert.Equal("PL10*200", applied.UnlistedProfile);
        Assert.Equal("S355J2", applied.UnlistedMaterial);
    }

    [Fact]
    public void UncheckedSwitchLeavesItsAttributeUnapplied()
    {
        Get<ComboBox>("resultTypeComboBox").SelectedIndex = 2;
        Get<TextBox>("distanceTextBox").Text = "40";
        Get<ComboBox>("levelAttachmentComboBox").SelectedIndex = 2;
        Get<CheckBox>("distanceCheckBox").Checked = false;
        Get<CheckBox>("levelAttachmentCheckBox").Checked = false;
        form.Apply();
        Assert.False(PluginHost.AppliedValues.ContainsKey("distanceOne"));
        UnfoldParameters applied = Applied();
        Assert.Equal(0, applied.Distance);
        Assert.Equal(UnfoldParameters.AttachType.None, applied.LevelAttachment);

        Get<CheckBox>("distanceCheckBox").Checked = true;
        Get<CheckBox>("levelAttachmentCheckBox").Checked = true;
        form.Apply();
        applied = Applied();
        Assert.Equal(40, applied.Distance);
        Assert.Equal(UnfoldParameters.AttachType.Assembly, applied.LevelAttachment);
    }

    [Fact]
    public void ModeBackOnRestoresSeamFieldsByTheSeamChoice()
    {
        ComboBox mode = Get<ComboBox>("resultTypeComboBox");
        ComboBox seam = Get<ComboBox>("createUnlistedComboBox");
        mode.SelectedIndex = 1;
        seam.SelectedIndex = 1;
        mode.SelectedIndex = 0;
        Assert.DoesNotContain(true, Enabled("createUnlistedComboBox", "createUnlistedCheckBox", "unlistedProfileTextBox", "unlistedMaterialTextBox"));
        mode.SelectedIndex = 1;
        Assert.Equal(new[] { true, true, true, true }, Enabled("createUnlistedComboBox", "createUnlistedCheckBox", "unlistedProfileTextBox", "unlistedMaterialTextBox"));
        seam.SelectedIndex = 0;
        mode.SelectedIndex = 0;
        mode.SelectedIndex = 2;
        Assert.Equal(new[] { true, true, false, false }, Enabled("createUnlistedComboBox", "createUnlistedCheckBox", "unlistedProfileTextBox", "unlistedMaterialTextBox"));
    }
}
