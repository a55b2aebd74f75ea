using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

using pelnovel;

using PribeVik;

/// <summary>
/// One node of the tree of pieces a plate is unfolded into; the root node drives the whole unfolding
/// </summary>
internal class SheetUnfolder
{
    public static int NodeCounter;

    private readonly Part part;
    private readonly UnfoldParameters parameters;
    private readonly Dictionary<int, Part> neighbours;

    // Shared by every node of one unfolding, owned by the root
    private List<SheetUnfolder> nodes;
    private List<Point> outline;
    private List<Chamfer> chamfers;
    private List<ModelObject> features;
    private List<Tuple<SheetUnfolder, PartCutter>> cutters;
    private List<Beam> seamBeams;
    private List<Part> pieceMarks;
    private ContourPlate outlinePlate;
    private string ownProfile;
    private double thickness;

    // This piece: the outline points L0, L[first] .. L[last] of the source part
    private int first;
    private int last;
    private int number;
    private int foldIndex;
    private double foldAngle;
    private double midZ;
    private ContourPlate plate;
    private CoordinateSystem frame3D;
    private CoordinateSystem frameLayout;
    private List<Point> local;
    private List<Point> layout;

    public SheetUnfolder(Part part, UnfoldParameters parameters, Dictionary<int, Part> neighbours, bool isChild)
    {
        this.part = part;
        this.parameters = parameters;
        this.neighbours = neighbours;
        number = NodeCounter++;
    }

    public SheetUnfolder Parent { get; private set; }

    private SheetUnfolder Root
    {
        get { return Parent == null ? this : Parent.Root; }
    }

    /// <summary>
    /// Reads the part's outline and features in the current plane (the part's own)
    /// </summary>
    public void ReselectFeatures()
    {
        part.Select();
        part.GetReportProperty(DataLookup.GetValue(46990), ref thickness);
        ownProfile = part is ContourPlate ? part.Profile.ProfileString : "PL" + thickness.ToString(CultureInfo.InvariantCulture);
        outline = new List<Point>();
        chamfers = new List<Chamfer>();
        if (part is ContourPlate contourPlate)
        {
            foreach (ContourPoint point in contourPlate.Contour.ContourPoints)
            {
                outline.Add(new Point(point));
                chamfers.Add(point.Chamfer);
            }
        }
        else
        {
            Beam beam = (Beam)part;
            double length = Geo.GetDistanceBeetveenTwoPoints3D(beam.StartPoint, beam.EndPoint);
            Match width = Regex.Match(beam.Profile.ProfileString, @"\*([0-9.]+)");
            double half = double.Parse(width.Groups[1].Value, CultureInfo.InvariantCulture) / 2;
            outline.AddRange(new[] { new Point(0, -half, 0), new Point(length, -half, 0), new Point(length, half, 0), new Point(0, half, 0) });
            chamfers.AddRange(outline.Select(p => new Chamfer()));
        }
        features = new List<ModelObject>();
        foreach (ModelObjectEnumerator enumerator in new[] { part.GetBooleans(), part.GetBolts() })
        {
            while (enumerator.MoveNext())
            {
                features.Add(enumerator.Current as ModelObject);
            }
        }
    }

