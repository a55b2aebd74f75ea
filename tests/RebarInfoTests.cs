using System.Collections;
using System.Linq;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

public class RebarInfoTests
{
    private static SingleRebar InsertRebar(params Point[] points)
    {
        var rebar = new SingleRebar { Size = "12", RadiusValues = new ArrayList { 30.0 } };
        rebar.Polygon.Points.AddRange(points);
        Assert.True(rebar.Insert());
        return rebar;
    }

    [Fact]
    public void RebarInfo_GivesLegLengthsBendingAnglesAndLongestLeg()
    {
        Tekla.Structures.Model.Model.OpenEmptyModel();
        var l = new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 0)), 0);

        // Each leg to the bar's outer face at a bend (+ d/2), to its centre at a free end.
        Assert.Equal(new[] { 1006.0, 606.0 }, l.Select(s => s.Length));
        Assert.Equal(90, l.BendingYAngles[1], 6);
        Assert.Equal(0, l.IndexOfLongestSegment3D);
        Assert.Equal("12", l.NominalDiameter);

        var u = new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 0), new Point(0, 600, 0)), 0);
        Assert.Equal(new[] { 1006.0, 612.0, 1006.0 }, u.Select(s => s.Length));
        Assert.Equal(new[] { 90.0, 90.0 }, u.BendingYAngles.Skip(1).Select(a => System.Math.Round(a, 6)));
        var bent = new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 300), new Point(500, 600, 800), new Point(500, 0, 800)), 0);
        Assert.Equal(new[] { 1006.0, 682.8, 719.1, 606.0 }, bent.Select(s => System.Math.Round(s.Length, 1)));

        // A first leg straight up (a plain vertical bar, a starter bar) or along -Y.
        Assert.Equal(new[] { 1000.0 }, new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(0, 0, 1000)), 0).Select(s => s.Length));
        Assert.Equal(new[] { 1006.0, 606.0 }, new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(0, 0, 1000), new Point(600, 0, 1000)), 0).Select(s => s.Length));
        var down = new RebarInfo(InsertRebar(new Point(0, 0, 0), new Point(0, -1000, 0), new Point(600, -1000, 0)), 0);
        Assert.Equal(new[] { 0.0, -90.0 }, new[] { down.BendingYAngles[0], down.RotationXAngles[1] }.Select(a => System.Math.Round(a, 6)));

        // Reversed, the geometry keeps each bend's radius with its bend.
        var bar = InsertRebar(new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 0), new Point(0, 600, 0));
        bar.RadiusValues = new ArrayList { 30.0, 50.0 };
        var reversed = new RebarInfo(bar, 0);
        reversed.Reverse();
        Assert.Equal(new[] { 50.0, 30.0 }, reversed.Geometry.BendingRadiuses.Cast<double>());
    }
}
