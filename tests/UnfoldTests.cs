using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;
using Model = Tekla.Structures.Model.Model;

public class UnfoldTests
{
    private static ContourPlate Warped()
    {
        Model.OpenEmptyModel();
        return Host.Plate("P", "PL10", new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 1000, 400), new Point(0, 1000, 0));
    }

    private static List<double> Edges(List<Point> points)
    {
        return points.Select((p, i) => System.Math.Round(Distance.PointToPoint(p, points[(i + 1) % points.Count]), 3)).ToList();
    }

    [Fact]
    public void Unfold_LaysAFlatPlateCongruentAtThePickedPointAndLeavesItAsItWas()
    {
        Model.OpenEmptyModel();
        ContourPlate source = Host.Plate("P", "PL10", new Point(100, 200, 300), new Point(100, 1200, 300), new Point(100, 1200, 800), new Point(100, 200, 800));

        List<ContourPlate> pieces = Host.Unfold(source).OfType<ContourPlate>().ToList();

        Assert.Equal("(5000,0,0) (6000,0,0) (6000,500,0) (5000,500,0)", Host.Text(Host.Points(pieces.Single())));
        Assert.Equal("P", pieces[0].Name);
        Assert.Equal("PL10", pieces[0].Profile.ProfileString);
        source.Select();
        Assert.Equal("(100,200,300) (100,1200,300) (100,1200,800) (100,200,800)", Host.Text(Host.Points(source)));
    }

    [Fact]
    public void Unfold_TurnsTheTwoPiecesOfAWarpedPlateAboutTheirFoldEdgeAndWeldsThemWithTheFoldAngle()
    {
        ContourPlate source = Warped();

        List<ModelObject> added = Host.Unfold(source, "textAngleType", 1, "TextAngleFormat", 4, "textAnglePref", "<", "textAnglePost", ">");

        List<ContourPlate> pieces = added.OfType<ContourPlate>().ToList();
        Assert.Equal(2, pieces.Count);
        Assert.Equal(Edges(Host.Points(source).Take(3).ToList()), Edges(Host.Points(pieces[0])));
        Assert.Equal(Edges(new[] { 0, 2, 3 }.Select(i => Host.Points(source)[i]).ToList()), Edges(Host.Points(pieces[1])));
        Assert.Equal("(5000,0,0) (6000,1077,0)", Host.Text(new[] { Host.Points(pieces[0])[0], Host.Points(pieces[0])[2] }));
        Assert.Equal("(5000,0,0) (6000,1077,0)", Host.Text(Host.Points(pieces[1]).Take(2)));
        Assert.True(Host.Points(pieces[0])[1].Y < Host.Points(pieces[0])[1].X * 1.077033 - 5385.165, "the first piece lies on one side of the fold edge");
        Assert.True(Host.Points(pieces[1])[2].Y > Host.Points(pieces[1])[2].X * 1.077033 - 5385.165, "the second piece on the other");
        Weld weld = added.OfType<Weld>().Single();
        Assert.Equal(new[] { pieces[0].Identifier.ID, pieces[1].Identifier.ID }, new[] { weld.MainObject.Identifier.ID, weld.SecondaryObject.Identifier.ID });
        Assert.Equal("<30.45>", weld.ReferenceText);
    }

    [Fact]
    public void Unfold_AddsTheOutlineWithThePiecesOrKeepsOnlyTheOutlineAboveThemWithItsSeamBeams()
    {
        List<ContourPlate> both = Host.Unfold(Warped(), "typeResult", 1, "distanceOne", 100).OfType<ContourPlate>().ToList();
        List<ModelObject> outlineOnly = Host.Unfold(Warped(), "typeResult", 2, "distanceOne", 100, "unliCreate", 1, "bigAttach", 1);

        Assert.Equal(3, both.Count);
        Assert.Equal(both[0].Name, both[2].Name);
        Assert.Equal(Host.Area(both[0]) + Host.Area(both[1]), Host.Area(both[2]), 1);
        Assert.All(Host.Points(both[2]), p => Assert.Equal(0, p.Z, 6));
        ContourPlate outline = outlineOnly.OfType<ContourPlate>().Single();
        Assert.Equal(Host.Area(both[2]), Host.Area(outline), 1);
        Assert.All(Host.Points(outline), p => Assert.Equal(100, p.Z, 6));
        Beam seam = outlineOnly.OfType<Beam>().Single();
        Assert.Equal("(5000,0,100) (6000,1077,100)", Host.Text(new[] { seam.StartPoint, seam.EndPoint }));
        Assert.Equal("SEAM", seam.Name);
        Assert.Equal(seam.Identifier.ID, outlineOnly.OfType<Weld>().Single(w => w.MainObject.Identifier.ID == outline.Identifier.ID).SecondaryObject.Identifier.ID);
    }

    [Fact]
    public void Unfold_CarriesANeighbourStandingOnThePlateIntoTheLayoutWhereItMarksItsPiece()
    {
        List<ModelObject> separate = Host.Unfold(Host.Bent(), "nbpNames", "RIB", "neiNegVolCreate", 0, "neiProfilesCreate", 1, "neiAttach", 1);
        List<ModelObject> matched = Host.Unfold(Host.Bent(), "nbpNames", "RIB", "neiProfilesCreate", 2);

        ContourPlate flat = separate.OfType<ContourPlate>().First();
        List<BooleanPart> cuts = separate.OfType<BooleanPart>().ToList();
        Assert.Equal(2, cuts.Count);
        Assert.All(cuts, c => Assert.Equal(flat.Identifier.ID, c.Father.Identifier.ID));
        Assert.Equal("(5000,504,5) (5600,504,5) (5000,496,5) (5600,496,5)", Host.Text(cuts.SelectMany(c => new[] { ((Beam)c.OperativePart).StartPoint, ((Beam)c.OperativePart).EndPoint })));
        List<Beam> marks = separate.OfType<Beam>().ToList();
        Assert.Equal("(5000,504,5) (5600,504,5) (5000,496,5) (5600,496,5)", Host.Text(marks.SelectMany(b => new[] { b.StartPoint, b.EndPoint })));
        Assert.All(marks, b => Assert.Contains(separate.OfType<Weld>(), w => w.SecondaryObject.Identifier.ID == b.Identifier.ID));
        Beam between = matched.OfType<Beam>().Single();
        Assert.Equal("1*8", between.Profile.ProfileString);
        Assert.Equal("(5000,500,5) (5600,500,5)", Host.Text(new[] { between.StartPoint, between.EndPoint }));
        Assert.Empty(matched.OfType<BooleanPart>());
        Assert.Single(Host.All().OfType<ContourPlate>(), p => p.Name == "RIB");
    }

    [Fact]
    public void Unfold_MarksThePiecesFramesTheLayoutAndCopiesTheSourceAttributes()
    {
        ContourPlate source = Host.Bent();
        source.SetUserProperty("COMMENT", "bent");

        List<ModelObject> added = Host.Unfold(source, "levCreate", 1, "levRefer", 1, "levUDA", "PIECE", "recCalculate", 1, "recLength", "1000 2000;3000",
            "CopyPartPos", "POS", "CopyNumberOfParts", "COUNT", "CopyUDA01", "COMMENT", "plPrefix", "A", "pl2Prefix", "B");

        List<ContourPlate> plates = added.OfType<ContourPlate>().ToList();
        Assert.Equal(new[] { "A", "B", "" }, plates.Select(p => p.PartNumber.Prefix));
        Assert.Equal("(5300,500,5) (4750,500,5)", Host.Text(added.OfType<Beam>().Select(b => b.StartPoint)));
        Assert.Equal(new[] { "LEVEL", "LEVEL" }, added.OfType<Beam>().Select(b => b.Name));
        Assert.Equal(new[] { 1, 2 }, added.OfType<Beam>().Select(b => { int n = 0; b.GetUserProperty("PIECE", ref n); return n; }));
        Assert.Equal("(4500,0,0) (6500,0,0) (6500,1000,0) (4500,1000,0)", Host.Text(Host.Points(plates[2])));
        Assert.Equal("RECTANGLE", plates[2].Name);
        foreach (ContourPlate piece in plates.Take(2))
        {
            Hashtable texts = new Hashtable();
            int count = 0;
            piece.GetStringUserProperties(ref texts);
            piece.GetUserProperty("COUNT", ref count);
            Assert.Equal(new object[] { "1", "bent" }, new[] { texts["POS"], texts["COMMENT"] });
            Assert.Equal(2, count);
        }
    }

    [Fact]
    public void Unfold_CarriesHolesBoltsAndCutPlanesOntoThePieceTheyLieOn()
    {
        ContourPlate source = Host.Bent();
        Beam cutter = new Beam { StartPoint = new Point(300, 300, -50), EndPoint = new Point(300, 300, 50) };
        cutter.Profile.ProfileString = "PL40*40";
        cutter.Insert();
        new BooleanPart { Father = source, OperativePart = cutter }.Insert();
        cutter.Delete();
        BoltGroup bolts = new BoltGroup { PartToBoltTo = source, PartToBeBolted = source };
        bolts.BoltPositions.AddRange(new[] { new Point(200, 800, 150), new Point(300, 800, 150) });
        bolts.Insert();
        new CutPlane { Father = source, Plane = new Plane { Origin = new Point(900, 0, 0), AxisX = new Vector(0, 1, 0), AxisY = new Vector(0, 0, 1) } }.Insert();

        List<ModelObject> added = Host.Unfold(source);

        List<ContourPlate> pieces = added.OfType<ContourPlate>().ToList();
        Beam hole = (Beam)added.OfType<BooleanPart>().Single(b => b.Father.Identifier.ID == pieces[0].Identifier.ID).OperativePart;
        Assert.Equal("(5300,300,-50) (5300,300,50)", Host.Text(new[] { hole.StartPoint, hole.EndPoint }));
        BoltGroup carried = added.OfType<BoltGroup>().Single(b => b.PartToBoltTo.Identifier.ID == pieces[1].Identifier.ID);
        Assert.Equal("(4750,200,0) (4750,300,0)", Host.Text(carried.BoltPositions.Cast<Point>()));
        CutPlane plane = added.OfType<CutPlane>().Single(c => c.Father.Identifier.ID == pieces[0].Identifier.ID);
        Assert.Equal("(5600,900,0) (-1,0,0)", Host.Text(new[] { plane.Plane.Origin, plane.Plane.AxisX }));
    }

    // The first edge of the root piece, laid along +X from the picked point.
    private static string RootEdge(ContourPlate source, int order)
    {
        return Host.Text(Host.Points(Host.Unfold(source, "unfoldOrder", order).OfType<ContourPlate>().First()).Take(2));
    }

    [Fact]
    public void Unfold_StartsFromTheLargestFirstOrLastPieceAsTheUnfoldOrderSays()
    {
        Assert.Equal("(5000,0,0) (5600,0,0)", RootEdge(Host.Bent(), 0));
        Assert.Equal("(5000,0,0) (6000,0,0)", RootEdge(Host.Bent(), 2));
        Model.OpenEmptyModel();
        ContourPlate risingFirst = Host.Plate("P", "PL10", new Point(0, 600, 0), new Point(0, 1000, 300), new Point(1000, 1000, 300), new Point(1000, 600, 0), new Point(1000, 0, 0), new Point(0, 0, 0));
        Assert.Equal("(5000,0,0) (5500,0,0)", RootEdge(risingFirst, 1));
        Assert.Equal("(5000,0,0) (6000,0,0)", RootEdge(risingFirst, 0));
    }

    [Fact]
    public void Unfold_TakesAPlateBeamAsItsRectangleAndLeavesOtherBeamsAlone()
    {
        Model.OpenEmptyModel();
        Beam plate = new Beam { StartPoint = new Point(0, 0, 0), EndPoint = new Point(2000, 0, 1500) };
        plate.Profile.ProfileString = "PL10*200";
        plate.Insert();
        Beam column = new Beam { StartPoint = new Point(0, 0, 0), EndPoint = new Point(0, 0, 3000) };
        column.Profile.ProfileString = "HEA300";
        column.Insert();

        Assert.Equal("(5000,0,0) (7500,0,0) (7500,200,0) (5000,200,0)", Host.Text(Host.Points(Host.Unfold(plate).OfType<ContourPlate>().Single())));
        Assert.Empty(Host.Unfold(column));
    }

    [Fact]
    public void Unfold_KeepsEachCornerChamferOnItsPieceAndTheWholeCornersOnTheOutline()
    {
        Model.OpenEmptyModel();
        ContourPlate source = new ContourPlate { Name = "P" };
        source.Profile.ProfileString = "PL10";
        source.Contour.ContourPoints.AddRange(new[] { new ContourPoint(new Point(0, 0, 0), new Chamfer(10, 10, Chamfer.ChamferTypeEnum.CHAMFER_LINE)),
            new ContourPoint(new Point(1000, 0, 0), new Chamfer(20, 20, Chamfer.ChamferTypeEnum.CHAMFER_LINE)), new ContourPoint(new Point(1000, 1000, 400), null), new ContourPoint(new Point(0, 1000, 0), null) });
        source.Insert();

        List<ContourPlate> plates = Host.Unfold(source, "typeResult", 1).OfType<ContourPlate>().ToList();

        Assert.Equal(3, plates.Count);
        List<ContourPoint> corners = plates.SelectMany(p => p.Contour.ContourPoints.Cast<ContourPoint>()).Where(c => c.Chamfer.Type == Chamfer.ChamferTypeEnum.CHAMFER_LINE).ToList();
        Assert.Equal("(6000,0,0) (5000,0,0) (6000,0,0)", Host.Text(corners));
        Assert.Equal(new[] { 20.0, 10, 20 }, corners.Select(c => c.Chamfer.X));
        source.Contour.ContourPoints[2] = new ContourPoint(new Point(1000, 1000, 0), null);
        source.Modify();
        Assert.Equal(new[] { 10.0, 20 }, Host.Points(Host.Unfold(source).OfType<ContourPlate>().Single()).Cast<ContourPoint>().Take(2).Select(c => c.Chamfer.X));
    }

    // A plate's depth offset stays with its solid, and a neighbour under a FRONT plate is marked on the face it stands on.
    [Fact]
    public void Unfold_KeepsTheDepthOffsetAndMarksANeighbourUnderAFrontPlateOnItsBottomFace()
    {
        Model.OpenEmptyModel();
        ContourPlate middle = Host.Plate("P", "PL10", new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 500, 0), new Point(0, 500, 0));
        middle.Position.DepthOffset = 20;
        middle.Modify();
        Assert.Equal("(5000,0,20) (6000,0,20) (6000,500,20) (5000,500,20)", Host.Text(Host.Points(Host.Unfold(middle).OfType<ContourPlate>().Single())));

        Model.OpenEmptyModel();
        Host.Plate("RIB", "PL8", new Point(500, 100, 0), new Point(500, 400, 0), new Point(500, 400, -200), new Point(500, 100, -200));
        ContourPlate front = Host.Plate("P", "PL10", new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 500, 0), new Point(0, 500, 0));
        front.Position.Depth = Position.DepthEnum.FRONT;
        front.Modify();
        List<Beam> marks = Host.Unfold(front, "nbpNames", "RIB", "neiProfilesCreate", 1).OfType<Beam>().ToList();
        Assert.Equal(2, marks.Count);
        Assert.All(marks.SelectMany(b => new[] { b.StartPoint, b.EndPoint }), p => Assert.Equal(0, p.Z, 6));
    }
}