    /// <summary>
    /// Splits the outline into planar pieces (a fan of triangles from the first point, consecutive triangles in one plane merged),
    /// chooses the root piece and inserts one working plate per piece, in the current plane
    /// </summary>
    public void BuildPlate()
    {
        List<int[]> pieces = new List<int[]>();
        int start = 1;
        for (int i = 2; i < outline.Count - 1; i++)
        {
            Vector normal = Normal(outline, start, i);
            if (Compare.NZ(normal.GetLength()) && !Compare.ZR(Geo.GetVectorLineSegment(outline[i + 1], outline[0]).Dot(normal.GetNormal())))
            {
                pieces.Add(new[] { start, i });
                start = i;
            }
        }
        pieces.Add(new[] { start, outline.Count - 1 });

        int root = 0;
        if (parameters.UnfoldOrder == UnfoldParameters.UnfoldOrderMode.Second)
        {
            root = pieces.Count - 1;
        }
        else if (parameters.UnfoldOrder == UnfoldParameters.UnfoldOrderMode.Default)
        {
            for (int i = 1; i < pieces.Count; i++)
            {
                if (Compare.GT(Normal(outline, pieces[i][0], pieces[i][1]).GetLength(), Normal(outline, pieces[root][0], pieces[root][1]).GetLength()))
                {
                    root = i;
                }
            }
        }

        nodes = new List<SheetUnfolder> { this };
        cutters = new List<Tuple<SheetUnfolder, PartCutter>>();
        seamBeams = new List<Beam>();
        pieceMarks = new List<Part>();
        first = pieces[root][0];
        last = pieces[root][1];
        SheetUnfolder before = this;
        SheetUnfolder after = this;
        for (int step = 1; step < pieces.Count; step++)
        {
            if (root - step >= 0)
            {
                before = AddChild(before, pieces[root - step], pieces[root - step][1]);
            }
            if (root + step < pieces.Count)
            {
                after = AddChild(after, pieces[root + step], pieces[root + step][0]);
            }
        }

        foreach (SheetUnfolder node in nodes)
        {
            node.plate = new ContourPlate();
            node.plate.Class = DataLookup.GetValue(47083);
            node.plate.Name = part.Name;
            node.plate.Profile.ProfileString = ownProfile;
            node.plate.Material.MaterialString = part.Material.MaterialString;
            node.plate.Position.Depth = part.Position.Depth;
            node.plate.Position.DepthOffset = part.Position.DepthOffset;
            foreach (int i in node.Indices())
            {
                bool fold = (i == 0 && pieces.Count > 1) || (i == node.first && node.first != 1) || (i == node.last && node.last != outline.Count - 1);
                node.plate.Contour.ContourPoints.Add(new ContourPoint(outline[i], fold ? new Chamfer() : chamfers[i]));
            }
            node.plate.Insert();
        }

        Matrix toGlobal = parameters.Model.GetWorkPlaneHandler().GetCurrentTransformationPlane().TransformationMatrixToGlobal;
        for (int i = 0; i < outline.Count; i++)
        {
            outline[i] = toGlobal.Transform(outline[i]);
        }
    }

    /// <summary>
    /// Moves each piece's plate to depth MIDDLE, keeping its solid where it is
    /// </summary>
    public void ResetPlate(bool recursive)
    {
        foreach (SheetUnfolder node in recursive ? nodes : new List<SheetUnfolder> { this })
        {
            node.plate.Select();
            ContourPlate normalized = ModelHelpers.NormalizePlateDepth(node.plate);
            node.plate.Delete();
            node.plate = normalized;
        }
    }

    /// <summary>
    /// Turns each piece about the edge it shares with its parent into the parent's plane, and lays the whole flat
    /// in the horizontal plane through the reference point
    /// </summary>
    public void AlignToCoordinateSystem()
    {
        SetPlane setPlane = new SetPlane(parameters.Model);
        foreach (SheetUnfolder node in nodes)
        {
            if (node.Parent == null)
            {
                node.frame3D = Frame(outline[0], Geo.GetVectorLineSegment(outline[first], outline[0]), Geo.GetVectorLineSegment(outline[first + 1], outline[0]));
                double side = Math.Sign(node.frame3D.AxisX.Cross(node.frame3D.AxisY).Dot(Normal(outline, first, last)));
                node.frameLayout = new CoordinateSystem(new Point(parameters.ReferencePoint), new Vector(1, 0, 0), new Vector(0, side, 0));
            }
            else
            {
                SheetUnfolder parent = node.Parent;
                Vector edge = Geo.GetVectorLineSegment(outline[node.foldIndex], outline[0]);
                node.frame3D = Frame(outline[0], edge, Geo.GetVectorLineSegment(outline[node.Inside(node.foldIndex)], outline[0]));
                Point origin = parent.ToLayout(outline[0]);
                Point parentInside = parent.ToLayout(outline[parent.Inside(node.foldIndex)]);
                node.frameLayout = Frame(origin, Geo.GetVectorLineSegment(parent.ToLayout(outline[node.foldIndex]), origin), Geo.GetVectorLineSegment(origin, parentInside));
                Vector parentSide = Frame(outline[0], edge, Geo.GetVectorLineSegment(outline[parent.Inside(node.foldIndex)], outline[0])).AxisY;
                node.foldAngle = Math.PI - node.frame3D.AxisY.GetAngleBetween(parentSide);
            }
            node.local = node.Indices().Select(i => MatrixFactory.ToCoordinateSystem(node.frame3D).Transform(outline[i])).ToList();
            setPlane.Begin(node.frame3D);
            node.plate.Select();
            node.midZ = ((Point)node.plate.Contour.ContourPoints[0]).Z;
            setPlane.End();
            setPlane.Begin(node.frameLayout);
            node.plate.Modify();
            setPlane.End();
        }
    }

