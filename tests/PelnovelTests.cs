using System.Collections.Generic;
using System.Linq;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Xunit;
using Polygon = Tekla.Structures.Model.Polygon;

public class PelnovelTests
{
    private static void AssertPoint(double x, double y, double z, Point p)
    {
        Assert.Equal(new[] { x, y, z }, new[] { p.X, p.Y, p.Z }, new PointComparer());
    }

    private class PointComparer : IEqualityComparer<double>
    {
        public bool Equals(double a, double b) => Compare.EQ(a, b);
        public int GetHashCode(double a) => 0;
    }

    private static Polygon Square(double x, double y, double size, bool clockwise)
    {
        var polygon = new Polygon();
        polygon.Points.AddRange(new[] { new Point(x, y), new Point(x + size, y), new Point(x + size, y + size), new Point(x, y + size) });
        if (clockwise)
        {
            polygon.Points.Reverse();
        }
        return polygon;
    }

    [Fact]
    public void SetPlane_NestsLikeAStackAndKeepsRegisteredPointsOnTheirGlobalPlace()
    {
        Tekla.Structures.Model.Model.OpenEmptyModel();
        var model = new pelnovel.Model();
        var p = new Point(10, 0, 0);
        var plane = new SetPlane(model);
        plane.Add(new[] { p });
        plane.Begin(new Point(0, 0, 100), new Vector(0, 1, 0), new Vector(-1, 0, 0));
        AssertPoint(0, -10, -100, p);

        // Read in the current plane: the origin is p.
        plane.Begin(new CoordinateSystem(new Point(p), new Vector(1, 0, 0), new Vector(0, 1, 0)));
        AssertPoint(0, 0, 0, p);
        var q = new Point(5, 0, 0);
        plane.Add(new List<Point> { q });
        plane.End();
        AssertPoint(0, -10, -100, p);
        plane.End();

        AssertPoint(10, 0, 0, p);
        AssertPoint(10, 5, 0, q);
        AssertPoint(1, 2, 3, model.GetWorkPlaneHandler().GetCurrentTransformationPlane().TransformationMatrixToGlobal.Transform(new Point(1, 2, 3)));
    }

    [Fact]
    public void CreatePolygons_ChainsSegmentsEitherWayRoundIntoOneClosedPolygon()
    {
        var a = new Point(0, 0);
        var b = new Point(10, 0);
        var c = new Point(10, 5);
        var d = new Point(0, 5);
        var segments = new List<LineSegment> { new LineSegment(c, b), new LineSegment(a, b), new LineSegment(d, a), new LineSegment(c, d), new LineSegment(new Point(20, 0), new Point(30, 0)) };

        new PolygonOperation.CreatePolygons().Create(segments, out List<Polygon> polygons);

        Assert.Single(polygons);
        Assert.Equal(4, polygons[0].Points.Count);
        Assert.Equal(50, PolygonOperation.SummaryPolygonArea2D(polygons[0].Points.Cast<Point>().ToList()), 6);
    }

    [Fact]
    public void CutLineByPolygon2D_KeepsTheInsidePiecesInOrderOnThe3DSegment()
    {
        var u = new List<Point> { new Point(0, 0), new Point(30, 0), new Point(30, 20), new Point(20, 20), new Point(20, 10), new Point(10, 10), new Point(10, 20), new Point(0, 20) };

        List<LineSegment> pieces = Geo.CutLineByPolygon2D(new LineSegment(new Point(-10, 15, 0), new Point(40, 15, 50)), u, true, false);

        Assert.Equal(2, pieces.Count);
        AssertPoint(0, 15, 10, pieces[0].Point1);
        AssertPoint(10, 15, 20, pieces[0].Point2);
        AssertPoint(20, 15, 30, pieces[1].Point1);
        AssertPoint(30, 15, 40, pieces[1].Point2);

        // Through the inner corner (10, 10), inside on both sides: one piece.
        LineSegment grazing = Geo.CutLineByPolygon2D(new LineSegment(new Point(1.2, 12.3), new Point(23.2, 6.55)), u, true, false).Single();
        AssertPoint(1.2, 12.3, 0, grazing.Point1);
        AssertPoint(23.2, 6.55, 0, grazing.Point2);
    }

    [Fact]
    public void PolygonOperations_UnionMergesOverlappingPolygonsWhateverTheirOrientation()
    {
        var operation = new PolygonOperation();

        var union = operation.PolygonOperations(Square(0, 0, 10, false), Square(5, 5, 10, true), PolygonOperation.PolygonOperationsEnum.UNION);
        var apart = operation.PolygonOperations(Square(0, 0, 10, false), Square(20, 0, 10, false), PolygonOperation.PolygonOperationsEnum.UNION);

        Assert.Single(union);
        Assert.Equal(175, PolygonOperation.SummaryPolygonArea2D(union[0].contourPolygon.Points.Cast<Point>().ToList()), 6);
        Assert.Equal(2, apart.Count);
    }
}
