/*
 * Derives cuts and edge beams on a contour plate from where a source part's two largest faces meet
 * the plate. The constructor loads a working copy of the source beam or contour plate by GUID and
 * records its positions, name, profile and class. Cut picks one of the plate's two largest faces,
 * intersects it with the part's two largest faces, and optionally cuts the plate and creates beams
 * along those lines, storing both in lists. CommitResults then inserts the stored beams with the
 * recorded data as user properties, attaches them, and re-applies the stored cutters to a plate.
 * Cut deletes the working part in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;
using pelnovel;
using Tekla.Structures.Geometry3d;

/// <summary>
/// Holds one source part's working copy and the cutters and neighbour beams produced by Cut, so
/// that CommitResults can replay them later.
/// </summary>
class PartCutter
{
    /// <summary>
    /// Any source part that is not exactly of type Beam is loaded as a ContourPlate.
    /// </summary>
    Part workPart;
    UnfoldParameters parameters;
    /// <summary>
    /// Cutter beams that Cut inserts, uses on the plate and deletes again; CommitResults inserts
    /// each one once more to cut the plate it is given.
    /// </summary>
    List<Part> cuttingParts;
    string assemblyPosition;
    string partClass;
    string partName;
    string partPosition;
    string partProfile;
    /// <summary>
    /// Neighbour beams created by Cut, waiting for CommitResults to insert, tag and attach them.
    /// </summary>
    List<Part> neighbourParts;

    public PartCutter(Part sourcePart, UnfoldParameters unfoldParameters)
    {
        if (sourcePart.GetType() == typeof(Beam))
        {
            workPart = new Beam();
        }
        else
        {
            workPart = new ContourPlate();
        }
        parameters = unfoldParameters;
        // The identifier is resolved through the model by the source GUID, so Select loads the
        // matching model object into the new instance.
        workPart.Identifier = parameters.Model.GetIdentifierByGUID(sourcePart.Identifier.GUID.ToString());
        workPart.Select();
        // Positions are stored as prefix plus start number, for example prefix "P" and start
        // number 12 give "P12".
        partPosition = sourcePart.PartNumber.Prefix + sourcePart.PartNumber.StartNumber.ToString();
        assemblyPosition = sourcePart.AssemblyNumber.Prefix + sourcePart.AssemblyNumber.StartNumber.ToString();
        partName = sourcePart.Name;
        partProfile = sourcePart.Profile.ProfileString;
        partClass = sourcePart.Class;

        cuttingParts = new List<Part>();
        neighbourParts = new List<Part>();
    }

    public void Cut(ContourPlate plate)
    {
        try
        {
            // With negative cuts off and profile mode None, Cut has nothing to produce and returns
            // at once, though the finally block still deletes the working part.
            if (!parameters.NeighbourSkipNegativeVolume && parameters.NeighbourProfilesMode == UnfoldParameters.NeighbourProfilesMode2.None)
            {
                return;
            }
            // The plate faces are read before the plane changes below.
            List<List<Point>> plateFaces = GetLargestFaces(plate);

            SetPlane setPlane = new SetPlane(parameters.Model);
            // The part's faces are taken in the part's own coordinate system; adding them to the
            // plane list before End is how they take part in the plane change.
            setPlane.Begin(workPart.GetCoordinateSystem());
            workPart.Select();
            List<List<Point>> partFaces = GetLargestFaces(workPart);
            setPlane.AddList(partFaces);
            setPlane.End();
            workPart.Select();
            // When the plate has two large faces, the side where most part face points lie decides
            // which one is kept. Example: plate faces at Z 0 and 10 give a mid level of 5; six
            // part points at or above 5 and two below keep the face at Z 10. A tie keeps the upper
            // face.
            if (plateFaces.Count == 2 && partFaces.Count == 2)
            {
                int abovePoints = 0;
                int belowPoints = 0;
                foreach (List<Point> face in partFaces)
                {
                    foreach (Point facePoint in face)
                    {
                        if (Compare.GE(facePoint.Z, (plateFaces[0][0].Z + plateFaces[1][0].Z) / 2))
                        {
                            abovePoints++;
                        }
                        else
                        {
                            belowPoints++;
                        }
                    }
                }
                if (abovePoints >= belowPoints)
                {
                    if (Compare.GT(plateFaces[0][0].Z, plateFaces[1][0].Z))
                    {
                        plateFaces.RemoveAt(1);
                    }
                    else
                    {
                        plateFaces.RemoveAt(0);
                    }
                }
                else
                {
                    if (Compare.GT(plateFaces[0][0].Z, plateFaces[1][0].Z))
                    {
                        plateFaces.RemoveAt(0);
                    }
                    else
                    {
                        plateFaces.RemoveAt(1);
                    }
                }
            }
            // The plane of each face is built from its first three points, so each list must hold
            // at least three points.
            if (plateFaces.Count == 1 && partFaces.Count == 2)
            {
                Point tp1 = new Point(plateFaces[0][0]); Point tp2 = new Point(plateFaces[0][1]); Point tp3 = new Point(plateFaces[0][2]);
                Point tb1 = new Point(partFaces[0][0]); Point tb2 = new Point(partFaces[0][1]); Point tb3 = new Point(partFaces[0][2]);
                Point tc1 = new Point(partFaces[1][0]); Point tc2 = new Point(partFaces[1][1]); Point tc3 = new Point(partFaces[1][2]);

                GeometricPlane tpp = new GeometricPlane(tp1, Geo.GetVectorLineSegment(tp1, tp2), Geo.GetVectorLineSegment(tp1, tp3));
                GeometricPlane tbp = new GeometricPlane(tb1, Geo.GetVectorLineSegment(tb1, tb2), Geo.GetVectorLineSegment(tb1, tb3));
                GeometricPlane tcp = new GeometricPlane(tc1, Geo.GetVectorLineSegment(tc1, tc2), Geo.GetVectorLineSegment(tc1, tc3));

                // Each part face plane cuts the plate face plane in a line, one line for each face
                // of the part.
                Line Lb = Intersect.IntersectPlaneToPlane(tpp, tbp);
                Line Lc = Intersect.IntersectPlaneToPlane(tpp, tcp);

                Point Pb1 = new Point(Lb.Origin); Point Pb2 = new Point(Lb.Origin);
                Vector VLb = Lb.Direction.GetNormal();
                // Each line is stretched 100000 units both ways from its origin so that it crosses
                // the whole plate contour before clipping.
                Pb1.X += VLb.X * 100000; Pb1.Y += VLb.Y * 100000; Pb1.Z += VLb.Z * 100000;
                Pb2.X -= VLb.X * 100000; Pb2.Y -= VLb.Y * 100000; Pb2.Z -= VLb.Z * 100000;

                Point Pc1 = new Point(Lc.Origin); Point Pc2 = new Point(Lc.Origin);
                Vector VLc = Lc.Direction.GetNormal();
                Pc1.X += VLc.X * 100000; Pc1.Y += VLc.Y * 100000; Pc1.Z += VLc.Z * 100000;
                Pc2.X -= VLc.X * 100000; Pc2.Y -= VLc.Y * 100000; Pc2.Z -= VLc.Z * 100000;

                List<Point> lp = new List<Point>();
                foreach (Point p in plate.Contour.ContourPoints)
                {
                    lp.Add(new Point(p));
                }

                // The stretched lines are clipped to the plate contour in 2D; an empty result
                // makes the indexing below throw, which the catch absorbs.
                List<LineSegment> lb = Geo.CutLineByPolygon2D(new LineSegment(Pb1, Pb2), lp, true, false);
                List<LineSegment> lc = Geo.CutLineByPolygon2D(new LineSegment(Pc1, Pc2), lp, true, false);

                // The span runs from the start of the first piece to the end of the last piece,
                // covering any gaps between pieces.
                LineSegment Lb2 = new LineSegment(lb[0].Point1, lb[lb.Count - 1].Point2);
                LineSegment Lc2 = new LineSegment(lc[0].Point1, lc[lc.Count - 1].Point2);
                double a1 = Geo.GetDistanceBeetveenTwoPoints3D(Lb2.Point1, Lc2.Point1);
                double a2 = Geo.GetDistanceBeetveenTwoPoints3D(Lb2.Point1, Lc2.Point2);
                // Lc2 is reversed when its end point lies nearer to Lb2's start point, so both
                // segments run the same way and their ends pair up. Example: distances 500 to
                // Point1 and 20 to Point2 swap Lc2's points.
                if (Compare.GT(a1, a2))
                {
                    Lc2 = new LineSegment(Lc2.Point2, Lc2.Point1);
                }

                if (parameters.NeighbourSkipNegativeVolume)
                {
                    Point pt1 = Geo.MovePointOnLine(Lb2.Point1, Lb2.Point2, 0);
                    Point pt2 = Geo.MovePointOnLine(Lb2.Point2, Lb2.Point1, 0);
                    // Each cutter is inserted only long enough to cut the plate, then deleted; the
                    // object is kept in cuttingParts for CommitResults.
                    Beam cutter = new Beam();
                    cutter.Profile.ProfileString = parameters.NeighbourNegativeProfile;
                    cutter.StartPoint = pt1;
                    cutter.EndPoint = pt2;
                    cutter.Position.Depth = Position.DepthEnum.MIDDLE;
                    cutter.Class = DataLookup.GetValue(47083);
                    cutter.Insert();
                    pelnovel.Model.PartCutByExistingPart(plate, cutter);
                    cuttingParts.Add(cutter);
                    cutter.Delete();

                    pt1 = Geo.MovePointOnLine(Lc2.Point1, Lc2.Point2, 0);
                    pt2 = Geo.MovePointOnLine(Lc2.Point2, Lc2.Point1, 0);
                    cutter = new Beam();
                    cutter.Profile.ProfileString = parameters.NeighbourNegativeProfile;
                    cutter.StartPoint = pt1;
                    cutter.EndPoint = pt2;
                    cutter.Position.Depth = Position.DepthEnum.MIDDLE;
                    cutter.Class = DataLookup.GetValue(47083);
                    cutter.Insert();
                    pelnovel.Model.PartCutByExistingPart(plate, cutter);
                    cuttingParts.Add(cutter);
                    cutter.Delete();
                }

                // Separate puts a NeighbourProfile1 beam on each of the two lines; MatchPosition
                // puts one beam on the centre line between them.
                switch (parameters.NeighbourProfilesMode)
                {
                    case UnfoldParameters.NeighbourProfilesMode2.Separate:
                        Beam pb = CreateProfileBeam(Lb2.Point1, Lb2.Point2, parameters.NeighbourProfile1);
                        switch (parameters.NeighbourAttachment)
                        {
                            case UnfoldParameters.AttachType.Weld:
                                ModelHelpers.CreateWeld(plate, pb, false, parameters, 0.0);
                                break;
                            case UnfoldParameters.AttachType.Assembly:
                                ModelHelpers.AddToAssembly(plate, pb);
                                break;
                        }
                        neighbourParts.Add(pb);
                        pb = CreateProfileBeam(Lc2.Point1, Lc2.Point2, parameters.NeighbourProfile1);
                        switch (parameters.NeighbourAttachment)
                        {
                            case UnfoldParameters.AttachType.Weld:
                                ModelHelpers.CreateWeld(plate, pb, false, parameters, 0.0);
                                break;
                            case UnfoldParameters.AttachType.Assembly:
                                ModelHelpers.AddToAssembly(plate, pb);
                                break;
                        }
                        neighbourParts.Add(pb);
                        break;
                    case UnfoldParameters.NeighbourProfilesMode2.MatchPosition:
                        // The larger gap between paired ends, rounded to a whole number, becomes
                        // part of the profile string. Example: gaps 98.6 and 101.2 give 101,
                        // appended after NeighbourProfile2 and the looked-up value.
                        double a3 = Geo.GetDistanceBeetveenTwoPoints3D(Lb2.Point1, Lc2.Point1);
                        double a4 = Geo.GetDistanceBeetveenTwoPoints3D(Lb2.Point2, Lc2.Point2);
                        a3 = Math.Round(Math.Max(a3, a4), 0);

                        // The beam runs from the midpoint of the two start points to the midpoint
                        // of the two end points.
                        Beam mb = CreateProfileBeam(Geo.GetCenterPoint3D(Lb2.Point1, Lc2.Point1), Geo.GetCenterPoint3D(Lb2.Point2, Lc2.Point2), parameters.NeighbourProfile2.ToString() + DataLookup.GetValue(47047) + a3.ToString());
                        switch (parameters.NeighbourAttachment)
                        {
                            case UnfoldParameters.AttachType.Weld:
                                ModelHelpers.CreateWeld(plate, mb, false, parameters, 0.0);
                                break;
                            case UnfoldParameters.AttachType.Assembly:
                                ModelHelpers.AddToAssembly(plate, mb);
                                break;
                        }
                        neighbourParts.Add(mb);
                        break;
                }
            }
        }
        catch
        {
        }
        finally
        {
            // The working part is deleted on every exit path, including the early return and any
            // exception.
            workPart.Delete();
        }
    }

    public void InsertWorkPart()
    {
        // The class is set from a looked-up value before inserting the working part.
        workPart.Class = DataLookup.GetValue(47083);
        workPart.Insert();
    }

    public void ModifyWorkPart()
    {
        workPart.Modify();
    }

    public void SelectWorkPart()
    {
        workPart.Select();
    }

    /// <summary>
    /// When attachPlate is null, the neighbour beams are welded to or assembled with the plate that
    /// is being cut.
    /// </summary>
    public void CommitResults(ContourPlate plate, ContourPlate attachPlate)
    {
        attachPlate = attachPlate == null ? plate : attachPlate;
        foreach (Part p in neighbourParts)
        {
            // Each beam is inserted before its user properties are set, and Modify afterwards
            // stores them.
            p.Insert();

            // A user property is written only when its attribute name in the parameters is not
            // empty.
            if (parameters.NeighbourUdaAssemblyPosition != string.Empty)
            {
                p.SetUserProperty(parameters.NeighbourUdaAssemblyPosition, assemblyPosition);
            }

            if (parameters.NeighbourUdaClass != string.Empty)
            {
                p.SetUserProperty(parameters.NeighbourUdaClass, partClass);
            }

            if (parameters.NeighbourUdaName != string.Empty)
            {
                p.SetUserProperty(parameters.NeighbourUdaName, partName);
            }

            if (parameters.NeighbourUdaPartPosition != string.Empty)
            {
                p.SetUserProperty(parameters.NeighbourUdaPartPosition, partPosition);
            }

            if (parameters.NeighbourUdaProfile != string.Empty)
            {
                p.SetUserProperty(parameters.NeighbourUdaProfile, partProfile);
            }
            p.Modify();

            // Weld and Assembly attach each beam to attachPlate; any other attachment type leaves
            // the beam unattached.
            switch (parameters.NeighbourAttachment)
            {
                case UnfoldParameters.AttachType.Weld:
                    ModelHelpers.CreateWeld(attachPlate, p, false, parameters, 0.0);
                    break;
                case UnfoldParameters.AttachType.Assembly:
                    ModelHelpers.AddToAssembly(attachPlate, p);
                    break;
            }
        }

        // Each stored cutter is inserted, cuts the plate, and is deleted, so the plate keeps the
        // cut and no cutter stays in the model.
        foreach (Part p in cuttingParts)
        {
            p.Insert();
            pelnovel.Model.PartCutByExistingPart(plate, p);
            p.Delete();
        }
    }

    /// <summary>
    /// Returns the part's two faces with the largest area, in their original order; one face or
    /// none is returned when the part has fewer.
    /// </summary>
    private List<List<Point>> GetLargestFaces(Part part)
    {
        List<List<Point>> faces = Intersect.GetPartFacesPoints(part, Solid.SolidCreationTypeEnum.NORMAL);
        List<double> areas = new List<double>(faces.Count);
        foreach (var face in faces)
        {
            Vector v1 = Geo.GetVectorLineSegment(face[1], face[0]);
            Vector v2 = Geo.GetVectorLineSegment(face[2], face[0]);
            // v3 is v1 rotated a quarter turn within the face plane, so v1 and v3 span a plane in
            // which the face can be measured in 2D.
            Vector v3 = v1.Cross(v2).Cross(v1).GetNormal();
            SetPlane setPlane = new SetPlane(parameters.Model);
            setPlane.AddPoints(face.ToArray());
            setPlane.Begin(face[0], v1, v3);
            double area = PolygonOperation.SummaryPolygonArea2D(face);
            // Inserting at the face's own index keeps areas aligned with faces.
            areas.Insert(faces.IndexOf(face), area);
            setPlane.End();
        }
        double l1 = double.MinValue; double l2 = double.MinValue;
        int i1 = -1; int i2 = -1;
        // Keeps the top two areas in one pass; Compare.GE lets a later equal area replace an
        // earlier one. Example: areas 5, 9, 9, 2 keep indices 1 and 2.
        for (int i = 0; i < areas.Count; i++)
        {
            if (Compare.GE(areas[i], l1))
            {
                l2 = l1;
                l1 = areas[i];
                i2 = i1;
                i1 = i;
            }
            else if (Compare.GE(areas[i], l2))
            {
                l2 = areas[i];
                i2 = i;
            }
        }
        // Removing from the end keeps the lower indices valid while faces are removed.
        for (int i = faces.Count - 1; i >= 0; i--)
        {
            if (i != i1 && i != i2)
            {
                faces.RemoveAt(i);
            }
        }
        return faces;
    }

    /// <summary>
    /// Creates and inserts a beam with the neighbour material, name, class and numbering from the
    /// parameters, then tags it with the source part's recorded data.
    /// </summary>
    private Beam CreateProfileBeam(Point startPoint, Point endPoint, string profile)
    {
        Beam bm = new Beam();
        bm.Position.Depth = Position.DepthEnum.MIDDLE;
        bm.Material.MaterialString = parameters.NeighbourMaterial;
        bm.Name = parameters.NeighbourName;
        bm.Class = parameters.NeighbourClass.ToString();

        bm.PartNumber.Prefix = parameters.NeighbourPrefix1;
        bm.PartNumber.StartNumber = parameters.NeighbourStartNumber1;
        bm.AssemblyNumber.Prefix = parameters.NeighbourPrefix2;
        bm.AssemblyNumber.StartNumber = parameters.NeighbourStartNumber2;
        bm.Profile.ProfileString = profile;
        bm.StartPoint = startPoint;
        bm.EndPoint = endPoint;
        // The beam is inserted before its user properties are written, and Modify then stores them
        // in the model.
        bm.Insert();
        if (parameters.NeighbourUdaAssemblyPosition != string.Empty)
        {
            bm.SetUserProperty(parameters.NeighbourUdaAssemblyPosition, assemblyPosition);
        }
        if (parameters.NeighbourUdaClass != string.Empty)
        {
            bm.SetUserProperty(parameters.NeighbourUdaClass, partClass);
        }
        if (parameters.NeighbourUdaName != string.Empty)
        {
            bm.SetUserProperty(parameters.NeighbourUdaName, partName);
        }
        if (parameters.NeighbourUdaPartPosition != string.Empty)
        {
            bm.SetUserProperty(parameters.NeighbourUdaPartPosition, partPosition);
        }
        if (parameters.NeighbourUdaProfile != string.Empty)
        {
            bm.SetUserProperty(parameters.NeighbourUdaProfile, partProfile);
        }
        bm.Modify();
        return bm;
    }
}