    /// <summary>
    /// Reads the moved pieces back from the model
    /// </summary>
    public void RecalculateAndReset()
    {
        foreach (SheetUnfolder node in nodes)
        {
            node.plate.Select();
            node.layout = node.plate.Contour.ContourPoints.Cast<Point>().Select(p => new Point(p)).ToList();
        }
    }

    /// <summary>
    /// Gives each piece its final profile, material, name, class and numbering
    /// </summary>
    public void RebuildPlate()
    {
        foreach (SheetUnfolder node in nodes)
        {
            node.plate.Select();
            SetFinalProperties(node.plate, node.Parent == null);
            node.plate.Modify();
        }
    }

    /// <summary>
    /// Welds each piece to the piece it was unfolded against, with the fold angle as text
    /// </summary>
    public void ApplyParentPlate()
    {
        foreach (SheetUnfolder node in nodes.Where(n => n.Parent != null))
        {
            ModelHelpers.CreateWeld(node.Parent.plate, node.plate, true, parameters, node.foldAngle);
        }
    }

    /// <summary>
    /// Carries each neighbour part that touches a piece with that piece into the layout, where it marks the piece
    /// </summary>
    public void ApplyPartMarkers()
    {
        HashSet<int> beamsBefore = BeamIds();
        SetPlane setPlane = new SetPlane(parameters.Model);
        foreach (Part neighbour in neighbours.Values)
        {
            if (neighbour.Identifier.ID == part.Identifier.ID)
            {
                continue;
            }
            List<Point> points = Intersect.GetPartFacesPoints(neighbour, Solid.SolidCreationTypeEnum.NORMAL).SelectMany(p => p).ToList();
            foreach (SheetUnfolder node in nodes.Where(n => points.Any(p => n.Touches(p))))
            {
                PartCutter cutter = new PartCutter(neighbour, parameters);
                cutter.InsertWorkPart();
                setPlane.Begin(node.frame3D);
                cutter.SelectWorkPart();
                setPlane.End();
                setPlane.Begin(node.frameLayout);
                cutter.ModifyWorkPart();
                node.plate.Select();
                cutter.Cut(node.plate);
                setPlane.End();
                node.plate.Select();
                cutters.Add(Tuple.Create(node, cutter));
            }
        }
        HashSet<int> beamsAfter = BeamIds();
        beamsAfter.ExceptWith(beamsBefore);
        pieceMarks.AddRange(beamsAfter.Select(id => parameters.Model.SelectModelObject(new Tekla.Structures.Identifier(id)) as Part));
    }

    /// <summary>
    /// Creates a seam beam on each fold line (the caller's plane shifts them above the layout)
    /// </summary>
    public void ShiftSeamBeams()
    {
        if (!parameters.CreateUnlisted)
        {
            return;
        }
        foreach (SheetUnfolder node in nodes.Where(n => n.Parent != null))
        {
            seamBeams.Add(new BeamCreator(node.ToLayout(outline[0]), node.ToLayout(outline[node.foldIndex]), node, parameters).CreatedBeam);
        }
    }

