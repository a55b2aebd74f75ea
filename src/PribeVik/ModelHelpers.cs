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

        Identifier identifierArgument;

        Part part2 = null;

        if (source is Beam)
        {

            part2 = new Beam();

        }
        else
        {
            part2 = new ContourPlate();
        }
        identifierArgument = model.GetIdentifierByGUID(source.Identifier.GUID.ToString());
        part2.Identifier = identifierArgument;
        part2.Select();
        part2.Class = (DataLookup.GetValue(47083));
        part2.Insert();
        part2.Select();

        return part2;
    }



    public static ContourPlate NormalizePlateDepth(ContourPlate plate)
    {

        Guid guid = plate.Identifier.GUID;

        string stringAssembly;

        stringAssembly = guid.ToString();

        Model model = new Model();

        var ter = pelnovel.Intersect.GetPartFacesPoints(plate,Solid.SolidCreationTypeEnum.FITTED);

        plate.Insert();

        
        ContourPlate cc = new ContourPlate();

        Identifier identifier = model.GetIdentifierByGUID(plate.Identifier.GUID.ToString());

        cc.Identifier = identifier;

        cc.Select();

        plate.Identifier = model.GetIdentifierByGUID(stringAssembly);

        plate.Select();

        
        double thick = 0;
        cc.GetReportProperty(DataLookup.GetValue(46990),ref thick);
        thick /= 2;

       

        SetPlane set = new SetPlane(new Model());

        set.Begin(cc.GetCoordinateSystem());

        cc.Select();

        double depthPart = cc.Position.DepthOffset;

        double upVar = 1;

        if (cc.Position.Depth == Position.DepthEnum.BEHIND)
        {

            upVar = -1;

        }
        else if (cc.Position.Depth == Position.DepthEnum.MIDDLE)
        {
            thick = 0;

        }



        double move = (thick + depthPart) * upVar;


        foreach(ContourPoint ot in cc.Contour.ContourPoints)
        {
            ot.Z += move;
        }


        cc.Position.Depth = Position.DepthEnum.MIDDLE;
        cc.Position.DepthOffset = 0;
        cc.Modify();

        set.End();
        cc.Select();

        var TR = pelnovel.Intersect.GetPartFacesPoints(cc, Solid.SolidCreationTypeEnum.FITTED);

        if(!FacesEqual(ter,TR))
        {
            set.Begin(cc.GetCoordinateSystem());

            cc.Select();

            double move1 = 2 * ((thick + depthPart) * -upVar);


            foreach (ContourPoint ot in cc.Contour.ContourPoints)
            {
                ot.Z += move1;
            }

            cc.Modify();
            set.End();
        }
        
        cc.Select();
        return cc;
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

        tekWeld.AroundWeld = parameters.WeldEdge == 0;

        tekWeld.ShopWeld = (parameters.WeldShop == 1);

        tekWeld.RootFaceAbove = parameters.WeldRootFace;

        tekWeld.RootFaceBelow = parameters.WeldRootFace;

        bool pitchAboveBool = Compare.NE(tekWeld.PitchAbove,0);

        bool pitchBelow = Compare.NE(tekWeld.PitchBelow, 0);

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
            tekWeld.ReferenceText = FormatAngleText(ldText,parameters);
        }
        else
        {

            tekWeld.ReferenceText = string.Empty;

        }
        tekWeld.Insert();
        return tekWeld;

    }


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

        Vector a1 = Geo.GetVectorLineSegment(first, center);
        Vector a2 = Geo.GetVectorLineSegment(second, center);

       return Math.Acos(Math.Round((a1.X * a2.X + a1.Y * a2.Y) / (Math.Sqrt(a1.X * a1.X + a1.Y * a1.Y) * Math.Sqrt(a2.X * a2.X + a2.Y * a2.Y)), 5));

    }

    /// <summary>
    /// Utile per settare il cordinate system in base al piano
    /// </summary>
    public static CoordinateSystem ContourCoordinateSystem(ContourPlate plate)
    {

        Point overOrigin = new Point(plate.Contour.ContourPoints[0] as Point);
        Point overX = new Point(plate.Contour.ContourPoints[1] as Point);
        Point overY = new Point(plate.Contour.ContourPoints[2] as Point);

        Vector vectorRefX = Geo.GetVectorLineSegment(overX, overOrigin);

        Vector crossVector = Geo.GetVectorLineSegment(overY, overOrigin);

        Vector resVector = vectorRefX.Cross(crossVector).Cross(vectorRefX);

        return new CoordinateSystem(overOrigin, vectorRefX, resVector);
    }

    public static List<List<IntPoint>> ToClipperPaths(ArrayList paths)
    {


        List<List<IntPoint>> lt = new List<List<IntPoint>>();

        foreach (ArrayList item in paths)
        {

            List<IntPoint> pt = new List<IntPoint>();

            foreach (Point item2 in item)
            {

                pt.Add(item2.ToIntPoint());

            }

            lt.Add(pt);
        }

        return lt;

    }
    

    public static Point[] GetBoundingBox(ContourPlate p)
    {

        Point[] r = new Point[2] { new Point(), new Point() };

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

        r[0] = new Point(min_X,min_Y,min_Z);

        r[1] = new Point(max_X, max_Y, max_Z);


        return r;

    }

    public static void MergeClosePoints(List<IntPoint> lt , double tolerance)
    {

        Point point1 ; Point point2; Point pointFinal;

        for(int i = 0; i < lt.Count; i++)
        {

            int i_nextPoint = (i + 1) % lt.Count;

            point1 = lt[i].ToPoint();

            point2 = lt[i_nextPoint].ToPoint();
         

            if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(point1, point2), tolerance))
            {
                pointFinal = Geo.GetCenterPoint3D(point1, point2);

                lt.RemoveAt(i);

                lt.Insert(i, pointFinal.ToIntPoint());

                lt.RemoveAt(i_nextPoint);

                i--;
            }
         
        }

        int oldListCount = 0;

        while (oldListCount != lt.Count)
        {

           
            oldListCount = lt.Count;

            for (int i = 0; i < lt.Count; i++)
            {
                int i_indexNext = (i + 2) % lt.Count;

                point1 = lt[i].ToPoint();

                point2 = lt[i_indexNext].ToPoint();

                if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(point1, point2), tolerance))
                {
                    pointFinal = Geo.GetCenterPoint3D(point1, point2);

                    lt.RemoveAt(i);

                    lt.Insert(i, pointFinal.ToIntPoint());

                    if (i_indexNext > i)
                    {
                        lt.RemoveAt(i_indexNext);
                        lt.RemoveAt(i_indexNext - 1);
                    }
                    else if (i_indexNext == 0)
                    {

                        lt.RemoveAt(i + 1);

                        lt.RemoveAt(i_indexNext);

                    }
                    else
                    {
                        lt.RemoveAt(i_indexNext);
                        lt.RemoveAt(i_indexNext - 1);
                    }

                    i--;

                }

              
            }

        }
       
       
    }

    public static Point RotateAroundX(Point point, double angle)
    {

        return new Point(point) { Y = Math.Cos(angle) * point.Y - Math.Sin(angle) * point.Z, Z = Math.Sin(angle) * point.Y + Math.Cos(angle) * point.Z };

    }

    public static Point RotateAroundY(Point point, double angle)
    {

        return new Point(point) { X = Math.Cos(angle) * point.X - Math.Sin(angle) * point.Z, Z = Math.Sin(angle) * point.X + Math.Cos(angle) * point.Z };

    }

    public static Point RotateAroundZ(Point point, double angle)
    {

        return new Point(point) { X = Math.Cos(angle) * point.X - Math.Sin(angle) * point.Y, Y = Math.Sin(angle) * point.X + Math.Cos(angle) * point.Y };

    }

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

    public static bool UnionContours(ContourData mainPackage, ContourData finalPackage, out bool unito , bool ultimato, double gap)
    {

        bool f = false;

        unito = false;


        int cc3 = -1;
        int cc4 = -1;


        FindCloseVertices(mainPackage.ceq, finalPackage.ceq , out int cc , out int cc1 , out int cc2 , out cc3 , out cc4 , gap);

    


            if (cc1 != cc2 && cc2 != -1  && cc3 != cc4 && cc4 != -1  && cc == 2)
        {


            pelnovel.PolygonOperation.CreatePolygons createPolygons = new pelnovel.PolygonOperation.CreatePolygons();

            List<LineSegment> list = new List<LineSegment>();

         

            if (cc1 > cc2)
            {

                pelnovel.Compare.Swap(ref cc1,ref cc2);

            }

            if (cc3 > cc4)
            {
                pelnovel.Compare.Swap(ref cc3, ref cc4);
            }


            List<IntPoint> latest = new List<IntPoint>();
            latest.AddRange(mainPackage.ceq);
            latest.RemoveRange(cc1 + 1, cc2 - cc1 - 1);


            List<IntPoint> middle = new List<IntPoint>();
            middle.AddRange(finalPackage.ceq);
            middle.RemoveRange(cc3 + 1, cc4 - cc3 - 1);


            cc2 -= mainPackage.ceq.Count - latest.Count;
            cc4 -= finalPackage.ceq.Count - middle.Count;


            for (int a = 0; a < latest.Count; a++)
            {
                int num3 = (a + 1) % latest.Count;

                if (a != cc1 || num3 != cc2)
                {
                    if (a != cc2 || num3 != cc1)
                    {
                        list.Add(new LineSegment(latest[a].ToPoint(), latest[num3].ToPoint()));
                    }
                }
            }


            for (int a = 0; a < middle.Count; a++)
            {
                int num3 = (a + 1) % middle.Count;

                if (a != cc3 || num3 != cc4)
                {
                    if (a != cc4 || num3 != cc3)
                    {
                        list.Add(new LineSegment(middle[a].ToPoint(), middle[num3].ToPoint()));
                    }
                }
            }



         

            List<Polygon> OutputData = new List<Polygon>();

            createPolygons.Create(list, out OutputData);



            if (OutputData.Count == 1)
            {

                List<IntPoint> points = new List<IntPoint>();

                foreach (Point item in OutputData[0].Points)
                {

                    points.Add(item.ToIntPoint());

                }


                MergeClosePoints(points, gap);



                if (ultimato || points.Count < 99)
                {

                    var list2 = ContourData.mt(points, mainPackage, finalPackage);

                    mainPackage.ceq.Clear();
                    mainPackage.ceq.AddRange(points);

                    mainPackage.ceo.Clear();
                    mainPackage.ceo.AddRange(list2);

                    f = true;

                }
                else
                {
                    unito = true;
                }

            }   //Match se become one
        }

       if(!f && !unito)
        {


            PolygonOperation po = new PolygonOperation();

            Polygon tr = new Polygon();

            Polygon tg = new Polygon();

            foreach (var vertex in mainPackage.ceq)
            {

                tr.Points.Add(vertex.ToPoint());

            }

            foreach (var vertex in finalPackage.ceq)
            {

                tg.Points.Add(vertex.ToPoint());

            }

            List<PolygonOperation.PolygonWithHoles> resPO = null;

            resPO = po.PolygonOperations(tr,tg , PolygonOperation.PolygonOperationsEnum.UNION);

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

            var list2 = ContourData.mt(points, mainPackage, finalPackage);

            mainPackage.ceq.Clear();
            mainPackage.ceq.AddRange(points);

            mainPackage.ceo.Clear();
            mainPackage.ceo.AddRange(list2);

            f = true;

            }
            else
            {

                List<List<IntPoint>> result1 = new List<List<IntPoint>>();

                var lstX = new Clipper();

                lstX.AddPath(finalPackage.ceq, PolyType.ptClip, true);
                lstX.AddPath(mainPackage.ceq, PolyType.ptSubject, true);
                lstX.Execute(ClipType.ctUnion, result1);

                if (result1.Count == 1)
                {

                    MergeClosePoints(result1[0], gap);

                    if (!ultimato && result1[0].Count >= 99)
                    {

                        return false;

                    }

                    var lis = ContourData.mt(result1[0], mainPackage, finalPackage);

                    mainPackage.ceq.Clear();
                    mainPackage.ceq.AddRange(result1[0]);

                    mainPackage.ceo.Clear();
                    mainPackage.ceo.AddRange(lis);

                    f = true;


                }

            }

        }

        return f;


    }

    public static bool UnionPaths(List<IntPoint> partOne, List<IntPoint> partTwo, double gapToAvoid)
    {

        FindCloseVertices(partOne , partTwo , out int cc , out int cc1 , out int cc2 , out int cc3 , out int cc4 , gapToAvoid);

        if (cc1 != cc2 && cc2 != -1 && cc3 != cc4 && cc4 != -1 && cc == 2)
        {
            pelnovel.PolygonOperation.CreatePolygons createPolygons = new pelnovel.PolygonOperation.CreatePolygons();

            List<LineSegment> list = new List<LineSegment>();

            if (cc1 > cc2)
            {
                pelnovel.Compare.Swap(ref cc1, ref cc2);
            }
            if (cc3 > cc4)
            {
                pelnovel.Compare.Swap(ref cc3, ref cc4);
            }


            List<IntPoint> list2 = new List<IntPoint>();
            list2.AddRange(partOne);
            list2.RemoveRange(cc1 + 1, cc2 - cc1 - 1);


            List<IntPoint> list3 = new List<IntPoint>();
            list3.AddRange(partTwo);
            list3.RemoveRange(cc3 + 1, cc4 - cc3 - 1);

            cc2 -= partOne.Count - list2.Count;
            cc4 -= partTwo.Count - list3.Count;

            for (int i = 0; i < list2.Count; i++)
            {
                int num = (i + 1) % list2.Count;
                if (i != cc1 || num != cc2)
                {
                    if (i != cc2 || num != cc1)
                    {
                        list.Add(new LineSegment(list2[i].ToPoint(), list2[num].ToPoint()));
                    }
                }
            }

            for (int i = 0; i < list3.Count; i++)
            {
                int num = (i + 1) % list3.Count;
                if (i != cc3 || num != cc4)
                {
                    if (i != cc4 || num != cc3)
                    {
                        list.Add(new LineSegment(list3[i].ToPoint(), list3[num].ToPoint()));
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
        Polygon setupResult;
        foreach (var item2 in partTwo)
        {
            setupResult = poly2;
            setupResult.Points.Add(item2.ToPoint());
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


            var lstX = new ClipperLib.Clipper();

            lstX.AddPath(partTwo, ClipperLib.PolyType.ptClip, true);
            lstX.AddPath(partOne, ClipperLib.PolyType.ptSubject, true);
            lstX.Execute(ClipperLib.ClipType.ctUnion, resPolygons);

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



    private static void FindCloseVertices(List<IntPoint> gp, List<IntPoint> lr, out int matchCount, out int firstStart, out int firstEnd, out int secondStart, out int secondEnd, double tolerance)
    {
        firstStart = -1;
        firstEnd = -1;
        secondStart = -1;
        secondEnd = -1;

        int tmp = 0;
        for (int k = 0; k < gp.Count; k++)
        {
            for (int l = 0; l < lr.Count; l++)
            {
                IntPoint intPoint = gp[k];

                IntPoint intPoint2 = lr[l];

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

                    long x = (long)Math.Round(centerPoint2D.X * 100000.0, 0);
                    long y = (long)Math.Round(centerPoint2D.Y * 100000.0, 0);

                    intPoint.X = x;
                    intPoint.Y = y;
                    intPoint2.X = x;
                    intPoint2.Y = y;

                    gp.RemoveAt(k);
                    gp.Insert(k, intPoint);
                    lr.RemoveAt(l);
                    lr.Insert(l, intPoint2);

                    tmp++;

                    break;
                }
            }
        }

        matchCount = tmp;

    }


    private static string FormatAngleText(double angle , UnfoldParameters parameters)
    {

        string rt = string.Empty;

        double unitDeg = (double)angle * Constants.RAD_TO_DEG;

        switch (parameters.TextAngleType)
        {
            case 0:
                double result = Math.Floor(unitDeg);
                double min = Math.Floor((unitDeg - result) * 60);
                rt = parameters.TextAnglePrefix + result.ToString() + DataLookup.GetValue(46714) + min.ToString() + DataLookup.GetValue(46719) + parameters.TextAnglePostfix;
                break;
            default:

     

            string decimalString = string.Empty;

            if(parameters.TextAngleFormat == 0)
            {

                double Ab = Math.Round(unitDeg, 0);
                decimalString = Ab.ToString();

            }
            else if( parameters.TextAngleFormat == 1)
            {
                double Ab = Math.Round(unitDeg, 1);
                decimalString = Ab.ToString();
                
            }
            else if (parameters.TextAngleFormat == 2)
            {
                double Ab = Math.Round(unitDeg, 1);
                decimalString = Ab.ToString(DataLookup.GetValue(46717));
            }
            else if (parameters.TextAngleFormat == 3)
            {
                double Ab = Math.Round(unitDeg, 2);
                decimalString = Ab.ToString();
            }
            else if (parameters.TextAngleFormat == 4)
            {
                   double Ab = Math.Round(unitDeg, 2);
                decimalString = Ab.ToString(DataLookup.GetValue(46689));
            }
            else if (parameters.TextAngleFormat == 5)
            {
                double Ab = Math.Round(unitDeg, 3);
                decimalString = Ab.ToString();
            }
            else if (parameters.TextAngleFormat == 6)
            {
                double Ab = Math.Round(unitDeg, 3);
                decimalString = Ab.ToString(DataLookup.GetValue(46692));
            }

            rt = parameters.TextAnglePrefix + decimalString + parameters.TextAnglePostfix;
                break;
        }

        return rt;
    }
    #endregion

    private static bool FacesEqual(List<List<Point>> x1, List<List<Point>> x2)
    {

        bool res = false;

        if(x1.Count == x2.Count)
        { 

        res = true;

        for ( int y = 0; y < x1.Count; y++)
        {

            if(x1[y].Count != x2[y].Count)
            {
                res = false;
                break;
            }
            else
            {

                for(int z = 0;z < x1[y].Count; z++)
                {

                    if(!pelnovel.Geo.CompareTwoPoints3D(x1[y][z],x2[y][z]))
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
