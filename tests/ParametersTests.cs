using System;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

public class ParametersTests
{
    [Fact]
    public void Parameters_UnsetAttributesTakeTheirDefaults()
    {
        UnfoldParameters parameters = Host.Parameters();

        Assert.Equal(UnfoldParameters.ResultType2.None, parameters.ResultType);
        Assert.Equal(0, parameters.Distance);
        Assert.Null(parameters.PartProfile);
        Assert.Null(parameters.PartClass);
        Assert.Null(parameters.PartStartNumber);
        Assert.Equal(new object[] { "PL10*10", "SEAM", 99, 1 }, new object[] { parameters.UnlistedProfile, parameters.UnlistedName, parameters.UnlistedClass, parameters.UnlistedStartNumber });
        Assert.Equal(new object[] { "PL4*4", "NEIGHBOUR", 99, 1.0 }, new object[] { parameters.NeighbourProfile1, parameters.NeighbourName, parameters.NeighbourClass, parameters.NeighbourProfile2 });
        Assert.Equal(new object[] { "LEVEL", "LV", 10.0, UnfoldParameters.LevelReferenceMode.Unset }, new object[] { parameters.LevelName, parameters.LevelPrefix, parameters.LevelLength, parameters.LevelReference });
        Assert.Equal(new object[] { "RECTANGLE", 1, "standard", 0.0 }, new object[] { parameters.RectangleName, parameters.RectangleClass, parameters.NeighbourFilter.FilterText, parameters.NeighbourFilter.Distance });
    }

    [Fact]
    public void Parameters_MapTheAppliedValues()
    {
        Model.OpenEmptyModel();
        UnfoldParameters both = Host.Parameters("typeResult", 1, "distanceOne", 50.0, "plProfile", "PL12", "plClass", 0, "levNameType", 1, "levRefer", 2, "neiAttach", 2, "neiProfilesCreate", 2);
        UnfoldParameters outline = Host.Parameters("typeResult", 2, "distanceOne", 50.0, "plProfile", "PL12*200", "TextAngleFormat", 9, "nbpDistance", -5.0, "unfoldOrder", 2);

        Assert.Equal(new object[] { UnfoldParameters.ResultType2.Double, 0.0, "PL12", null }, new object[] { both.ResultType, both.Distance, both.PartProfile, both.PartClass });
        Assert.Equal(new object[] { "LV", UnfoldParameters.LevelReferenceMode.Bottom, UnfoldParameters.AttachType.Assembly, UnfoldParameters.NeighbourProfilesMode2.MatchPosition },
            new object[] { both.LevelName, both.LevelReference, both.NeighbourAttachment, both.NeighbourProfilesMode });
        Assert.Equal(new object[] { UnfoldParameters.ResultType2.OutlineOnly, 50.0, null, 0, 0.0, UnfoldParameters.UnfoldOrderMode.Second },
            new object[] { outline.ResultType, outline.Distance, outline.PartProfile, outline.TextAngleFormat, outline.NeighbourFilter.Distance, outline.UnfoldOrder });
        Assert.Empty(Host.All());
    }

    [Fact]
    public void NameFilter_MatchesNameAndClassOrTheOnlyOneGiven()
    {
        Func<string, string, UnfoldParameters.NameFilter> filter = (name, partClass) =>
        {
            UnfoldParameters.NameFilter f = new UnfoldParameters.NameFilter("", 0);
            if (name != null)
            {
                f.AddName(name);
            }
            if (partClass != null)
            {
                f.AddClass(partClass);
            }
            return f;
        };
        Beam rib = new Beam { Name = "RIB", Class = "3" };
        Beam other = new Beam { Name = "RIB", Class = "4" };

        Assert.True(filter("RIB", null).Matches(other));
        Assert.True(filter(null, "3").Matches(rib));
        Assert.False(filter(null, "3").Matches(other));
        Assert.True(filter("RIB", "3").Matches(rib));
        Assert.False(filter("RIB", "3").Matches(other));
        Assert.False(filter(null, null).Matches(rib));
    }

    [Fact]
    public void WeldText_ShowsTheAngleAsTheTextSettingsSay()
    {
        Model.OpenEmptyModel();
        ContourPlate a = Host.Plate("A", "PL10", new Point(0, 0, 0), new Point(100, 0, 0), new Point(100, 100, 0));
        ContourPlate b = Host.Plate("B", "PL10", new Point(0, 0, 0), new Point(100, 100, 0), new Point(0, 100, 0));
        double angle = 30.4655 * Math.PI / 180;

        Assert.Equal("30°27'", ModelHelpers.CreateWeld(a, b, true, Host.Parameters(), angle).ReferenceText);
        Assert.Equal("a30.5", ModelHelpers.CreateWeld(a, b, true, Host.Parameters("textAngleType", 1, "TextAngleFormat", 2, "textAnglePref", "a"), angle).ReferenceText);
        Assert.Equal("30.466b", ModelHelpers.CreateWeld(a, b, true, Host.Parameters("textAngleType", 1, "TextAngleFormat", 6, "textAnglePost", "b"), angle).ReferenceText);
        Assert.Equal("", ModelHelpers.CreateWeld(a, b, false, Host.Parameters(), angle).ReferenceText);
    }
}