    /// <summary>
    /// Creates the outline plate, the union of all pieces, Distance above the layout
    /// </summary>
    public void CollectOutlines(bool ultimate)
    {
        SetPlane setPlane = new SetPlane(parameters.Model);
        Point reference = parameters.ReferencePoint;
        setPlane.Begin(new Point(reference.X, reference.Y, reference.Z + parameters.Distance), new Vector(1, 0, 0), new Vector(0, 1, 0));
        List<ContourData> pending = new List<ContourData>();
        foreach (SheetUnfolder node in nodes)
        {
            node.plate.Select();
            ContourData data = new ContourData();
            data.Points.AddRange(node.plate.Contour.ContourPoints.Cast<Point>().Select(p => p.ToIntPoint()));
            data.Chamfers.AddRange(node.Indices().Select(i => chamfers[i]));
            pending.Add(data);
        }
        ContourData merged = pending[0];
        pending.RemoveAt(0);
        bool progress = true;
        while (pending.Count > 0 && progress)
        {
            progress = pending.RemoveAll(data => ModelHelpers.UnionContours(merged, data, out bool joined, ultimate, parameters.Tolerance)) > 0;
        }

        outlinePlate = new ContourPlate();
        for (int i = 0; i < merged.Points.Count; i++)
        {
            outlinePlate.Contour.ContourPoints.Add(new ContourPoint(merged.Points[i].ToPoint(), merged.Chamfers[i]));
        }
        SetFinalProperties(outlinePlate, true);
        outlinePlate.Insert();
        if (parameters.BigAttachment == UnfoldParameters.AttachType.Weld)
        {
            foreach (Beam seam in seamBeams)
            {
                ModelHelpers.CreateWeld(outlinePlate, seam, false, parameters, 0.0);
            }
        }
        setPlane.End();
        foreach (var cutter in cutters)
        {
            setPlane.Begin(Shifted(cutter.Item1.frameLayout));
            cutter.Item2.CommitResults(outlinePlate, null);
            setPlane.End();
        }
        foreach (SheetUnfolder node in nodes)
        {
            node.plate.Select();
        }
    }

    /// <summary>
    /// Puts a level marker on each piece, at its centre
    /// </summary>
    public void NumberPieces()
    {
        foreach (SheetUnfolder node in nodes)
        {
            Point centre = new Point(node.layout.Average(p => p.X), node.layout.Average(p => p.Y), node.layout.Average(p => p.Z));
            if (parameters.LevelReference == UnfoldParameters.LevelReferenceMode.Top)
            {
                centre.Z += thickness / 2;
            }
            else if (parameters.LevelReference == UnfoldParameters.LevelReferenceMode.Bottom)
            {
                centre.Z -= thickness / 2;
            }
            Beam marker = new Beam();
            marker.StartPoint = centre;
            marker.EndPoint = new Point(centre.X + parameters.LevelLength, centre.Y, centre.Z);
            marker.Profile.ProfileString = parameters.LevelProfile;
            marker.Name = parameters.LevelNameByType ? parameters.LevelName + node.number : parameters.LevelName;
            marker.PartNumber.Prefix = parameters.LevelPrefix;
            marker.PartNumber.StartNumber = parameters.LevelStartNumber;
            marker.Material.MaterialString = parameters.LevelMaterial;
            marker.Class = parameters.LevelClass.ToString();
            marker.Insert();
            if (parameters.LevelUda != string.Empty)
            {
                marker.SetUserProperty(parameters.LevelUda, node.number);
            }
            if (parameters.LevelAttachment == UnfoldParameters.AttachType.Weld)
            {
                ModelHelpers.CreateWeld(node.plate, marker, false, parameters, 0.0);
            }
            else if (parameters.LevelAttachment == UnfoldParameters.AttachType.Assembly)
            {
                ModelHelpers.AddToAssembly(node.plate, marker);
            }
            pieceMarks.Add(marker);
        }
    }

