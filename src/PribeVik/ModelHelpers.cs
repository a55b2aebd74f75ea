/*
 * Helpers for a Tekla Structures model: they clone parts, move a contour plate's depth offset into
 * its contour points, create welds with optional angle text, draw debug lines, do small geometry
 * tasks, and merge 2D outlines held as Clipper IntPoint paths scaled by 100000. Merging goes
 * through one path. FindCloseVertices snaps touching vertices of both outlines together. If
 * exactly two vertices match, the shared edge is cut out and the outline rebuilt from segments.
 * Otherwise PolygonOperation and then Clipper unions are tried. Each result goes through
 * MergeClosePoints and is rejected at 99 or more vertices unless the caller forces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

using pelnovel;

using Tekla.Structures.Model.UI;
using Polygon = Tekla.Structures.Model.Polygon;
using Model = Tekla.Structures.Model.Model;

using ClipperLib;


/// <summary>
/// The ultimite class in which i write all the utils necessary for me 
/// </summary>
static class ModelHelpers
{

    /// <summary>
    /// Utile per creare una nuova parte a partire dall'identificatore di una parte esistente
    /// </summary>
    public static Part ClonePart(Part source, Model model)
    {

        // Any source that is not a Beam becomes a ContourPlate, so other part types are cloned
        // through the plate path.
        Part clone = null;

        if (source is Beam)
        {

            clone = new Beam();

        }
        else
        {
            clone = new ContourPlate();
        }
        // Borrowing the source's identifier lets Select load all of the source's properties into
        // the clone before the class is overwritten and the object is inserted.
        clone.Identifier = model.GetIdentifierByGUID(source.Identifier.GUID.ToString());
        clone.Select();
        clone.Class = DataLookup.GetValue(47083);
        clone.Insert();
        // Selecting again refreshes the clone from the model after Insert.
        clone.Select();

        return clone;
    }



    /// <summary>
    /// Moves the plate's depth setting into its contour so that Depth is MIDDLE with offset 0, and
    /// keeps the solid where it was. The fitted faces are captured before and after, and if they
    /// differ the shift is reversed. The plate returned is the one selected through the identifier
    /// that plate holds after Insert, while plate itself is pointed back to the GUID read before
    /// Insert.
    /// </summary>
    public static ContourPlate NormalizePlateDepth(ContourPlate plate)
    {

        string plateGuid = plate.Identifier.GUID.ToString();

        Model model = new Model();

        // Reference geometry that the result must match; FacesEqual compares against it at the
        // end.
        var facesBefore = pelnovel.Intersect.GetPartFacesPoints(plate,Solid.SolidCreationTypeEnum.FITTED);

        plate.Insert();

        
        ContourPlate normalized = new ContourPlate();

        Identifier identifier = model.GetIdentifierByGUID(plate.Identifier.GUID.ToString());

        normalized.Identifier = identifier;

        normalized.Select();

        plate.Identifier = model.GetIdentifierByGUID(plateGuid);

        plate.Select();

        
        double thick = 0;
        normalized.GetReportProperty(DataLookup.GetValue(46990),ref thick);
        // Half the thickness is the distance from the reference face to the mid-plane, for example
        // 10 for a 20 mm plate.
        thick /= 2;

       

        SetPlane setPlane = new SetPlane(new Model());

        // The work plane is set to the plate's own system so that Z in the contour points is the
        // direction normal to the plate; the Select that follows reloads the points in those local
        // coordinates.
        setPlane.Begin(normalized.GetCoordinateSystem());

        normalized.Select();

        double depthPart = normalized.Position.DepthOffset;

        double upVar = 1;

        // BEHIND flips the direction of the shift. MIDDLE already sits on the mid-plane, so only
        // the offset is moved.
        if (normalized.Position.Depth == Position.DepthEnum.BEHIND)
        {

            upVar = -1;

        }
        else if (normalized.Position.Depth == Position.DepthEnum.MIDDLE)
        {
            thick = 0;

        }



        // Worked case: thickness 20, Depth FRONT, offset 5 gives (10 + 5) * 1 = 15, so every point
        // rises 15 and the plate is then set to MIDDLE with offset 0.
        double move = (thick + depthPart) * upVar;


        foreach(ContourPoint point in normalized.Contour.ContourPoints)
        {
            point.Z += move;
        }


        normalized.Position.Depth = Position.DepthEnum.MIDDLE;
        normalized.Position.DepthOffset = 0;
        normalized.Modify();

        setPlane.End();
        // Reselecting after End reloads the plate in global coordinates for the face comparison.
        normalized.Select();

        var facesAfter = pelnovel.Intersect.GetPartFacesPoints(normalized, Solid.SolidCreationTypeEnum.FITTED);

        // A mismatch means the shift went the wrong way. Moving by twice the amount in the
        // opposite direction, -30 in the example, leaves a net shift of -15.
        if(!FacesEqual(facesBefore,facesAfter))
        {
            setPlane.Begin(normalized.GetCoordinateSystem());

            normalized.Select();

            double move1 = 2 * ((thick + depthPart) * -upVar);


            foreach (ContourPoint point in normalized.Contour.ContourPoints)
            {
                point.Z += move1;
            }

            normalized.Modify();
            setPlane.End();
        }
        
        normalized.Select();
        return normalized;
    }

    /// <summary>
    /// Utile per associare due oggetti nel assieme selezionata
    /// </summary>
    public static void AddToAssembly(Part mainPart, Part secondaryPart)
    {

        Assembly ass = mainPart.GetAssembly(); //prendo l'astratto dell'assieme

        ass.Add(secondaryPart); //Aggiungo l'oggetto dall'astratto

        ass.Modify(); // Aggiorno l'astratto


    }

    /// <summary>
    /// Copies every weld setting from the parameters onto a new weld between the two parts and
    /// inserts it into the model. Above and below share one root face, throat and root opening
    /// value.
    /// </summary>
    public static Weld CreateWeld(Part mainPart, Part secondaryPart, bool withText, UnfoldParameters parameters, double ldText)
    {

        Weld tekWeld = new Weld();

        tekWeld.MainObject = mainPart;

        tekWeld.SecondaryObject = secondaryPart;

        tekWeld.SizeAbove = parameters.WeldSizeAbove;
        tekWeld.SizeBelow = parameters.WeldSizeBelow;

        tekWeld.TypeAbove = parameters.WeldTypeAbove;

        tekWeld.TypeBelow = parameters.WeldTypeBelow;

        tekWeld.AngleAbove = parameters.WeldAngleAbove;

        tekWeld.AngleBelow = parameters.WeldAngleBelow;

        tekWeld.ContourAbove = (BaseWeld.WeldContourEnum)parameters.WeldContourAbove;

        tekWeld.ContourBelow = (BaseWeld.WeldContourEnum)parameters.WeldContourBelow;

        tekWeld.FinishAbove = (BaseWeld.WeldFinishEnum)parameters.WeldFinishAbove;

        tekWeld.FinishBelow = (BaseWeld.WeldFinishEnum)parameters.WeldFinishBelow;

        tekWeld.LengthAbove = parameters.WeldLengthAbove;

        tekWeld.LengthBelow = parameters.WeldLengthBelow;

        tekWeld.PitchAbove = parameters.WeldPitchAbove;

        tekWeld.PitchBelow = parameters.WeldPitchBelow;

        // A WeldEdge value of 0 marks an all-around weld, and a WeldShop value of 1 marks a shop
        // weld; any other value gives false.
        tekWeld.AroundWeld = parameters.WeldEdge == 0;

        tekWeld.ShopWeld = (parameters.WeldShop == 1);

        tekWeld.RootFaceAbove = parameters.WeldRootFace;

        tekWeld.RootFaceBelow = parameters.WeldRootFace;

        bool pitchAboveBool = Compare.NE(tekWeld.PitchAbove,0);

        bool pitchBelow = Compare.NE(tekWeld.PitchBelow, 0);

        // Staggered needs the stitch flag and a nonzero pitch on both sides. One nonzero pitch
        // gives chain. With no pitch the weld is continuous. Example: stitch 1, pitch above 100,
        // pitch below 0 gives chain.
        if(parameters.WeldStitch == 1 && pitchAboveBool == true && pitchBelow == true)
        {

            tekWeld.IntermittentType = BaseWeld.WeldIntermittentTypeEnum.STAGGERED_INTERMITTENT;

        }
        else if(pitchAboveBool || pitchBelow)
        {
            tekWeld.IntermittentType = BaseWeld.WeldIntermittentTypeEnum.CHAIN_INTERMITTENT;

        }
        else
        {

            tekWeld.IntermittentType = BaseWeld.WeldIntermittentTypeEnum.CONTINUOUS;

        }




        tekWeld.EffectiveThroatAbove = parameters.WeldEffectiveThroat;

        tekWeld.EffectiveThroatBelow = parameters.WeldEffectiveThroat;

        tekWeld.RootOpeningAbove = parameters.WeldRootOpening;

        tekWeld.RootOpeningBelow = parameters.WeldRootOpening;

        tekWeld.ConnectAssemblies = false;

        tekWeld.Position = (Weld.WeldPositionEnum.WELD_POSITION_MINUS_X);


        if (withText)
        {
            // ldText is taken in radians; FormatAngleText converts it to degrees.
            tekWeld.ReferenceText = FormatAngleText(ldText,parameters);
        }
        else
        {

            tekWeld.ReferenceText = string.Empty;

        }
        tekWeld.Insert();
        return tekWeld;

    }


    /// <summary>
    /// Draws a fixed segment reaching 10000 units each way from the line origin along the unit
    /// direction, so the drawn length is always 20000, whatever the scale of the model.
    /// </summary>
    public static void DrawInfiniteLine(Line line, Color color)
    {

        Point PrimaPunta = new Point(line.Origin);
        Point SecondaPunta = new Point(line.Origin);
        Vector AbsoluteDir = line.Direction.GetNormal();


        PrimaPunta.X = PrimaPunta.X + AbsoluteDir.X * 10000;
        PrimaPunta.Y = PrimaPunta.Y + AbsoluteDir.Y * 10000;
        PrimaPunta.Z = PrimaPunta.Z + AbsoluteDir.Z * 10000;

        SecondaPunta.X = SecondaPunta.X - AbsoluteDir.X * 10000;
        SecondaPunta.Y = SecondaPunta.Y - AbsoluteDir.Y * 10000;
        SecondaPunta.Z = SecondaPunta.Z - AbsoluteDir.Z * 10000;

        pelnovel.UI.DrawLine(PrimaPunta, SecondaPunta, color);

    }

    public static void EmptyPlateHandler(ContourPlate plate, int colorIndex)
    {
    }

    /// <summary>
    /// Utile per disegnarte la normale di una parte
    /// </summary>
    /// <param name="place"></param>
    /// <param name="vector"></param>
    public static void DrawNormalRay(Point place, Vector vector)
    {
        // Draws a ray 1000 units long from place along the normalized vector, with its end point
        // at place plus 1000 times the unit vector.
        Vector vectorNormal;

        vectorNormal = vector.GetNormal();

        Point point2 = new Point(place.X + 1000 * vectorNormal.X, place.Y + 1000 * vectorNormal.Y, place.Z + 1000 * vectorNormal.Z);

        pelnovel.UI.DrawLine(place, point2,DataLookup.GetValue(46704),DataLookup.GetValue(46709)); // direzione normale

    }

    /// <summary>
    /// Utile per estrarre l'angolo di un vecorre partendo a partire da un punto iniziale in piano
    /// </summary>
    /// <param name="center">Central point</param>
    /// <param name="first">1 secondo angolo</param>
    /// <param name="second">2 secondo angolo</param>
    public static double AngleBetweenPoints(Point center , Point first , Point second)
    {

        // Both vectors use the same argument order, so the direction convention of
        // GetVectorLineSegment does not change the angle.
        Vector a1 = Geo.GetVectorLineSegment(first, center);
        Vector a2 = Geo.GetVectorLineSegment(second, center);

       // Only X and Y are used, so the angle is measured after projecting onto the XY plane,
       // unsigned, from 0 to π radians. Rounding the cosine to 5 places keeps float noise such as
       // 1.0000000002 from making Acos return NaN. Example: center (0,0), first (1,0), second
       // (0,1) gives cosine 0, so π/2. A point equal to center gives 0/0 and NaN.
       return Math.Acos(Math.Round((a1.X * a2.X + a1.Y * a2.Y) / (Math.Sqrt(a1.X * a1.X + a1.Y * a1.Y) * Math.Sqrt(a2.X * a2.X + a2.Y * a2.Y)), 5));

    }

    /// <summary>
    /// Utile per settare il cordinate system in base al piano
    /// </summary>
    public static CoordinateSystem ContourCoordinateSystem(ContourPlate plate)
    {

        // Needs at least three contour points; the first three define the plane and must not lie
        // on one line, or the Y axis below comes out as a zero vector.
        Point overOrigin = new Point(plate.Contour.ContourPoints[0] as Point);
        Point overX = new Point(plate.Contour.ContourPoints[1] as Point);
        Point overY = new Point(plate.Contour.ContourPoints[2] as Point);

        Vector vectorRefX = Geo.GetVectorLineSegment(overX, overOrigin);

        Vector crossVector = Geo.GetVectorLineSegment(overY, overOrigin);

        // Crossing twice removes from the second edge its part along X. The result is a Y axis
        // perpendicular to X within the plane of the three points.
        Vector resVector = vectorRefX.Cross(crossVector).Cross(vectorRefX);

        return new CoordinateSystem(overOrigin, vectorRefX, resVector);
    }

    /// <summary>
    /// Expects an ArrayList whose items are ArrayLists of Point. Each becomes a Clipper path
    /// through ToIntPoint, which drops Z.
    /// </summary>
    public static List<List<IntPoint>> ToClipperPaths(ArrayList paths)
    {


        List<List<IntPoint>> result = new List<List<IntPoint>>();

        foreach (ArrayList item in paths)
        {

            List<IntPoint> path = new List<IntPoint>();

            foreach (Point item2 in item)
            {

                path.Add(item2.ToIntPoint());

            }

            result.Add(path);
        }

        return result;

    }
    

    /// <summary>
    /// Returns the axis-aligned minimum and maximum corners of the contour points. For an empty
    /// contour the corners stay at double.MaxValue and double.MinValue.
    /// </summary>
    public static Point[] GetBoundingBox(ContourPlate p)
    {

        Point[] box = new Point[2] { new Point(), new Point() };

        double min_X = double.MaxValue;
        double min_Y = double.MaxValue;
        double min_Z = double.MaxValue;

        double max_X = double.MinValue;
        double max_Y = double.MinValue;
        double max_Z = double.MinValue;

        foreach(Point item in p.Contour.ContourPoints)
        {

            if(Compare.LT(item.X,min_X))
            {
                min_X = item.X;
            }

            if(Compare.LT(item.Y, min_Y))
            {
                min_Y = item.Y;
            }

            if (Compare.LT(item.Z, min_Z))
            {
                min_Z = item.Z;
            }

            if (Compare.GT(item.X, max_X))
            {
                max_X = item.X;
            }

            if (Compare.GT(item.Y, max_Y))
            {
                max_Y = item.Y;
            }

            if (Compare.GT(item.Z, max_Z))
            {
                max_Z = item.Z;
            }


        }

        box[0] = new Point(min_X,min_Y,min_Z);

        box[1] = new Point(max_X, max_Y, max_Z);


        return box;

    }

    /// <summary>
    /// Edits the closed path in place. The first pass replaces each pair of cyclic neighbours
    /// closer than tolerance with their midpoint. The second pass repeats until the count stops
    /// changing, and collapses any vertex whose two-steps-ahead point is within tolerance: the
    /// triple becomes one midpoint, which removes spikes that go out and come back. Tolerance is in
    /// model units, and distances are planar because ToPoint sets Z to 0.
    /// </summary>
    public static void MergeClosePoints(List<IntPoint> points , double tolerance)
    {

        Point point1 ; Point point2; Point pointFinal;

        for(int i = 0; i < points.Count; i++)
        {

            int i_nextPoint = (i + 1) % points.Count;

            point1 = points[i].ToPoint();

            point2 = points[i_nextPoint].ToPoint();
         

            if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(point1, point2), tolerance))
            {
                pointFinal = Geo.GetCenterPoint3D(point1, point2);

                points.RemoveAt(i);

                points.Insert(i, pointFinal.ToIntPoint());

                // When i is the last index the neighbour is 0. Removing index 0 shifts the list,
                // and the decrement that follows re-checks the merged point against its new
                // neighbour.
                points.RemoveAt(i_nextPoint);

                i--;
            }
         
        }

        int oldListCount = 0;

        while (oldListCount != points.Count)
        {

           
            oldListCount = points.Count;

            for (int i = 0; i < points.Count; i++)
            {
                // Example: path A, B, C, D with C within tolerance of A. The midpoint of A and C
                // replaces A, then C and B are removed, leaving the midpoint and D.
                int i_indexNext = (i + 2) % points.Count;

                point1 = points[i].ToPoint();

                point2 = points[i_indexNext].ToPoint();

                if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(point1, point2), tolerance))
                {
                    pointFinal = Geo.GetCenterPoint3D(point1, point2);

                    points.RemoveAt(i);

                    points.Insert(i, pointFinal.ToIntPoint());

                    // The three branches differ only in where the two removed indices fall after
                    // wrap-around. When i is second to last, the ahead index is 0. When i is last,
                    // it is 1. Each branch deletes the higher index first so the lower one does
                    // not shift.
                    if (i_indexNext > i)
                    {
                        points.RemoveAt(i_indexNext);
                        points.RemoveAt(i_indexNext - 1);
                    }
                    else if (i_indexNext == 0)
                    {

                        points.RemoveAt(i + 1);

                        points.RemoveAt(i_indexNext);

                    }
                    else
                    {
                        points.RemoveAt(i_indexNext);
                        points.RemoveAt(i_indexNext - 1);
                    }

                    i--;

                }

              
            }

        }
       
       
    }

    /// <summary>
    /// Each rotation turns the point about an axis through the origin by angle in radians and keeps
    /// that axis's own coordinate. Example for Z: (1,0,0) by π/2 gives (0,1,0).
    /// </summary>
    public static Point RotateAroundX(Point point, double angle)
    {

        return new Point(point) { Y = Math.Cos(angle) * point.Y - Math.Sin(angle) * point.Z, Z = Math.Sin(angle) * point.Y + Math.Cos(angle) * point.Z };

    }

    public static Point RotateAroundY(Point point, double angle)
    {

        // With this sign pattern, (1,0,0) rotated by π/2 gives (0,0,1).
        return new Point(point) { X = Math.Cos(angle) * point.X - Math.Sin(angle) * point.Z, Z = Math.Sin(angle) * point.X + Math.Cos(angle) * point.Z };

    }

    public static Point RotateAroundZ(Point point, double angle)
    {

        return new Point(point) { X = Math.Cos(angle) * point.X - Math.Sin(angle) * point.Y, Y = Math.Sin(angle) * point.X + Math.Cos(angle) * point.Y };

    }

    /// <summary>
    /// Scales by 100000 and rounds to long, so 12.345678 becomes 1234568. Precision is 0.00001
    /// model units and Z is dropped; ToPoint reverses the scale and returns Z as 0.
    /// </summary>
    public static IntPoint ToIntPoint(this Point point)
    {

        long numX = (long)Math.Round(point.X * 100000, 0);

        long numY = (long)Math.Round(point.Y * 100000, 0);

        return new IntPoint(numX, numY);

    }

    public static Point ToPoint(this IntPoint point)
    {

       return new Point(point.X / 100000d, point.Y / 100000d , 0); 

    }

    /// <summary>
    /// Merges finalPackage into mainPackage and returns true when mainPackage's points and chamfers
    /// were replaced by the union. unito is set only when the shared-edge rebuild gave one polygon
    /// of 99 or more vertices without ultimato. In that case no fallback runs and false is
    /// returned. FindCloseVertices snaps matching vertices in both packages' lists even when
    /// nothing merges.
    /// </summary>
    public static bool UnionContours(ContourData mainPackage, ContourData finalPackage, out bool unito , bool ultimato, double gap)
    {

        bool merged = false;

        unito = false;


        FindCloseVertices(mainPackage.Points, finalPackage.Points , out int matchCount , out int firstStart , out int firstEnd , out int secondStart , out int secondEnd , gap);

    


            // The shared-edge path needs exactly two touching vertices on each side, at different
            // indices.
            if (firstStart != firstEnd && firstEnd != -1  && secondStart != secondEnd && secondEnd != -1  && matchCount == 2)
        {


            pelnovel.PolygonOperation.CreatePolygons createPolygons = new pelnovel.PolygonOperation.CreatePolygons();

            List<LineSegment> list = new List<LineSegment>();

         

            if (firstStart > firstEnd)
            {

                pelnovel.Compare.Swap(ref firstStart,ref firstEnd);

            }

            if (secondStart > secondEnd)
            {
                pelnovel.Compare.Swap(ref secondStart, ref secondEnd);
            }


            List<IntPoint> mainPoints = new List<IntPoint>();
            mainPoints.AddRange(mainPackage.Points);
            // Drops the vertices strictly between the two matches. Example: 6 points with matches
            // at 1 and 4 removes indices 2 and 3, and firstEnd is then moved back by 2 to index 2.
            mainPoints.RemoveRange(firstStart + 1, firstEnd - firstStart - 1);


            List<IntPoint> finalPoints = new List<IntPoint>();
            finalPoints.AddRange(finalPackage.Points);
            finalPoints.RemoveRange(secondStart + 1, secondEnd - secondStart - 1);


            firstEnd -= mainPackage.Points.Count - mainPoints.Count;
            secondEnd -= finalPackage.Points.Count - finalPoints.Count;


            for (int a = 0; a < mainPoints.Count; a++)
            {
                int next = (a + 1) % mainPoints.Count;

                // Skips the edge joining the two matched vertices in either direction, so the
                // shared edge is absent from the segment soup passed to CreatePolygons.
                if (a != firstStart || next != firstEnd)
                {
                    if (a != firstEnd || next != firstStart)
                    {
                        list.Add(new LineSegment(mainPoints[a].ToPoint(), mainPoints[next].ToPoint()));
                    }
                }
            }


            for (int a = 0; a < finalPoints.Count; a++)
            {
                int next = (a + 1) % finalPoints.Count;

                if (a != secondStart || next != secondEnd)
                {
                    if (a != secondEnd || next != secondStart)
                    {
                        list.Add(new LineSegment(finalPoints[a].ToPoint(), finalPoints[next].ToPoint()));
                    }
                }
            }



         

            List<Polygon> OutputData = new List<Polygon>();

            createPolygons.Create(list, out OutputData);



            // Only a single closed polygon counts as a merge; zero or several results leave the
            // packages as they are apart from the snapping.
            if (OutputData.Count == 1)
            {

                List<IntPoint> points = new List<IntPoint>();

                foreach (Point item in OutputData[0].Points)
                {

                    points.Add(item.ToIntPoint());

                }


                MergeClosePoints(points, gap);



                // Up to 98 vertices is accepted, or any count when ultimato forces the merge.
                if (ultimato || points.Count < 99)
                {

                    // Chamfers are rebuilt from the new points and both packages before
                    // mainPackage's points are overwritten.
                    var chamfers = ContourData.MergeChamfers(points, mainPackage, finalPackage);

                    mainPackage.Points.Clear();
                    mainPackage.Points.AddRange(points);

                    mainPackage.Chamfers.Clear();
                    mainPackage.Chamfers.AddRange(chamfers);

                    merged = true;

                }
                else
                {
                    unito = true;
                }

            }   //Match se become one
        }

       if(!merged && !unito)
        {


            PolygonOperation po = new PolygonOperation();

            Polygon mainPolygon = new Polygon();

            Polygon finalPolygon = new Polygon();

            foreach (var vertex in mainPackage.Points)
            {

                mainPolygon.Points.Add(vertex.ToPoint());

            }

            foreach (var vertex in finalPackage.Points)
            {

                finalPolygon.Points.Add(vertex.ToPoint());

            }

            List<PolygonOperation.PolygonWithHoles> resPO = null;

            // Fallback union through PolygonOperation; only the outer contour of a single result
            // is kept, and holes are ignored.
            resPO = po.PolygonOperations(mainPolygon,finalPolygon , PolygonOperation.PolygonOperationsEnum.UNION);

            if(resPO.Count == 1)
            {

                List<IntPoint> points = new List<IntPoint>();

                foreach (Point item in resPO[0].contourPolygon.Points)
                {

                    points.Add(item.ToIntPoint());

                }


                MergeClosePoints(points, gap);


           
            if (!ultimato && points.Count >= 99)
            {

                return false;

            }

            var chamfers = ContourData.MergeChamfers(points, mainPackage, finalPackage);

            mainPackage.Points.Clear();
            mainPackage.Points.AddRange(points);

            mainPackage.Chamfers.Clear();
            mainPackage.Chamfers.AddRange(chamfers);

            merged = true;

            }
            else
            {

                // Last fallback: a Clipper union with main as subject and final as clip, accepted
                // only when it yields exactly one path.
                List<List<IntPoint>> result1 = new List<List<IntPoint>>();

                var clipper = new Clipper();

                clipper.AddPath(finalPackage.Points, PolyType.ptClip, true);
                clipper.AddPath(mainPackage.Points, PolyType.ptSubject, true);
                clipper.Execute(ClipType.ctUnion, result1);

                if (result1.Count == 1)
                {

                    MergeClosePoints(result1[0], gap);

                    if (!ultimato && result1[0].Count >= 99)
                    {

                        return false;

                    }

                    var chamfers = ContourData.MergeChamfers(result1[0], mainPackage, finalPackage);

                    mainPackage.Points.Clear();
                    mainPackage.Points.AddRange(result1[0]);

                    mainPackage.Chamfers.Clear();
                    mainPackage.Chamfers.AddRange(chamfers);

                    merged = true;


                }

            }

        }

        return merged;


    }

    /// <summary>
    /// Same three-stage merge as UnionContours on bare paths, writing the result into partOne and
    /// returning true. The 99-vertex limit always applies. A shared-edge rebuild that is too large
    /// returns false at once instead of trying the unions. If it yields anything but one polygon,
    /// the PolygonOperation union follows.
    /// </summary>
    public static bool UnionPaths(List<IntPoint> partOne, List<IntPoint> partTwo, double gapToAvoid)
    {

        FindCloseVertices(partOne , partTwo , out int matchCount , out int firstStart , out int firstEnd , out int secondStart , out int secondEnd , gapToAvoid);

        if (firstStart != firstEnd && firstEnd != -1 && secondStart != secondEnd && secondEnd != -1 && matchCount == 2)
        {
            pelnovel.PolygonOperation.CreatePolygons createPolygons = new pelnovel.PolygonOperation.CreatePolygons();

            List<LineSegment> list = new List<LineSegment>();

            if (firstStart > firstEnd)
            {
                pelnovel.Compare.Swap(ref firstStart, ref firstEnd);
            }
            if (secondStart > secondEnd)
            {
                pelnovel.Compare.Swap(ref secondStart, ref secondEnd);
            }


            List<IntPoint> firstPoints = new List<IntPoint>();
            firstPoints.AddRange(partOne);
            firstPoints.RemoveRange(firstStart + 1, firstEnd - firstStart - 1);


            List<IntPoint> secondPoints = new List<IntPoint>();
            secondPoints.AddRange(partTwo);
            secondPoints.RemoveRange(secondStart + 1, secondEnd - secondStart - 1);

            firstEnd -= partOne.Count - firstPoints.Count;
            secondEnd -= partTwo.Count - secondPoints.Count;

            for (int i = 0; i < firstPoints.Count; i++)
            {
                int next = (i + 1) % firstPoints.Count;
                if (i != firstStart || next != firstEnd)
                {
                    if (i != firstEnd || next != firstStart)
                    {
                        list.Add(new LineSegment(firstPoints[i].ToPoint(), firstPoints[next].ToPoint()));
                    }
                }
            }

            for (int i = 0; i < secondPoints.Count; i++)
            {
                int next = (i + 1) % secondPoints.Count;
                if (i != secondStart || next != secondEnd)
                {
                    if (i != secondEnd || next != secondStart)
                    {
                        list.Add(new LineSegment(secondPoints[i].ToPoint(), secondPoints[next].ToPoint()));
                    }
                }
            }

            List<Polygon> OutputData = new List<Polygon>();

            createPolygons.Create(list, out OutputData);

            if (OutputData.Count == 1)
            {
                List<IntPoint> nextList = new List<IntPoint>();

                foreach (Point point2 in OutputData[0].Points)
                {
                    nextList.Add(point2.ToIntPoint());
                }

                MergeClosePoints(nextList,gapToAvoid);

                if((nextList.Count < 99))
                {
                    partOne.Clear();
                    partOne.AddRange(nextList);//Setup list vettori

                    return true;

                }
                else
                {
                    return false;
                }

            }

        }

        PolygonOperation polygonOperation = new PolygonOperation();
        Polygon poly1 = new Polygon();
        Polygon poly2 = new Polygon();
        foreach (var item2 in partOne)
        {
            poly1.Points.Add(item2.ToPoint());
        }
        foreach (var item2 in partTwo)
        {
            poly2.Points.Add(item2.ToPoint());
        }

        List<PolygonOperation.PolygonWithHoles> resPO = null;
        resPO = polygonOperation.PolygonOperations(poly1, poly2, PolygonOperation.PolygonOperationsEnum.UNION);
        List<IntPoint> result2 = new List<IntPoint>();

        if (resPO.Count == 1)
        {
            foreach (Point point3 in resPO[0].contourPolygon.Points)
            {
                result2.Add(point3.ToIntPoint());
            }
            MergeClosePoints(result2, gapToAvoid);

            // Union results of 99 or more vertices are rejected and partOne is left unchanged.
            if (result2.Count >= 99)
            {
                return false;
            }
            partOne.Clear();
            partOne.AddRange(result2);
            return true;
        }
        else
        {
            List<List<IntPoint>> resPolygons = new List<List<IntPoint>>();


            var clipper = new ClipperLib.Clipper();

            clipper.AddPath(partTwo, ClipperLib.PolyType.ptClip, true);
            clipper.AddPath(partOne, ClipperLib.PolyType.ptSubject, true);
            clipper.Execute(ClipperLib.ClipType.ctUnion, resPolygons);

            // Several paths mean the outlines stay apart, so nothing is merged.
            if (resPolygons.Count != 1)
            {
                return false;
            }

            MergeClosePoints(resPolygons[0], gapToAvoid);

            if (resPolygons[0].Count >= 99)
            {
                return false;
            }
            else
            {
                partOne.Clear();
                partOne.AddRange(resPolygons[0]);//Setup list vettori
                return true;
            }
        }

    }


    #region Utility - UnionPaths , UnionContours



    /// <summary>
    /// For each vertex of first, finds the first vertex of second within tolerance in 2D and moves
    /// both to their rounded midpoint in the caller's lists. The first match sets the start indices
    /// and every later match overwrites the end indices, so end means last. matchCount counts
    /// vertices of first that found a partner. Example: first's 2 and 5 touching second's 7 and 0
    /// gives starts 2 and 7, ends 5 and 0, count 2.
    /// </summary>
    private static void FindCloseVertices(List<IntPoint> first, List<IntPoint> second, out int matchCount, out int firstStart, out int firstEnd, out int secondStart, out int secondEnd, double tolerance)
    {
        firstStart = -1;
        firstEnd = -1;
        secondStart = -1;
        secondEnd = -1;

        matchCount = 0;
        for (int k = 0; k < first.Count; k++)
        {
            for (int l = 0; l < second.Count; l++)
            {
                IntPoint intPoint = first[k];

                IntPoint intPoint2 = second[l];

                Point point = intPoint.ToPoint();
                Point point2 = intPoint2.ToPoint();
                if (Compare.LE(pelnovel.Geo.GetDistanceBeetveenTwoPoints2D(point, point2), tolerance))
                {
                    if (firstStart != -1)
                    {
                        firstEnd = k;
                    }
                    else
                    {
                        firstStart = k;
                    }
                    if (secondStart != -1)
                    {
                        secondEnd = l;
                    }
                    else
                    {
                        secondStart = l;
                    }
                    Point centerPoint2D = Geo.GetCenterPoint2D(point, point2);

                    // Same 100000 scaling as ToIntPoint, so both snapped vertices get identical
                    // integer coordinates.
                    long x = (long)Math.Round(centerPoint2D.X * 100000.0, 0);
                    long y = (long)Math.Round(centerPoint2D.Y * 100000.0, 0);

                    intPoint.X = x;
                    intPoint.Y = y;
                    intPoint2.X = x;
                    intPoint2.Y = y;

                    // IntPoint is a struct, so the edited copy has to be written back into each
                    // list.
                    first.RemoveAt(k);
                    first.Insert(k, intPoint);
                    second.RemoveAt(l);
                    second.Insert(l, intPoint2);

                    matchCount++;

                    break;
                }
            }
        }

    }


    /// <summary>
    /// Converts radians to degrees and formats the value. TextAngleType 0 gives whole degrees and
    /// minutes, both floored: 30.75° gives 30 and 45 with separator strings between them. Any other
    /// type picks 0, 1, 1, 2, 2, 3 or 3 decimals for TextAngleFormat 0 to 6. The even formats above
    /// 0 use a format string, while the others use the current culture's default, which decides the
    /// decimal separator.
    /// </summary>
    private static string FormatAngleText(double angle , UnfoldParameters parameters)
    {

        string text = string.Empty;

        double unitDeg = angle * Constants.RAD_TO_DEG;

        switch (parameters.TextAngleType)
        {
            case 0:
                double result = Math.Floor(unitDeg);
                double min = Math.Floor((unitDeg - result) * 60);
                text = parameters.TextAnglePrefix + result.ToString() + DataLookup.GetValue(46714) + min.ToString() + DataLookup.GetValue(46719) + parameters.TextAnglePostfix;
                break;
            default:

     

            string decimalString = string.Empty;

            if(parameters.TextAngleFormat == 0)
            {

                double rounded = Math.Round(unitDeg, 0);
                decimalString = rounded.ToString();

            }
            else if( parameters.TextAngleFormat == 1)
            {
                double rounded = Math.Round(unitDeg, 1);
                decimalString = rounded.ToString();
                
            }
            else if (parameters.TextAngleFormat == 2)
            {
                double rounded = Math.Round(unitDeg, 1);
                decimalString = rounded.ToString(DataLookup.GetValue(46717));
            }
            else if (parameters.TextAngleFormat == 3)
            {
                double rounded = Math.Round(unitDeg, 2);
                decimalString = rounded.ToString();
            }
            else if (parameters.TextAngleFormat == 4)
            {
                   double rounded = Math.Round(unitDeg, 2);
                decimalString = rounded.ToString(DataLookup.GetValue(46689));
            }
            else if (parameters.TextAngleFormat == 5)
            {
                double rounded = Math.Round(unitDeg, 3);
                decimalString = rounded.ToString();
            }
            else if (parameters.TextAngleFormat == 6)
            {
                double rounded = Math.Round(unitDeg, 3);
                decimalString = rounded.ToString(DataLookup.GetValue(46692));
            }

            // A TextAngleFormat outside 0 to 6 leaves the number empty, giving only prefix plus
            // postfix.
            text = parameters.TextAnglePrefix + decimalString + parameters.TextAnglePostfix;
                break;
        }

        return text;
    }
    #endregion

    /// <summary>
    /// Compares the face lists in order, point by point, with Geo.CompareTwoPoints3D. The same
    /// geometry listed in a different order or starting vertex counts as different.
    /// </summary>
    private static bool FacesEqual(List<List<Point>> faces1, List<List<Point>> faces2)
    {

        bool res = false;

        if(faces1.Count == faces2.Count)
        { 

        res = true;

        for ( int y = 0; y < faces1.Count; y++)
        {

            if(faces1[y].Count != faces2[y].Count)
            {
                res = false;
                // res stays false after any break, since nothing later sets it back to true.
                break;
            }
            else
            {

                for(int z = 0;z < faces1[y].Count; z++)
                {

                    if(!pelnovel.Geo.CompareTwoPoints3D(faces1[y][z],faces2[y][z]))
                    {
                        res = false;
                        break;
                    }

                }

            }

        }

        }
        else
        {

            res = false;

        }

        return res;


    }
    

}