    /// <summary>
    /// Carries the part's cut parts and bolt groups onto the piece they lie on, and onto the outline
    /// </summary>
    public void ApplyBooleansAndBolts()
    {
        foreach (ModelObject feature in features.Where(f => f is BooleanPart || f is BoltGroup))
        {
            Carry(feature);
        }
    }

    /// <summary>
    /// Carries the part's cut planes onto the piece they lie on, and onto the outline
    /// </summary>
    public void ApplyCutPlanes()
    {
        foreach (CutPlane cutPlane in features.OfType<CutPlane>())
        {
            Carry(cutPlane);
        }
    }

    /// <summary>
    /// Draws a rectangular plate around the layout, its sizes rounded up to the listed ones
    /// </summary>
    public void DrawBoundingFrame()
    {
        if (parameters.RectangleCalculation == UnfoldParameters.RectangleCalculationMode.Off)
        {
            return;
        }
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        foreach (SheetUnfolder node in nodes)
        {
            Point[] box = ModelHelpers.GetBoundingBox(node.plate);
            minX = Math.Min(minX, box[0].X);
            minY = Math.Min(minY, box[0].Y);
            maxX = Math.Max(maxX, box[1].X);
            maxY = Math.Max(maxY, box[1].Y);
        }
        double offset = parameters.RectangleOffset;
        double length = maxX - minX + 2 * offset;
        double width = maxY - minY + 2 * offset;
        if (parameters.RectangleCalculation != UnfoldParameters.RectangleCalculationMode.ByWidth)
        {
            length = RoundUp(length, parameters.RectangleLength);
        }
        if (parameters.RectangleCalculation != UnfoldParameters.RectangleCalculationMode.ByLength)
        {
            width = RoundUp(width, parameters.RectangleWidth);
        }
        double z = parameters.ReferencePoint.Z + (parameters.ResultType == UnfoldParameters.ResultType2.OutlineOnly ? parameters.Distance : 0);
        ContourPlate frame = new ContourPlate();
        foreach (Point corner in new[] { new Point(0, 0, 0), new Point(length, 0, 0), new Point(length, width, 0), new Point(0, width, 0) })
        {
            frame.Contour.ContourPoints.Add(new ContourPoint(new Point(minX - offset + corner.X, minY - offset + corner.Y, z), new Chamfer()));
        }
        frame.Profile.ProfileString = parameters.PartProfile ?? ownProfile;
        frame.Name = parameters.RectangleName;
        frame.PartNumber.Prefix = parameters.RectanglePrefix;
        frame.PartNumber.StartNumber = parameters.RectangleStartNumber;
        frame.Material.MaterialString = parameters.RectangleMaterial;
        frame.Class = parameters.RectangleClass.ToString();
        frame.Insert();
    }

    /// <summary>
    /// Deletes the pieces and what was made only on them, leaving the outline
    /// </summary>
    public void DeletePieces()
    {
        foreach (ModelObject made in nodes.Select(n => (ModelObject)n.plate).Concat(pieceMarks))
        {
            made.Delete();
        }
    }

    /// <summary>
    /// Writes the source part's positions, GUIDs, the number of pieces and the chosen UDAs onto each piece
    /// </summary>
    public void ApplyUserAttributes()
    {
        Hashtable ints = new Hashtable(), doubles = new Hashtable(), strings = new Hashtable();
        part.GetIntegerUserProperties(ref ints);
        part.GetDoubleUserProperties(ref doubles);
        part.GetStringUserProperties(ref strings);
        Assembly assembly = part.GetAssembly();
        string[] copied = { parameters.CopyUda01, parameters.CopyUda02, parameters.CopyUda03, parameters.CopyUda04, parameters.CopyUda05, parameters.CopyUda06, parameters.CopyUda07, parameters.CopyUda08, parameters.CopyUda09, parameters.CopyUda10 };
        foreach (SheetUnfolder node in nodes)
        {
            SetText(node.plate, parameters.CopyPartPosition, part.PartNumber.Prefix + part.PartNumber.StartNumber);
            SetText(node.plate, parameters.CopyAssemblyPosition, part.AssemblyNumber.Prefix + part.AssemblyNumber.StartNumber);
            SetText(node.plate, parameters.CopyPartGuid, part.Identifier.GUID.ToString());
            SetText(node.plate, parameters.CopyAssemblyGuid, assembly == null ? string.Empty : assembly.Identifier.GUID.ToString());
            if (!string.IsNullOrEmpty(parameters.CopyNumberOfParts))
            {
                node.plate.SetUserProperty(parameters.CopyNumberOfParts, nodes.Count);
            }
            foreach (string name in copied.Where(n => !string.IsNullOrEmpty(n)))
            {
                UserDefinedAttribute.CopyUDA(UserDefinedAttribute.GetUDA(name, ints, doubles, strings), node.plate);
            }
        }
    }

    private SheetUnfolder AddChild(SheetUnfolder parent, int[] piece, int foldIndex)
    {
        SheetUnfolder child = new SheetUnfolder(part, parameters, neighbours, true);
        child.Parent = parent;
        child.first = piece[0];
        child.last = piece[1];
        child.foldIndex = foldIndex;
        child.outline = outline;
        nodes.Add(child);
        return child;
    }

    private IEnumerable<int> Indices()
    {
        yield return 0;
        for (int i = first; i <= last; i++)
        {
            yield return i;
        }
    }

    /// <summary>
    /// The point of this piece next to the fold edge that ends at the outline point foldEnd
    /// </summary>
    private int Inside(int foldEnd)
    {
        return foldEnd == first ? first + 1 : last - 1;
    }

    private Point ToLayout(Point global)
    {
        return MatrixFactory.FromCoordinateSystem(frameLayout).Transform(MatrixFactory.ToCoordinateSystem(frame3D).Transform(global));
    }

    private bool Touches(Point global)
    {
        Point q = MatrixFactory.ToCoordinateSystem(frame3D).Transform(global);
        return Compare.LE(DistanceInPlane(q), parameters.NeighbourFilter.Distance)
            && Compare.LE(Math.Abs(q.Z - midZ) - Root.thickness / 2, parameters.NeighbourFilter.Distance);
    }

    private double DistanceInPlane(Point q)
    {
        bool inside = false;
        double distance = double.MaxValue;
        for (int i = 0, j = local.Count - 1; i < local.Count; j = i++)
        {
            Point a = local[j], b = local[i];
            if ((b.Y > q.Y) != (a.Y > q.Y) && q.X < (a.X - b.X) * (q.Y - b.Y) / (a.Y - b.Y) + b.X)
            {
                inside = !inside;
            }
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double t = Math.Max(0, Math.Min(1, ((q.X - a.X) * dx + (q.Y - a.Y) * dy) / (dx * dx + dy * dy)));
            distance = Math.Min(distance, Math.Sqrt(Math.Pow(a.X + t * dx - q.X, 2) + Math.Pow(a.Y + t * dy - q.Y, 2)));
        }
        return inside ? 0 : distance;
    }

    /// <summary>
    /// Selects the feature in the 3D plane of the piece it lies on and inserts it again in the piece's layout plane,
    /// acting on the piece, and Distance higher acting on the outline
    /// </summary>
    private void Carry(ModelObject feature)
    {
        feature.Select();
        Point reference = FeaturePoint(feature);
        SheetUnfolder node = nodes.OrderBy(n =>
        {
            Point q = MatrixFactory.ToCoordinateSystem(n.frame3D).Transform(reference);
            return n.DistanceInPlane(q) + Math.Abs(q.Z - n.midZ);
        }).First();
        SetPlane setPlane = new SetPlane(parameters.Model);
        setPlane.Begin(node.frame3D);
        feature.Select();
        setPlane.End();
        foreach (ContourPlate target in new[] { node.plate, outlinePlate })
        {
            if (target == null)
            {
                continue;
            }
            if (feature is BooleanPart booleanPart)
            {
                booleanPart.Father = target;
            }
            else if (feature is BoltGroup boltGroup)
            {
                boltGroup.PartToBoltTo = target;
                boltGroup.PartToBeBolted = target;
            }
            else
            {
                ((CutPlane)feature).Father = target;
            }
            setPlane.Begin(target == outlinePlate ? Shifted(node.frameLayout) : node.frameLayout);
            feature.Insert();
            setPlane.End();
        }
    }

    private static Point FeaturePoint(ModelObject feature)
    {
        List<Point> points = new List<Point>();
        if (feature is BooleanPart booleanPart && booleanPart.OperativePart is Beam beam)
        {
            points.AddRange(new[] { beam.StartPoint, beam.EndPoint });
        }
        else if (feature is BooleanPart plateCut && plateCut.OperativePart is ContourPlate cutPlate)
        {
            points.AddRange(cutPlate.Contour.ContourPoints.Cast<Point>());
        }
        else if (feature is BoltGroup boltGroup)
        {
            points.AddRange(boltGroup.BoltPositions.Cast<Point>());
        }
        else
        {
            points.Add(((CutPlane)feature).Plane.Origin);
        }
        return new Point(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
    }

    private void SetFinalProperties(ContourPlate target, bool primary)
    {
        target.Profile.ProfileString = parameters.PartProfile ?? ownProfile;
        target.Material.MaterialString = parameters.PartMaterial ?? part.Material.MaterialString;
        target.Name = parameters.PartName ?? part.Name;
        target.Class = parameters.PartClass.HasValue ? parameters.PartClass.Value.ToString() : part.Class;
        target.PartNumber.Prefix = (primary ? parameters.PartPrefix : parameters.SecondaryPrefix) ?? part.PartNumber.Prefix;
        target.PartNumber.StartNumber = (primary ? parameters.PartStartNumber : parameters.SecondaryStartNumber) ?? part.PartNumber.StartNumber;
    }

    private CoordinateSystem Shifted(CoordinateSystem frame)
    {
        return new CoordinateSystem(new Point(frame.Origin.X, frame.Origin.Y, frame.Origin.Z + parameters.Distance), frame.AxisX, frame.AxisY);
    }

    private HashSet<int> BeamIds()
    {
        HashSet<int> ids = new HashSet<int>();
        ModelObjectEnumerator enumerator = parameters.Model.GetModelObjectSelector().GetFilteredObjectsWithType(ModelObject.ModelObjectEnum.BEAM, parameters.NeighbourFilter.FilterText);
        while (enumerator.MoveNext())
        {
            ids.Add(enumerator.Current.Identifier.ID);
        }
        return ids;
    }

    private static void SetText(Part target, string name, string value)
    {
        if (!string.IsNullOrEmpty(name))
        {
            target.SetUserProperty(name, value);
        }
    }

    private static double RoundUp(double size, string sizes)
    {
        double best = double.MaxValue;
        foreach (string text in sizes.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) && Compare.GE(value, size) && value < best)
            {
                best = value;
            }
        }
        return best == double.MaxValue ? size : best;
    }

    /// <summary>
    /// The normal of the piece L0, L[from] .. L[to], as long as twice its area
    /// </summary>
    private static Vector Normal(List<Point> points, int from, int to)
    {
        Vector sum = new Vector(0, 0, 0);
        for (int i = from; i < to; i++)
        {
            Vector cross = Geo.GetVectorLineSegment(points[i], points[0]).Cross(Geo.GetVectorLineSegment(points[i + 1], points[0]));
            sum = new Vector(sum.X + cross.X, sum.Y + cross.Y, sum.Z + cross.Z);
        }
        return sum;
    }

    private static CoordinateSystem Frame(Point origin, Vector axisX, Vector towards)
    {
        return new CoordinateSystem(new Point(origin), axisX, axisX.Cross(towards).Cross(axisX));
    }
}
