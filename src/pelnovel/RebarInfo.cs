/*
 * Turns one Tekla reinforcement bar geometry into a list of segments, each with a length and a
 * pair of rotation and bending angles, and corrects those lengths for bend radii, bar diameter and
 * hooks. The constructor runs a fixed sequence. It parses the nominal diameter, special-cases
 * unhooked circular groups in GetMissingPoints, builds segments and chained angles in
 * CorrectSpirals, and adjusts lengths in SetAngles. It then folds hook legs into their neighbours
 * in CorrectHooks, applies the diameter summary correction, rounds, adds circular-group data in
 * UpdateParameters and finds the longest segments. The segment list, both angle lists and Geometry
 * are shared state that these steps change in place, so their order matters. Nested RebarGeometry
 * holds the bar's points, radii and hooks, and Segment is a point list carrying a length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using PolyLine = Tekla.Structures.Geometry3d.PolyLine;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace pelnovel
{
    #region RebarInfo

    public partial class RebarInfo : List<RebarInfo.Segment>
    {
        /// <summary>
        /// Selects how segment lengths are summarised. Only RealTeklaLength is declared; the
        /// constructor, GetMissingPoints and UpdateParameters each branch on whether the stored
        /// value equals it.
        /// </summary>
        public enum SummaryType
        {
            RealTeklaLength
        }

        private const int _geometryStart = 2;

        private SummaryType _lengthsType;

        /// <summary>
        /// Convenience overload: calls GetRebarGeometries(true) and GetRebarGeometries(false) and
        /// passes the geometry at the same index from each as the hooked and hookless geometry. The
        /// index must be valid for both lists.
        /// </summary>
        public RebarInfo(Tekla.Structures.Model.Reinforcement reinforcement,
                         int geometryIndex,
                         SummaryType lengthsType = SummaryType.RealTeklaLength) :
            this(reinforcement,
                 reinforcement.GetRebarGeometries(true)[geometryIndex] as Tekla.Structures.Model.RebarGeometry,
                 reinforcement.GetRebarGeometries(false)[geometryIndex] as Tekla.Structures.Model.RebarGeometry,
                 lengthsType)
        {
        }

        /// <summary>
        /// Every step below reads or rewrites the segments and angle lists left by the step before
        /// it. CorrectSpirals creates the segments and angles, SetAngles and CorrectHooks expect
        /// them to exist, and FindBiggest must run last.
        /// </summary>
        public RebarInfo(Tekla.Structures.Model.Reinforcement reinforcement,
                         Tekla.Structures.Model.RebarGeometry geometryWithHooks,
                         Tekla.Structures.Model.RebarGeometry geometryWithoutHooks,
                         SummaryType lengthsType = SummaryType.RealTeklaLength)
        {
            _lengthsType = lengthsType;

            Parent = reinforcement;
            Geometry = new RebarInfo.RebarGeometry(Parent, geometryWithHooks, geometryWithoutHooks);
            var rebarSize = Geometry.RebarSize;
            NominalDiameter = rebarSize;
            MandrelSize = Geometry.MandrelSize;
            RotationXAngles = new List<double>();
            BendingYAngles = new List<double>();
            IndexOfLongestSegment2D = 0;
            IndexOfLongestSegment3D = 0;
            // Taken from Geometry.Shape, which holds the shape of the geometry passed as
            // geometryWithHooks. GetMissingPoints may replace this list through its ref parameter
            // before CorrectSpirals uses it.
            List<Point> initialHooklessGeometryPoints = Geometry.Shape.Points.Cast<Point>().ToList();

            List<Point> hooklessGeometryPoints = null;
            Tekla.Structures.Model.RebarGeometry otherGeometry = null;
            LineSegment missingPointLineSegment = null;
            bool isStart = false;
            double angle = 0;

            double diameter = 0d;
            // NominalDiameter is a string, so it is parsed invariantly first. If both parses fail,
            // diameter stays 0 and every diameter-based correction below adds nothing.
            try
            {
                diameter = Double.Parse(NominalDiameter,
                                        NumberStyles.Any,
                                        CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                try
                {
                    exception.ToString();
                    // Fallback parse: removes every character other than digits and the invariant
                    // decimal point, so "12mm" becomes "12" and parses as 12.
                    string parsedResult = Regex.Replace(NominalDiameter,
                                                        @"[^0-9" +
                                                        CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator +
                                                        "]",
                                                        "");
                    diameter = Double.Parse(parsedResult,
                                            NumberStyles.Any,
                                            CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }

            // Only does anything for an unhooked CircleRebarGroup with bending radii. Its outputs
            // stay null or zero otherwise, which makes UpdateParameters return at once.
            GetMissingPoints(geometryWithoutHooks,
                             ref initialHooklessGeometryPoints,
                             out hooklessGeometryPoints,
                             out otherGeometry,
                             out missingPointLineSegment,
                             out isStart,
                             out angle);

            // Fills the segment list and both angle lists from the points. SetAngles and the hook
            // corrections index into these lists, so this call has to come first.
            CorrectSpirals(initialHooklessGeometryPoints);

            // Runs before CorrectHooks, because CorrectHooks calls Geometry.UpdatePoints, which
            // can remove entries from BendingRadiuses that this method indexes by bend position.
            SetAngles(Geometry, diameter);

            // Merges each detected hook leg into its neighbouring segment, so the segment and
            // angle lists each lose one entry per hook handled.
            CorrectHooks(initialHooklessGeometryPoints);

            // Adds a full diameter to every segment, then takes half a diameter back off the two
            // end segments. For lengths 200, 500 and 200 with diameter 12, the result is 206, 512
            // and 206, a total increase of (3 − 1) × 12.
            if (lengthsType == SummaryType.RealTeklaLength)
            {
                ForEach(s => s.Length += diameter);
                this.First().Length -= diameter / 2;
                this.Last().Length -= diameter / 2;
            }

            // Rounds each length to one decimal place using Math.Round's default to-even rule for
            // midpoints, so 0.25 becomes 0.2.
            ForEach(s => s.Round(1));
            // Runs after rounding. Any segment it appends for a circular group keeps its unrounded
            // length.
            UpdateParameters(hooklessGeometryPoints, otherGeometry, missingPointLineSegment, isStart, angle);
            // Recomputes both longest-segment indices from the final list, replacing whatever
            // CorrectSpirals stored.
            FindBiggest();
        }

        /// <summary>
        /// One entry per leg, in degrees. Each value is measured in a frame rotated by the previous
        /// leg's angles, so every entry is relative to the leg before it.
        /// </summary>
        public List<double> BendingYAngles { get; private set; }
        public RebarGeometry Geometry { get; private set; }
        public int IndexOfLongestSegment2D { get; private set; }
        public int IndexOfLongestSegment3D { get; private set; }
        /// <summary>
        /// Index of the segment whose main points are farthest apart in plan (X and Y only), as set
        /// by FindBiggest.
        /// </summary>
        public Segment LongestSegment2D => this[IndexOfLongestSegment2D];
        /// <summary>
        /// Index of the segment with the greatest Length value, as set by FindBiggest.
        /// </summary>
        public Segment LongestSegment3D => this[IndexOfLongestSegment3D];
        /// <summary>
        /// Twice the bending radius when all radii are equal, otherwise 0. UpdateParameters sets it
        /// to 0 for circular groups.
        /// </summary>
        public double MandrelSize { get; private set; }
        public string NominalDiameter { get; private set; }
        public Tekla.Structures.Model.Reinforcement Parent { get; private set; }
        /// <summary>
        /// One entry per leg, in degrees: the rotation about the local X axis, paired index by
        /// index with BendingYAngles.
        /// </summary>
        public List<double> RotationXAngles { get; private set; }

        /// <summary>
        /// Extra length a leg gains at one bend. angleBetween is the angle between the two leg
        /// directions, so 0 means straight on. With diameter 12 and a right-angle turn (π/2), the
        /// first branch gives 6 / tan(π/4) = 6. For a 60° turn it gives 6 / tan(π/3) ≈ 3.46.
        /// </summary>
        private static double CalculateHookAddition(double diameter,
                                                    double angleBetween,
                                                    double bendingRadius)
        {
            if (angleBetween <= Math.PI / 2)
            {
                return diameter / 2 / Math.Tan((Math.PI - angleBetween) / 2);
            }

            // Turns sharper than a right angle use the bending radius. The result is R + d − (R +
            // d/2) / tan((π − θ)/2).
            return bendingRadius + diameter - (bendingRadius + diameter / 2) / Math.Tan((Math.PI - angleBetween) / 2);
        }

        /// <summary>
        /// Returns one length per leg: the straight point-to-point distance, plus a hook addition
        /// for the bend at the leg's start and another for the bend at its end. The bend at point k
        /// uses BendingRadiuses[k − 1], so there must be one radius per inner point.
        /// </summary>
        private static IList<double> CalculateHooksLengths(RebarGeometry geometry)
        {
            var hooksLengths = new List<double>();
            Vector previousVector = null;
            for (int i = 1; i < geometry.Shape.Points.Count; ++i)
            {
                Vector currentVector = new Vector(((Point)geometry.Shape.Points[i]) - ((Point)geometry.Shape.Points[i - 1]));
                double length = currentVector.GetLength();
                if (previousVector != null)
                {
                    double previousAngle = previousVector.GetAngleBetween(currentVector);
                    // The bend at the start of leg i sits at point i − 1, so its radius is entry i
                    // − 2.
                    length += CalculateHookAddition(geometry.Diameter, previousAngle, (double)geometry.BendingRadiuses[i - 2]);
                }

                if (i < geometry.Shape.Points.Count - 1)
                {
                    Vector nextVector = new Vector(((Point)geometry.Shape.Points[i + 1]) - ((Point)geometry.Shape.Points[i]));
                    double nextAngle = currentVector.GetAngleBetween(nextVector);
                    // The bend at the end of leg i sits at point i, so its radius is entry i − 1.
                    length += CalculateHookAddition(geometry.Diameter, nextAngle, (double)geometry.BendingRadiuses[i - 1]);
                }

                hooksLengths.Add(length);
                previousVector = currentVector;
            }

            return hooksLengths;
        }

        /// <summary>
        /// Reports the leg's direction as two angles in degrees, measured in the current
        /// coordinates. rotationAngle is the angle about X from +Z, and bendingAngle is the angle
        /// from +X. For direction (0, 1, 0), the cross product (0,0,1)×(0,1,0) = (−1,0,0) makes the
        /// rotation −90 and the bending 90. For (1, 0, 1), the rotation is 0 and the bending 45.
        /// </summary>
        private static void GetRotationAngle(LineSegment lineSegment, ref double rotationAngle, ref double bendingAngle)
        {
            Point originPoint = lineSegment.Point1;
            var dirVector = new Vector(lineSegment.Point2 - originPoint);
            var deviationVector = new Vector(0, 0, 1);
            double angle = 0;

            // Dropping X projects the direction onto the YZ plane. A leg along X alone then has no
            // rotation and is given 0.
            dirVector.X = 0;
            if (Compare.EQ(dirVector.Z, 0d) && Compare.EQ(dirVector.Y, 0d))
            {
                angle = 0;
            }
            else
            {
                angle = deviationVector.GetAngleBetween(dirVector) * Constants.RAD_TO_DEG;
                if (Compare.LT(dirVector.Z, 0d))
                {
                    // Directions below the XY plane are measured from the other side, so the angle
                    // is reflected about 90°.
                    angle = 180 - angle;
                }

                // Any negative component of +Z × direction makes the rotation negative, which
                // gives it a sign.
                var cross = deviationVector.Cross(dirVector);
                if (Compare.LT(cross.Z, 0d) ||
                    Compare.LT(cross.Y, 0d) ||
                    Compare.LT(cross.X, 0d))
                {
                    angle = -angle;
                }
            }

            rotationAngle = angle;

            // The bending angle is taken from the full direction. It is folded into 0..90, mapped
            // to 90..180 when the leg points backwards along X, and made negative when it points
            // down.
            dirVector = new Vector(lineSegment.Point2 - originPoint);
            deviationVector = new Vector(1, 0, 0);
            double bendingAngleNoAbs = dirVector.GetAngleBetween(deviationVector) * Constants.RAD_TO_DEG;
            angle = bendingAngleNoAbs;

            if (Compare.GT(angle, 90))
            {
                angle = 180 - angle;
            }

            if (Compare.LT(dirVector.X, 0d))
            {
                angle = 180 - angle;
            }

            if (Compare.LT(dirVector.Z, 0d))
            {
                angle = -angle;
            }

            // A negative bending angle also flips the sign of the rotation, so the pair describes
            // the same direction.
            if (Compare.LT(angle, 0))
            {
                rotationAngle = -rotationAngle;
            }

            bendingAngle = angle;
        }

        /// <summary>
        /// Estimates a coil's axis from its points. It returns the start of the axis, the axis
        /// direction, an up vector perpendicular to it, and the axis length. Each consecutive point
        /// triple contributes the normal of its bend plane. The axis is the direction from the
        /// centre of the +100-scaled normals to the centre of the −100-scaled normals, so for a
        /// helix it follows the common normal direction.
        /// </summary>
        private static Tuple<Point, Vector, Vector, double> GetSummarizedGeometryVectors(List<Point> points)
        {
            Point minPoint = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
            Point maxPoint = new Point(double.MinValue, double.MinValue, double.MinValue);
            Point minUpVector = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
            Point maxUpVector = new Point(double.MinValue, double.MinValue, double.MinValue);
            Point minUpVectorBy100 = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
            Point maxUpVectorBy100 = new Point(double.MinValue, double.MinValue, double.MinValue);
            // Each pass covers points i, i+1 and i+2, so the bounding box includes every point. A
            // list needs at least three points before any normal is collected.
            for (int i = 0; i < points.Count - 2; i++)
            {
                minPoint = Geo.GetSmallest(points[i], minPoint);
                maxPoint = Geo.GetBiggest(points[i], maxPoint);
                int n = i + 1;
                minPoint = Geo.GetSmallest(points[n], minPoint);
                maxPoint = Geo.GetBiggest(points[n], maxPoint);
                int nn = i + 2;
                minPoint = Geo.GetSmallest(points[nn], minPoint);
                maxPoint = Geo.GetBiggest(points[nn], maxPoint);
                var dir1 = new Vector(points[n] - points[i]);
                dir1.Normalize();
                var dir2 = new Vector(points[n] - points[nn]);
                dir2.Normalize();
                var crossProduct = dir1.Cross(dir2);
                crossProduct.Normalize();
                minUpVector = Geo.GetSmallest(crossProduct * 100, minUpVector);
                maxUpVector = Geo.GetBiggest(crossProduct * 100, maxUpVector);
                minUpVectorBy100 = Geo.GetSmallest(crossProduct * -100, minUpVectorBy100);
                maxUpVectorBy100 = Geo.GetBiggest(crossProduct * -100, maxUpVectorBy100);
            }

            Point center = Geo.GetCenterPoint3D(minUpVector, maxUpVector);
            var localX = new Vector(Geo.GetCenterPoint3D(minUpVectorBy100, maxUpVectorBy100) - center);
            localX.Normalize();
            double size = Geo.GetDistanceBeetveenTwoPoints3D(minPoint, maxPoint);
            Point centerPoint = Geo.GetCenterPoint3D(minPoint, maxPoint);
            // A line through the bounding-box centre along the axis, long enough to cross the
            // whole shape. Its ends are replaced below by the intersections found for the first
            // and last points.
            var localXLineSegment = new LineSegment(centerPoint + (Point) (localX * size), centerPoint - (Point) (localX * size));
            // Called with localX as both direction and normal, once for the first point and once
            // for the last. When a call returns null, that end of the line keeps its bounding-box
            // value.
            Point intersection1 = Intersect.RayToPlaneIntersection3D(
                    centerPoint + (Point) localX, 
                    localX, 
                    localX, 
                    points.First(), 
                    false);
            Point intersection2 = Intersect.RayToPlaneIntersection3D(
                    centerPoint + (Point) localX, 
                    localX, 
                    localX, 
                    points.Last(), 
                    false);
            if (intersection1 != null)
            {
                localXLineSegment.Point1 = intersection1;
            }

            if (intersection2 != null)
            {
                localXLineSegment.Point2 = intersection2;
            }

            double zSize = Geo.GetDistanceBeetveenTwoPoints3D(localXLineSegment.Point2, localXLineSegment.Point1);
            // With a non-zero length, the axis direction is re-derived from the trimmed ends, so
            // it points from the first point's end towards the last point's end.
            if (Compare.GT(zSize, 0))
            {
                localX = new Vector(localXLineSegment.Point2 - localXLineSegment.Point1);
                localX.Normalize();
            }


            // localY is the axis flattened onto the XY plane. It is zero when the axis is
            // vertical.
            var localY = new Vector((Point)localX);
            localY.Z = 0;
            localY.Normalize();

            Vector localZ;

            // Chooses the up vector. A horizontal axis (its Z equals localY's Z, which is 0) takes
            // world Z, and a vertical axis takes −X. Any other axis takes the unit vector
            // perpendicular to it in its vertical plane, choosing the sign with the larger Z.
            if (Compare.EQ(localY.Z, localX.Z))
            {
                localZ = new Vector(0, 0, 1);
            }
            else if (Geo.CompareTwoPoints3D(localY, new Point(0, 0, 0)))
            {
                localZ = new Vector(-1, 0, 0);
            }
            else
            {
                var localYTemp1 = localX.Cross(localY);
                localYTemp1.Normalize();
                var localYTemp2 = localYTemp1.Cross(localX);
                localYTemp2.Normalize();
                var localYTemp3 = localYTemp2 * -1;
                if (Compare.LT(localYTemp3.Z, localYTemp2.Z))
                {
                    localZ = localYTemp2;
                }
                else
                {
                    localZ = localYTemp3;
                }
            }

            return new Tuple<Point, Vector, Vector, double>(localXLineSegment.Point1, localX, localZ, zSize);
        }

        /// <summary>
        /// Plan angle of the direction from p1 to the point that Geo.GetPointByAngleDistance2D
        /// returns for p1, p2 and π/2, normalised to 0..360 degrees. It is returned in radians
        /// unless returnRad is false. Points that coincide in plan give 0.
        /// </summary>
        private static double GetAngle(Point p1, Point p2, bool returnRad = true)
        {
            double result = 0d;
            if (Geo.CompareTwoPoints2D(p1, p2))
            {
                return 0;
            }

            Point rotatedPoint = Geo.GetPointByAngleDistance2D(p1, p2, Math.PI / 2);

            double deltaX = rotatedPoint.X - p1.X;
            double deltaY = rotatedPoint.Y - p1.Y;
            // Quadrant fix-up for Math.Atan. A positive deltaX and positive deltaY stay in 0..90.
            // A negative deltaX lands in 90..270. A positive deltaX with negative deltaY gets
            // +180, −180 and then +360, which places it in 270..360.
            double atan = Math.Atan(deltaY / deltaX) / Math.PI * 180.00;
            if (deltaX < 0 || deltaY < 0)
            {
                atan += 180.00;
            }

            if (deltaX > 0 && deltaY < 0)
            {
                atan -= 180.00;
            }

            if (atan < 0)
            {
                atan += 360.00;
            }

            double angle = atan % 360;
            // When deltaX is 0, the division gives ±infinity and both cases come out as 90.
            // Pointing down in Y is told apart here and turned into 270.
            if (Compare.EQ(angle, 90) && Compare.LT(rotatedPoint.Y, p1.Y))
            {
                angle += 180;
            }

            result = angle;

            return result * (returnRad ? Math.PI / 180 : 1);
        }

        /// <summary>
        /// Moves from midPoint against the vector (xgord, ygord) by dx, given that dist is that
        /// vector's length. Callers pass p1 − p2, so the result lies dx along the leg from p1
        /// towards p2.
        /// </summary>
        private static Point GetBendingPoint(Point midPoint,
                                             double dx,
                                             double dist,
                                             double xgord,
                                             double ygord)
        {
            double coef = dx / dist;
            return new Point(midPoint.X - xgord * coef, midPoint.Y - ygord * coef);
        }

        /// <summary>
        /// Fits a fillet of radius d into the corner at p1 formed by legs towards p2 and p3,
        /// working in the plane of the three points. It returns six points on the fillet circle.
        /// Callers read entries 1 and 2 and project them onto a leg, keeping the projection of
        /// whichever candidate lies farther from that leg. Any null point throws
        /// ArgumentNullException.
        /// </summary>
        private static List<Point> GetPolygonPointsFromBorderedCuirve(Point p1,
                                                                      Point p2,
                                                                      Point p3,
                                                                      double d)
        {
            if (p1 == null | p2 == null | p3 == null)
            {
                throw new ArgumentNullException();
            }

            var setPlane = new SetPlane(new Model());
            setPlane.Add(new[] {p1, p2, p3});
            setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(new List<Point> {p2, p1, p3}));

            var vectorP1toP2 = new Point(p1 - p2);
            var vectorP1toP3 = new Point(p1 - p3);

            // tan of half the angle between the legs. The tangent length from the corner to where
            // the fillet touches each leg is d divided by this.
            double angleP1 = Math.Abs(Math.Tan((Math.Atan2(vectorP1toP2.Y, vectorP1toP2.X) - Math.Atan2(vectorP1toP3.Y, vectorP1toP3.X)) / 2));
            double tsize = d / angleP1;
            double d1 = d;

            double m11 = Geo.GetVectorLength2D(vectorP1toP2);
            double n22 = Geo.GetVectorLength2D(vectorP1toP3);
            double m1n = Math.Min(m11, n22);
            // The tangent length cannot exceed the shorter leg, and the radius shrinks to match.
            // For a right angle (tan 45° = 1) and d = 30 with legs 20 and 50, tsize and d1 both
            // become 20.
            if (tsize > m1n)
            {
                tsize = m1n;
                d1 = m1n * angleP1;
            }

            Point r1 = GetBendingPoint(p1, tsize, m11, vectorP1toP2.X, vectorP1toP2.Y);
            Point r2 = GetBendingPoint(p1, tsize, n22, vectorP1toP3.X, vectorP1toP3.Y);
            // pm is the sum of the vectors from both tangent points back to the corner. Moving
            // from p1 against it by Geo.GetVectorLength2D(tsize, d1) places pom on the inner
            // bisector, where the fillet centre lies.
            Point pm = new Point(p1.X * 2 - r1.X - r2.X, p1.Y * 2 - r1.Y - r2.Y);
            double po = Geo.GetVectorLength2D(pm);
            double vectorI1I2 = Geo.GetVectorLength2D(tsize, d1);
            Point pom = GetBendingPoint(p1, vectorI1I2, po, pm.X, pm.Y);
            double startAngle = Math.Min(GetAngle(pom, r2, false), GetAngle(pom, r1, false));
            double endAngle = Math.Max(GetAngle(pom, r2, false), GetAngle(pom, r1, false));

            // GetAngle measures a direction turned by 90°, so each angle is shifted back by π/2 in
            // the sine and cosine. Entries 0 and 3 sit at the two tangent directions, and entries
            // 1, 2, 4 and 5 are 90° either side of them.
            List<Point> result = new List<Point>();
            List<double> angles = new List<double>();
            angles.Add(startAngle);
            angles.Add(startAngle - 90);
            angles.Add(endAngle + 90);
            angles.Add(endAngle);
            angles.Add(startAngle + 90);
            angles.Add(endAngle - 90);
            foreach (double angle in angles)
            {
                double x = pom.X + Math.Cos(angle * Math.PI / 180 - Math.PI / 2) * d1;
                double y = pom.Y + Math.Sin(angle * Math.PI / 180 - Math.PI / 2) * d1;
                Point p = new Point(x, y);
                result.Add(p);
            }

            // Entries 1 and 2 are replaced by 4 and 5 when entry 4 lies nearer the corner than
            // entry 1, so callers always read entries 1 and 2.
            if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints2D(result[4], p1), Geo.GetDistanceBeetveenTwoPoints2D(result[1], p1)))
            {
                result[1] = new Point(result[4]);
                result[2] = new Point(result[5]);
            }

            setPlane.Add(result);
            setPlane.End();
            return result;
        }

        /// <summary>
        /// Finds where the bar leaves the straight p1–p2 leg when it bends round the corner at p2
        /// with the given bend radius. It falls back to p2 when no such point is found. The work is
        /// done in the plane of the three points, and that plane is ended before returning.
        /// </summary>
        private static Point GetHookPoint(Point p1,
                                          Point p2,
                                          Point p3,
                                          RebarGeometry rebarGeometry,
                                          int bendingRadiusIndex)
        {
            var setPlane = new SetPlane(new Model());
            setPlane.Add(new[] {p1, p2, p3});
            setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(new List<Point> {p1, p2, p3}));

            var r = (double)rebarGeometry.BendingRadiuses[bendingRadiusIndex];
            double diameter = rebarGeometry.Diameter;
            // The polygon orientation picks which side of the legs the bend centre lies on, as
            // +90° or −90°.
            double side2 = (PolygonOperation.GetPolygonOrientation(new List<Point> { p1, p2, p3 }) ? -1 : 1) * Math.PI / 2;
            var additionalRadius = r + diameter / 2;
            Point point1 = Geo.GetPointByAngleDistance2D(p1, p2, side2, additionalRadius);
            Point point2 = Geo.GetPointByAngleDistance2D(p2, p1, -side2, additionalRadius);
            Point point3 = Geo.GetPointByAngleDistance2D(p2, p3, side2, additionalRadius);
            Point point4 = Geo.GetPointByAngleDistance2D(p3, p2, -side2, additionalRadius);

            // Offsets both legs sideways by radius plus half a diameter. Their intersection is
            // taken as the centre for the circle searches below.
            LineSegment middleLineSegment = Tekla.Structures.Geometry3d.Intersection.LineToLine(new Line(point1, point2), new Line(point3, point4));
            var intersectionPointList = new List<Point>();
            Intersect.IntersectLineToCircle2D(p1, p2, middleLineSegment.Point1, additionalRadius, ref intersectionPointList);
            Point destinationPoint = null;
            if (intersectionPointList.Count > 0)
            {
                Point a0 = intersectionPointList[0];
                Point a1 = p2;
                // Bisects between the first circle hit on p1–p2 and p2. A perpendicular from the
                // midpoint that meets the outer circle of radius r + diameter once stops the
                // search. Two hits move a0 inward and stop once they are within 5 units of each
                // other. No hit moves a1. The loop also ends when a0 and a1 meet.
                while (destinationPoint == null && Compare.NZ(Geo.GetDistanceBeetveenTwoPoints3D(a0, a1)))
                {
                    Point onSection = Geo.MovePointOnLine(a0, a1, Geo.GetDistanceBeetveenTwoPoints3D(a0, a1) / 2);
                    Point abc = Geo.GetPointByAngleDistance2D(onSection, a1, side2, 1000);
                    Intersect.IntersectLineToCircle2D(onSection, abc, middleLineSegment.Point1, r + diameter, ref intersectionPointList);

                    if (intersectionPointList.Count == 1)
                    {
                        destinationPoint = a0;
                    }
                    else if (intersectionPointList.Count > 0)
                    {
                        a0 = onSection;
                        if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(intersectionPointList[0], intersectionPointList[intersectionPointList.Count - 1]), 5))
                        {
                            destinationPoint = a0;
                        }
                    }
                    else
                    {
                        a1 = onSection;
                    }
                }
            }

            if (destinationPoint == null)
            {
                destinationPoint = p2;
            }

            setPlane.Add(new List<Point> { destinationPoint }.ToArray());
            setPlane.End();
            return destinationPoint;
        }

        /// <summary>
        /// Handles an unhooked CircleRebarGroup that has bending radii. For a spiral, uneven
        /// spacings count as having hooks. It swaps Geometry for one built from the hookless
        /// geometry, estimates the coil axis and tilt, and replaces basePoints with a two-point leg
        /// that sets where the first segment starts. Every out value stays null, false or 0
        /// otherwise.
        /// </summary>
        private void GetMissingPoints(Tekla.Structures.Model.RebarGeometry geometryWithoutHooks,
                                      ref List<Point> basePoints,
                                      out List<Point> fixPoints,
                                      out Tekla.Structures.Model.RebarGeometry fullGeometry,
                                      out LineSegment missingPointLineSegment,
                                      out bool isStart,
                                      out double angle)
        {
            fixPoints = null;
            fullGeometry = null;
            missingPointLineSegment = null;
            isStart = false;
            angle = 0;
            if (Parent is CircleRebarGroup && Geometry.BendingRadiuses.Count > 0)
            {
                var circleRebarGroup = (CircleRebarGroup) Parent;
                bool hasHooks = circleRebarGroup.StartHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK || circleRebarGroup.EndHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK;
                if (circleRebarGroup.StirrupType == CircleRebarGroup.CircleRebarGroupStirrupTypeEnum.STIRRUP_TYPE_SPIRAL)
                {
                    // More than one distinct spacing value makes a spiral take the ordinary hooked
                    // path.
                    hasHooks |= circleRebarGroup.Spacings.Cast<double>().ToList().Distinct().Count() > 1;
                }

                if (!hasHooks)
                {

                    Point centerPoint = new Point(0, 0, 0);

                    fullGeometry = geometryWithoutHooks;
                    fixPoints = Geo.ConvertPolygon(fullGeometry);
                    Geometry = new RebarInfo.RebarGeometry(Parent, fullGeometry, fullGeometry);

                    // Item1 is the axis start, Item2 its direction, Item3 the up vector and Item4
                    // the axis length.
                    var smallBiggestDirVector = GetSummarizedGeometryVectors(fixPoints);
                    Vector upVector = smallBiggestDirVector.Item3;
                    missingPointLineSegment = new LineSegment(
                            smallBiggestDirVector.Item1,
                            smallBiggestDirVector.Item1 +
                            (Point) (smallBiggestDirVector.Item2 * smallBiggestDirVector.Item4));

                    // If the far end of the axis is nearer (0,0,0) than the start, the axis is
                    // reversed so that it starts at the end nearer that point.
                    if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints3D(centerPoint, missingPointLineSegment.Point2),
                                   Geo.GetDistanceBeetveenTwoPoints3D(centerPoint, missingPointLineSegment.Point1)))
                    {
                        smallBiggestDirVector = new Tuple<Point, Vector, Vector, double>(
                                missingPointLineSegment.Point2,
                                smallBiggestDirVector.Item2 * -1,
                                smallBiggestDirVector.Item3,
                                smallBiggestDirVector.Item4);
                        missingPointLineSegment = new LineSegment(
                                smallBiggestDirVector.Item1,
                                smallBiggestDirVector.Item1 +
                                (Point) (smallBiggestDirVector.Item2 * smallBiggestDirVector.Item4));
                    }

                    // angle is the axis tilt from horizontal in degrees. It is 90 when the axis
                    // has no horizontal part, and its sign is negated when the axis points upward.
                    if (Compare.NE(smallBiggestDirVector.Item2.Z, 0.0))
                    {
                        var b1 = new Point(smallBiggestDirVector.Item2);
                        var b2 = new Point(smallBiggestDirVector.Item2);
                        b2.Z = 0;
                        if (Geo.CompareTwoPoints3D(b2,centerPoint))
                        {
                            angle = 90;
                        }
                        else
                        {
                            angle = (Geo.GetAngle3D(centerPoint, b1, b2) * Constants.RAD_TO_DEG);
                        }

                        if (Compare.LT(b2.Z, b1.Z))
                        {
                            angle = angle * -1;
                        }
                    }

                    // p2 is the axis start moved down the up vector by the first radius value. p1
                    // is one unit away from it along axis × up, giving a short leg tangent to the
                    // coil.
                    Point p2 = smallBiggestDirVector.Item1 - (Point) (upVector * (double) circleRebarGroup.RadiusValues[0]);
                    Vector upVectorRotated = smallBiggestDirVector.Item2.Cross(upVector);
                    upVectorRotated.Normalize();
                    Point p1 = p2 + (Point) upVectorRotated;

                    // Whichever of the two points is nearer (0,0,0) becomes the start. isStart
                    // records a swap, and without a swap the tilt is negated instead.
                    // UpdateParameters uses isStart to pick the sign of its own angle.
                    if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints3D(centerPoint, p1), Geo.GetDistanceBeetveenTwoPoints3D(centerPoint, p2)))
                    {
                        Point temp = p2;
                        p2 = p1;
                        p1 = temp;
                        isStart = true;
                    }
                    else
                    {
                        angle *= -1;
                    }

                    basePoints = new List<Point> {p2, p1};

                    // The shape's points are replaced only for summaries other than
                    // RealTeklaLength. With RealTeklaLength, Geometry keeps the full coil points.
                    if (SummaryType.RealTeklaLength != _lengthsType)
                    {
                        Geometry.Shape.Points = new ArrayList {p2, p1};
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of GetHook1 for the end hook, taking the last five points instead of the first
        /// five. It replaces the lengths of the last two segments, then merges the last two
        /// segments and their angle entries into one. It returns the hook's exit point, or null
        /// when the end hook is not flagged, there is only one segment, or the hook angle is ±180.
        /// </summary>
        private Point GetHook2(List<Point> points, Tuple<bool, bool> lastPointData)
        {
            Point lastPoint = null;

            if (lastPointData.Item2)
            {
                if (Count > 1)
                {
                    var setPlane = new SetPlane(new Model());
                    setPlane.Add(points);
                    setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(points));
                    if (Compare.NE(Math.Abs(Geometry.EndHook.Angle), 180))
                    {
                        // points[Count−1] → points[Count−2] is the hook leg. missingPoint, four
                        // points from the end, is where the leg before it starts.
                        var temporaryPoints = new List<Point> {points[points.Count - 3], points[points.Count - 2], points[points.Count - 1]};

                        Point uselessPoint = points[points.Count - 1];
                        Point missingPoint = points[points.Count - 4];
                        // When the bend at missingPoint is sharper than a right angle,
                        // missingPoint is pulled back to the fillet's tangent point on that leg.
                        if (points.Count - 5 >= 0 &&
                            Compare.LT(Geo.GetAngle3D(missingPoint, points[points.Count - 5], points[points.Count - 3]), Constants.PI / 2))
                        {
                            var lineSegment = new LineSegment(points[points.Count - 3], missingPoint);
                            double r = (double) Geometry.BendingRadiuses[Geometry.BendingRadiuses.Count - 2];
                            List<Point> poly = GetPolygonPointsFromBorderedCuirve(missingPoint, points[points.Count - 3], points[points.Count - 5], r);
                            Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(poly[1], lineSegment, true);
                            Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(poly[2], lineSegment, true);
                            missingPoint = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, poly[1]),
                                                      Geo.GetDistanceBeetveenTwoPoints3D(p2, poly[2]))
                                    ? p1
                                    : p2;
                        }

                        // Where the hook leg line and the previous leg line meet is taken as the
                        // virtual corner that both new lengths are measured to.
                        var line1 = new Line(uselessPoint, points[points.Count - 2]);
                        var line2 = new Line(points[points.Count - 3], missingPoint);
                        LineSegment intersection = Tekla.Structures.Geometry3d.Intersection.LineToLine(line1, line2);

                        GetHookPoint(uselessPoint, intersection.Point1, missingPoint, Geometry, Geometry.BendingRadiuses.Count - 1);

                        // Hooks over 90° measure both legs to the fillet tangent points around the
                        // virtual corner, so the rounded part is left out. Smaller hooks measure
                        // to the corner itself.
                        if (Compare.GT(Math.Abs(Geometry.EndHook.Angle), 90))
                        {
                            double difference = Geometry.EndHook.Radius + Geometry.Diameter / 2;
                            List<Point> outputPoints = GetPolygonPointsFromBorderedCuirve(intersection.Point1, uselessPoint, missingPoint, difference);
                            Point a = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[1], intersection.Point1, uselessPoint, true);
                            Point b = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[2], intersection.Point1, uselessPoint,
                                                                                      true);
                            Point c = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[1], intersection.Point1, missingPoint,
                                                                                      true);
                            Point d = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[2], intersection.Point1, missingPoint,
                                                                                      true);
                            Segment s1Copy;
                            Segment s2Copy;
                            if (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(a, outputPoints[1]), Geo.GetDistanceBeetveenTwoPoints3D(b, outputPoints[2])))
                            {
                                s1Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, a), temporaryPoints.ToArray());
                            }
                            else
                            {
                                s1Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, b), temporaryPoints.ToArray());
                            }

                            if (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(c, outputPoints[1]), Geo.GetDistanceBeetveenTwoPoints3D(d, outputPoints[2])))
                            {
                                s2Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, c), temporaryPoints.ToArray());
                            }
                            else
                            {
                                s2Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, d), temporaryPoints.ToArray());
                            }

                            this[Count - 1] = s1Copy;
                            this[Count - 2] = s2Copy;
                        }
                        else
                        {
                            this[Count - 1] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, intersection.Point1), temporaryPoints.ToArray());
                            this[Count - 2] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, intersection.Point1), temporaryPoints.ToArray());
                        }

                        lastPoint = new Point(GetHookPoint(missingPoint, intersection.Point1, uselessPoint, Geometry, Geometry.BendingRadiuses.Count - 1));
                    }

                    if (lastPoint != null)
                    {
                        setPlane.Add(new[] {lastPoint});
                    }

                    setPlane.End();
                    // Merges even when the hook angle is ±180, because this block sits outside the
                    // angle test. The hook's bending and rotation are added to the previous leg's,
                    // the second-to-last segment's first point is carried into the last, and the
                    // second-to-last entries are removed.
                    BendingYAngles[BendingYAngles.Count - 1] += BendingYAngles[BendingYAngles.Count - 2];

                    RotationXAngles[RotationXAngles.Count - 1] += RotationXAngles[RotationXAngles.Count - 2];
                    if (!this[Count - 1].Contains(this[Count - 2].First()))
                    {
                        this[Count - 1].Insert(0, this[Count - 2].First());
                    }

                    this.RemoveAt(Count - 2);

                    BendingYAngles.RemoveAt(BendingYAngles.Count - 2);

                    RotationXAngles.RemoveAt(RotationXAngles.Count - 2);
                }
            }

            return lastPoint;
        }

        /// <summary>
        /// Corrects each segment by the difference between the radius-aware lengths from
        /// CalculateHooksLengths and a length rebuilt from the points. The rebuilt length shortens
        /// or extends each leg end by how its bend affects a bar of the given diameter. It relies
        /// on CorrectSpirals having filled the segments and BendingYAngles, and BendingYAngles must
        /// not be empty.
        /// </summary>
        private void SetAngles(RebarGeometry geometry, double diameter)
        {
            IList<double> lengths = CalculateHooksLengths(geometry);
            var lengthsFromPoints = new List<double>();

            List<Point> allPoints = geometry.Shape.Points.Cast<Point>().ToList();

            var setPlane = new SetPlane(new Model());
            setPlane.Add(allPoints);
            setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(allPoints));

            for (int i = 1; i < allPoints.Count; i++)
            {
                Point actualPoint = new Point(allPoints[i - 1]);
                Point nextPoint = new Point(allPoints[i]);
                Vector actualVector = new Vector(nextPoint - actualPoint);
                double currentHookLength = actualVector.Normalize();

                // BendingYAngles[i] describes the bend at the end of this leg, and [i − 1] the
                // bend at its start. Missing entries fall back to the first one.
                double currentBendingAngle = BendingYAngles.Count > i
                        ? BendingYAngles[i]
                        : BendingYAngles[0];
                double previousBendingAngle = BendingYAngles.Count > i - 1
                        ? BendingYAngles[i - 1]
                        : BendingYAngles[0];

                // A bend over 90° moves the leg end back to the fillet tangent point. The else-if
                // below still runs in that case, so the trimmed end is also pushed out by half a
                // diameter.
                if (i + 1 < allPoints.Count && Compare.GT(Math.Abs(currentBendingAngle), 90))
                {
                    Point nextNextPoint = new Point(allPoints[i + 1]);
                    double r = (double) geometry.BendingRadiuses[i - 1] + geometry.Diameter / 2;
                    List<Point> outputData = GetPolygonPointsFromBorderedCuirve(nextPoint, actualPoint, nextNextPoint, r);

                    Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[1], actualPoint, nextPoint, true);
                    Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[2], actualPoint, nextPoint, true);
                    nextPoint = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, outputData[1]), Geo.GetDistanceBeetveenTwoPoints3D(p2, outputData[2])) ? p1 : p2;
                }

                // For bends between 0 and 90°, angle2D is the angle between the backward direction
                // and the bisector of the two legs. The end then moves out by d/2 / tan(angle2D).
                // Straight legs at inner points move out by d/2 instead, and the last point is
                // left alone.
                if (i + 1 < allPoints.Count && Compare.LT(Math.Abs(currentBendingAngle), 90) && Compare.GT(Math.Abs(currentBendingAngle), 0))
                {
                    var nextNextPoint = new Point(allPoints[i + 1]);
                    var nextNextPointVector = new Vector(nextNextPoint - nextPoint);
                    nextNextPointVector.Normalize();
                    var backwardPoints = new Vector(actualPoint - nextPoint);
                    backwardPoints.Normalize();

                    var overlap = new Vector((Point)nextNextPointVector + (Point)backwardPoints);
                    overlap.Normalize();

                    double angle2D = Geo.GetAngle3D(nextPoint, nextPoint + (Point) backwardPoints, nextPoint + (Point) overlap);
                    double addition = diameter / 2 / Math.Tan(angle2D);
                    nextPoint = nextPoint + (Point) (actualVector * addition);
                } else if (i < allPoints.Count - 1)
                {
                    nextPoint = nextPoint + (Point) (actualVector * (diameter / 2));
                }

                // Same treatment for the leg's start point, mirrored. The first point of the bar
                // is never moved.
                if (i > 1 && Compare.GT(Math.Abs(previousBendingAngle), 90))
                {
                    var preveiousPoint = new Point(allPoints[i - 2]);
                    double r = (double)geometry.BendingRadiuses[i-2]+geometry.Diameter/2;
                    List<Point> outputData = GetPolygonPointsFromBorderedCuirve(actualPoint, nextPoint, preveiousPoint, r);
                    Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[1], nextPoint, actualPoint, true);
                    Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[2], nextPoint, actualPoint, true);
                    actualPoint = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, outputData[1]), Geo.GetDistanceBeetveenTwoPoints3D(p2, outputData[2])) ? p1 : p2;
                }

                if (i > 1 && Compare.LT(Math.Abs(previousBendingAngle), 90) && Compare.GT(Math.Abs(previousBendingAngle), 0))
                {
                    var nextNextPoint = new Point(allPoints[i - 2]);
                    var nextNextPointVector = new Vector(nextNextPoint - actualPoint);
                    nextNextPointVector.Normalize();
                    var backwardPoints = new Vector(nextPoint - actualPoint);
                    backwardPoints.Normalize();

                    var overlap = new Vector((Point)nextNextPointVector + (Point)backwardPoints);
                    overlap.Normalize();

                    double angle2D = Geo.GetAngle3D(actualPoint, actualPoint + (Point)backwardPoints, actualPoint + (Point)overlap);
                    double addition = diameter / 2 / Math.Tan(angle2D);
                    actualPoint = actualPoint - (Point)(actualVector * addition);
                } else if (i != 1)
                {
                    actualPoint = actualPoint - (Point)(actualVector * (diameter / 2));
                }

                double calculatedHookLength = Distance.PointToPoint(actualPoint, nextPoint);

                // Legs that have a radius at index i − 1 keep full precision. Any others are
                // rounded to two decimals.
                if (geometry.BendingRadiuses != null && geometry.BendingRadiuses.Count > i - 1)
                {
                    lengthsFromPoints.Add(calculatedHookLength);
                }
                else
                {
                    lengthsFromPoints.Add(Math.Round(calculatedHookLength, 2));
                }
            }

            setPlane.End();
            // The += operator builds a new Segment with the same points and adjusted length, so
            // each entry is replaced and not changed in place.
            for (int i = 0; i < Count; i++)
            {
                this[i] += lengths[i] - lengthsFromPoints[i];
            }
        }

        /// <summary>
        /// Folds the start hook into the next segment. It requires the start hook to be flagged by
        /// UpdatePoints and more than one segment. Unless the hook angle is ±180, the first two
        /// lengths are recomputed from the virtual corner of the hook leg and the following leg.
        /// The first two segments and their angle entries are then merged into one. It returns the
        /// hook exit point or null.
        /// </summary>
        private Point GetHook1(List<Point> points, Tuple<bool, bool> firstPointData)
        {
            Point firstPoint = null;

            if (firstPointData.Item1)
            {
                if (Count > 1)
                {
                    var setPlane = new SetPlane(new Model());
                    setPlane.Add(points);
                    setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(points));
                    if (Compare.NE(Math.Abs(Geometry.StartHook.Angle), 180))
                    {
                        var temporaryPoints = new List<Point> {points[0], points[1], points[2]};

                        Point uselessPoint = points[0];
                        Point missingPoint = points[3];
                        // When the bend at points[3] is sharper than a right angle, points[3] is
                        // pulled back to its fillet tangent point. It uses BendingRadiuses[2],
                        // which is read after UpdatePoints may already have removed an entry.
                        if (points.Count > 4 &&
                            Compare.LT(Geo.GetAngle3D(missingPoint, points[4], points[2]), Constants.PI / 2))
                        {
                            var lineSegment = new LineSegment(points[2], missingPoint);
                            var r = (double) Geometry.BendingRadiuses[2];
                            List<Point> poly = GetPolygonPointsFromBorderedCuirve(missingPoint, points[2], points[4], r);
                            Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(poly[1], lineSegment, true);
                            Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(poly[2], lineSegment, true);
                            missingPoint = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, poly[1]),
                                                      Geo.GetDistanceBeetveenTwoPoints3D(p2, poly[2]))
                                    ? p1
                                    : p2;
                        }

                        var line1 = new Line(uselessPoint, points[1]);
                        var line2 = new Line(points[2], missingPoint);
                        LineSegment intersection = Tekla.Structures.Geometry3d.Intersection.LineToLine(line1, line2);

                        GetHookPoint(uselessPoint, intersection.Point1, missingPoint, Geometry, 0);

                        // Hooks over 90° measure both lengths to the fillet tangent points around
                        // the virtual corner. Smaller hooks measure to the corner itself.
                        if (Compare.GT(Math.Abs(Geometry.StartHook.Angle), 90))
                        {
                            double difference = Geometry.StartHook.Radius + Geometry.Diameter / 2;
                            List<Point> outputPoints = GetPolygonPointsFromBorderedCuirve(intersection.Point1, uselessPoint, missingPoint, difference);
                            Point a = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[1], intersection.Point1, uselessPoint, true);
                            Point b = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[2], intersection.Point1, uselessPoint,
                                                                                      true);
                            Point c = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[1], intersection.Point1, missingPoint,
                                                                                      true);
                            Point d = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputPoints[2], intersection.Point1, missingPoint,
                                                                                      true);
                            Segment s1Copy;
                            Segment s2Copy;
                            if (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(a, outputPoints[1]),
                                           Geo.GetDistanceBeetveenTwoPoints3D(b, outputPoints[2])))
                            {
                                s1Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, a), temporaryPoints.ToArray());
                            }
                            else
                            {
                                s1Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, b), temporaryPoints.ToArray());
                            }

                            if (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(c, outputPoints[1]),
                                           Geo.GetDistanceBeetveenTwoPoints3D(d, outputPoints[2])))
                            {
                                s2Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, c), temporaryPoints.ToArray());
                            }
                            else
                            {
                                s2Copy = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, d), temporaryPoints.ToArray());
                            }

                            this[0] = s1Copy;
                            this[1] = s2Copy;
                        }
                        else
                        {
                            this[0] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(uselessPoint, intersection.Point1), temporaryPoints.ToArray());
                            this[1] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(missingPoint, intersection.Point1), temporaryPoints.ToArray());
                        }

                        firstPoint = new Point(GetHookPoint(missingPoint, intersection.Point1, uselessPoint, Geometry, 0));
                    }

                    if (firstPoint != null)
                    {
                        setPlane.Add(new[] {firstPoint});
                    }

                    setPlane.End();
                    // The hook leg's bending and rotation are added onto entry 2, the leg that
                    // becomes the new second one. Segment 0 takes segment 1's last point, and
                    // entry 1 is removed from all three lists. Entry 0 keeps its angles.
                    BendingYAngles[2] += BendingYAngles[1];

                    RotationXAngles[2] += RotationXAngles[1];
                    if (!this[0].Contains(this[1].Last()))
                    {
                        this[0].Add(this[1].Last());
                    }

                    this.RemoveAt(1);

                    BendingYAngles.RemoveAt(1);

                    RotationXAngles.RemoveAt(1);
                }
            }

            return firstPoint;
        }

        /// <summary>
        /// Builds the segments and both angle lists for any point chain, not only spirals. Each
        /// leg's rotation and bending angles are measured in a frame that follows the previous leg.
        /// Segments get 3D lengths with their ends trimmed at bends over 90°. Two points give a
        /// single straight segment.
        /// </summary>
        private void CorrectSpirals(List<Point> point)
        {
            SetPlane plane = new SetPlane(new Model());
            plane.Add(point);

            Vector direction = new Vector(point[1] - point[0]);
            direction.Z = 0;
            // The first frame sits at point 0 with axes turned about Z by the heading of the first
            // leg's plan direction, so the first leg's angles do not depend on its plan heading.
            Matrix mat = MatrixFactory.Rotate(-(Math.Atan2(direction.Y, direction.X) * Constants.RAD_TO_DEG * Constants.DEG_TO_RAD), new Vector(0, 0, 1000));
            Point dir = mat.Transform(new Point(0, 0, 0) + new Vector(0, 1000, 0));
            Point dir2 = mat.Transform(new Point(0, 0, 0) + new Vector(1000, 0, 0));
            Vector newPolygonDirVector = new Vector(dir - new Point(0, 0, 0));
            Vector newPolygonDirVector2 = new Vector(dir2 - new Point(0, 0, 0));

            plane.Begin(new CoordinateSystem(point[0], newPolygonDirVector2, newPolygonDirVector));

            double x = 0d;
            double x2 = 0d;
            IndexOfLongestSegment2D = 0;
            IndexOfLongestSegment3D = 0;
            GetRotationAngle(new LineSegment(point[0], point[1]), ref x, ref x2);
            RotationXAngles.Add(x);
            BendingYAngles.Add(x2);
            // For each inner point, two more frames are begun: one rotated about X by the previous
            // leg's rotation, then one about Y by its bending. The next leg is measured in the
            // second, so entry j describes leg j relative to leg j − 1.
            for (int j = 1; j < point.Count - 1; j++)
            {
                Point current = point[j];
                Point next = point[j + 1];

                dir = MatrixFactory.Rotate(-(RotationXAngles[j - 1] * Constants.DEG_TO_RAD), new Vector(1000, 0, 0)).Transform(new Point(0, 0, 0) + new Vector(0, 1000, 0));
                direction = new Vector(dir - new Point(0, 0, 0));

                plane.Begin(new CoordinateSystem(current, new Vector(1000, 0, 0), direction));

                Vector root = new Vector(MatrixFactory.Rotate(BendingYAngles[j - 1] * Constants.DEG_TO_RAD, new Vector(0, 1000, 0)).Transform(new Point(0, 0, 0) + new Vector(1000, 0, 0)) - new Point(0, 0, 0));
                plane.Begin(new CoordinateSystem(current, root, new Vector(0, 1000, 0)));

                GetRotationAngle(new LineSegment(current, next), ref x, ref x2);

                BendingYAngles.Add(x2);
                RotationXAngles.Add(x);
            }

            // Ends the frames begun above before the polygon plane is set up.
            for (int i = 0; i < point.Count * 2 - 2; i++)
            {
                plane.End();
            }

            if (point.Count > 2)
            {
                SetPlane setPlane = new SetPlane(new Model());
                setPlane.Add(point);
                setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(point));

                Segment longestSegment = new Segment();
                double longestSize2D = double.MinValue;
                for (int j = 1; j < point.Count; j++)
                {
                    var curP1 = new Point(point[j - 1]);
                    var curP2 = new Point(point[j]);
                    // A bend over 90° at the end of the leg moves the leg's end to the fillet
                    // tangent point. A bend over 90° at the start moves its start. The segment
                    // still stores the untrimmed original points.
                    if (j + 1 < point.Count && Compare.GT(Math.Abs(BendingYAngles[j]), 90))
                    {
                        var nextPoint = new Point(point[j + 1]);
                        double r = (double)Geometry.BendingRadiuses[j-1] +Geometry.Diameter/2;
                        List<Point> outputData = GetPolygonPointsFromBorderedCuirve(curP2, curP1, nextPoint, r);
                        Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[1], curP1, curP2, true);
                        Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[2], curP1, curP2, true);
                        curP2 = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, outputData[1]), Geo.GetDistanceBeetveenTwoPoints3D(p2, outputData[2])) ? p1 : p2;
                    }

                    if (j > 1 && Compare.GT(Math.Abs(BendingYAngles[j - 1]), 90))
                    {
                        var nextPoint = new Point(point[j - 2]);
                        double r = (double)Geometry.BendingRadiuses[j-2]+Geometry.Diameter/2;
                        List<Point> outputData = GetPolygonPointsFromBorderedCuirve(curP1, curP2, nextPoint, r);
                        Point p1 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[1], curP2, curP1, true);
                        Point p2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(outputData[2], curP2, curP1, true);
                        curP1 = Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(p1, outputData[1]), Geo.GetDistanceBeetveenTwoPoints3D(p2, outputData[2])) ? p1 : p2;
                    }

                    double size3D = Distance.PointToPoint(curP1, curP2);
                    double size2D = Geo.GetDistanceBeetveenTwoPoints2D(curP1, curP2);
                    // The stored length is the trimmed 3D distance, rounded to two decimals only
                    // when no radius exists at index j − 1.
                    if (Geometry.BendingRadiuses != null && Geometry.BendingRadiuses.Count > j - 1)
                    {
                        Add(new Segment(size3D, point[j - 1], point[j]));
                    }
                    else
                    {
                        Add(new Segment((Math.Round(size3D, 2)), point[j - 1], point[j]));
                    }

                    // Tracks the longest segment by length and by plan distance. The index is the
                    // leg number j, and FindBiggest recomputes both indices at the end of
                    // construction.
                    if (this[Count - 1] > longestSegment)
                    {
                        longestSegment = this[Count - 1];
                        IndexOfLongestSegment3D = j;
                    }

                    if (Compare.GT(size2D, longestSize2D))
                    {
                        longestSize2D = size2D;
                        IndexOfLongestSegment2D = j;
                    }
                }

                setPlane.End();
            }
            else
            {
                Add(new Segment(Distance.PointToPoint(point[0], point[1]), point[0], point[1]));
            }
        }

        /// <summary>
        /// Gets the hook flags from Geometry.UpdatePoints, which can drop bending radii, and folds
        /// the start hook and then the end hook. GetHook2 reads the list as GetHook1 left it.
        /// </summary>
        private void CorrectHooks(List<Point> points)
        {
            Tuple<bool, bool> pointData = Geometry.UpdatePoints();

            Point hookPoint1 = GetHook1(points, pointData);
            Point hookPoint2 = GetHook2(points, pointData);
            // When exactly three segments remain and both hooks were folded, the middle length
            // becomes the straight distance between the two hook exit points.
            if (Count - 2 == 1)
            {
                if (hookPoint1 != null && hookPoint2 != null)
                {
                    this[1].Length = Geo.GetDistanceBeetveenTwoPoints3D(hookPoint1, hookPoint2);
                }
            }
        }

        /// <summary>
        /// Finishes an unhooked circular group using what GetMissingPoints produced. It computes
        /// the bar's total length and the angle pair for the coil, and appends them as a final
        /// angle entry and segment. It does nothing when GetMissingPoints did not handle this bar.
        /// </summary>
        private void UpdateParameters(IList<Point> hooklessGeometryPoints,
                                      Tekla.Structures.Model.RebarGeometry fullGeometry,
                                      LineSegment missingPointLineSegment,
                                      bool isStart,
                                      double angle)
        {
            if (hooklessGeometryPoints == null || fullGeometry == null)
            {
                return;
            }

            // The cast holds because the early return passes only when GetMissingPoints handled a
            // CircleRebarGroup.
            var circleRebarGroup = (CircleRebarGroup) Parent;
            Point centerPoint = new Point(0, 0, 0);
            MandrelSize = 0;
            // The short tangent segment from the constructed start leg is cleared. The segment
            // holding the coil length is appended below.
            this[0] = new Segment();
            List<double> radiusValues = circleRebarGroup.RadiusValues.Cast<double>().ToList();
            double radius = radiusValues[0];
            Point zeroPoint = new Point(radius, 0, 0);
            double heightBefore = 0d;
            double angleAfter = 0d;
            double baseLength = 2 * Math.PI * radius;
            double length = 0d;
            if (circleRebarGroup.StirrupType == CircleRebarGroup.CircleRebarGroupStirrupTypeEnum.STIRRUP_TYPE_POLYGONAL)
            {
                // A polygonal ring's length is the circumference minus both offsets. heightBefore
                // is the arc swept in degrees: radius 100 with offsets 20 and 8.32 gives 600 of
                // 628.32, or about 343.8°.
                length = baseLength - circleRebarGroup.StartPointOffsetValue - circleRebarGroup.EndPointOffsetValue;
                heightBefore = 360 * (length / baseLength);
                // A full ring of 360° or more gets angleAfter as the angle at the centre between
                // (r,0,0) and (r, diameter, 0), so the overlap step is one bar diameter.
                if (Compare.GE(heightBefore, 360))
                {
                    var missingPoint = new Point(radius, fullGeometry.Diameter, 0);
                    angleAfter = Geo.GetAngle3D(centerPoint, zeroPoint, missingPoint) * Constants.RAD_TO_DEG;
                }
            }
            else
            {
                // For a spiral, the number of turns is the axis length divided by the pitch.
                // Radius 200, pitch 100 and axis 1000 give 10 turns, a length of about 12566,
                // angleAfter = asin(0.5) = 30° and heightBefore = 3600°.
                double spacings = (double)circleRebarGroup.Spacings[0];
                double wholes = Geo.GetDistanceBeetveenTwoPoints3D(missingPointLineSegment.Point1, missingPointLineSegment.Point2) / spacings;
                length = baseLength * wholes;
                double angleLength = spacings / radius;
                angleAfter = Math.Asin(angleLength) * Constants.RAD_TO_DEG;
                // Math.Asin gives NaN when pitch exceeds radius. In that case the angle becomes 90
                // and the length is scaled by pitch / radius.
                if (Double.IsNaN(angleAfter))
                {
                    angleAfter = 90;
                    if (Compare.GT(spacings, radius))
                    {
                        length *= angleLength;
                    }
                }

                heightBefore = 360 * (length / baseLength);
            }

            // The sign of angleAfter follows the start choice made in GetMissingPoints.
            if (!isStart)
            {
                angleAfter = angleAfter * -1;
            }

            // Entry 0 takes the axis tilt, and the coil's own angles are appended as a new last
            // entry in both lists.
            RotationXAngles[0] = angle;
            RotationXAngles.Add(angleAfter);
            BendingYAngles.Add(heightBefore);

            // RealTeklaLength keeps a single segment holding the full bar length. Otherwise the
            // empty first segment stays and a segment carrying the radius is added.
            if (SummaryType.RealTeklaLength == _lengthsType)
            {
                Add(new Segment(length, Geometry.ToArray()));
                RemoveAt(0);
            }
            else
            {
                Add(new Segment(radius, Geometry.ToArray()));
            }
        }

        /// <summary>
        /// Picks the first segment with the greatest Length for the 3D index and the first with the
        /// greatest plan distance between main points for the 2D index. The strict greater-than
        /// keeps earlier segments on ties.
        /// </summary>
        private void FindBiggest()
        {
            double maxLength = double.MinValue;
            double maxCalculatedLength = double.MinValue;
            for (int i = 0; i < Count; i++)
            {
                double processedCalculatedLength = Geo.GetDistanceBeetveenTwoPoints2D(this[i].MainPoint1, this[i].MainPoint2);

                if (Compare.GT(this[i].Length, maxLength))
                {
                    maxLength = this[i].Length;
                    IndexOfLongestSegment3D = i;
                }

                if (Compare.GT(processedCalculatedLength, maxCalculatedLength))
                {
                    maxCalculatedLength = processedCalculatedLength;
                    IndexOfLongestSegment2D = i;
                }
            }
        }

        /// <summary>
        /// Hides List.Reverse so that a reversed bar also reverses its angle lists, its geometry,
        /// hook order and each segment's points, and mirrors both longest indices.
        /// </summary>
        public virtual void Reverse()
        {
            base.Reverse();
            // Despite the local names, each index is mirrored to itself. With 5 segments, a 2D
            // index of 1 becomes 3 and a 3D index of 4 becomes 0.
            int indexOfLongestSegment3D = Count - 1 - IndexOfLongestSegment2D;
            int indexOfLongestSegment2D = Count - 1 - IndexOfLongestSegment3D;
            IndexOfLongestSegment2D = indexOfLongestSegment3D;
            IndexOfLongestSegment3D = indexOfLongestSegment2D;
            RotationXAngles.Reverse();
            BendingYAngles.Reverse();
            Geometry.Reverse();
            ForEach(s => s.Reverse());
        }

        #region RebarGeometry

        public partial class RebarGeometry : List<Point>
        {
            /// <summary>
            /// Collects the bar's diameter, radii, shape and hooks. All three arguments must be
            /// non-null or it throws ArgumentNullException. Radii and shape come from the hooked
            /// geometry. The hookless geometry is used only to clear a hook whose end point
            /// matches, meaning no hook material is present there.
            /// </summary>
            public RebarGeometry(Tekla.Structures.Model.Reinforcement reinforcement,
                                 Tekla.Structures.Model.RebarGeometry rebarGeometry,
                                 Tekla.Structures.Model.RebarGeometry rebarGeometryNoHooks)
            {
                if (null == reinforcement ||
                    null == rebarGeometry ||
                    null == rebarGeometryNoHooks)
                {
                    throw new ArgumentNullException();
                }

                Diameter = rebarGeometry.Diameter;
                BendingRadiuses = rebarGeometry.BendingRadiuses;
                Shape = rebarGeometry.Shape;
                StartHook = new RebarHookData();
                StartHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
                EndHook = new RebarHookData();
                EndHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;

                // The mandrel is twice the radius only when every radius is equal. With varying
                // radii it keeps its default of 0.
                if (BendingRadiuses.Count > 0)
                {
                    bool isStable = true;
                    for (int i = 1; i < BendingRadiuses.Count && isStable; ++i)
                    {
                        if (Compare.NE((double) BendingRadiuses[i - 1], (double) BendingRadiuses[i]))
                        {
                            isStable = false;
                        }
                    }

                    if (isStable)
                    {
                        MandrelSize = (double) BendingRadiuses[0] * 2;
                    }
                }
                else
                {
                    MandrelSize = 0;
                }

                // Hook data comes from the reinforcement type. Other types keep the NO_HOOK
                // placeholders created above.
                if (reinforcement is SingleRebar)
                {
                    var singleRebar = reinforcement as SingleRebar;
                    StartHook = singleRebar.StartHook;
                    EndHook = singleRebar.EndHook;
                }
                else if (reinforcement is RebarGroup)
                {
                    var rebarGroup = reinforcement as RebarGroup;
                    StartHook = rebarGroup.StartHook;
                    EndHook = rebarGroup.EndHook;
                }
                else if (reinforcement is RebarMesh)
                {
                    var rebarMesh = reinforcement as RebarMesh;
                    StartHook = rebarMesh.StartHook;
                    EndHook = rebarMesh.EndHook;
                }
                else if (reinforcement is CircleRebarGroup)
                {
                    var circleRebarGroup = reinforcement as CircleRebarGroup;
                    StartHook = circleRebarGroup.StartHook;
                    EndHook = circleRebarGroup.EndHook;
                }

                List<Point> pointsNoHooks = Geo.ConvertPolygon(rebarGeometryNoHooks);
                List<Point> points = Geo.ConvertPolygon(Shape);

                // Matching first points in the hooked and hookless shapes mean the start carries
                // no hook. The same test on the last points clears the end hook.
                if (Geo.CompareTwoPoints3D(pointsNoHooks.First(), points.First()))
                {
                    StartHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
                }

                if (Geo.CompareTwoPoints3D(pointsNoHooks.Last(), points.Last()))
                {
                    EndHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
                }

                SetDiameter(reinforcement);
                AddRange(Shape.Points.ToArray().Cast<Point>().ToList());
            }

            public ArrayList BendingRadiuses { get; private set; }
            public double Diameter { get; private set; }
            public RebarHookData EndHook { get; private set; }
            public double MandrelSize { get; private set; }
            public string RebarSize { get; private set; }
            public PolyLine Shape { get; private set; }
            public RebarHookData StartHook { get; private set; }

            /// <summary>
            /// Hides List.Reverse to also reverse the shape's points and radii and swap the two
            /// hooks.
            /// </summary>
            public virtual void Reverse()
            {
                base.Reverse();
                RebarHookData temp = StartHook;
                Shape.Points.Reverse();
                BendingRadiuses.Reverse();
                StartHook = EndHook;
                EndHook = temp;
            }

            /// <summary>
            /// Returns whether the start hook and the end hook should be folded. The end hook is
            /// checked with radii and points reversed, so CheckHook's index 1 refers to the second
            /// bend from that end. Everything is reversed back afterwards, but each true result
            /// leaves one fewer radius.
            /// </summary>
            public Tuple<bool, bool> UpdatePoints()
            {
                bool startData = CheckHook(StartHook);
                BendingRadiuses.Reverse();
                Shape.Points.Reverse();
                bool endData = CheckHook(EndHook);
                BendingRadiuses.Reverse();
                Shape.Points.Reverse();
                return new Tuple<bool, bool>(startData, endData);
            }

            /// <summary>
            /// Flags a hook only when it exists, the shape has more than three points, and its
            /// angle lies in (90, 180] or [−180, −90). A flagged hook removes the radius at index 1
            /// as a side effect.
            /// </summary>
            private bool CheckHook(RebarHookData hook)
            {
                bool correct = false;
                if (hook.Shape == RebarHookData.RebarHookShapeEnum.NO_HOOK)
                {
                    return correct;
                }

                int size = Shape.Points.Count;
                if (size > 3)
                {
                    if ((Compare.GE(hook.Angle, -180) &&
                         Compare.LT(hook.Angle, -90)) ||
                        (Compare.GT(hook.Angle, 90) &&
                         Compare.LE(hook.Angle, 180)))
                    {
                        correct = true;
                        BendingRadiuses.RemoveAt(1);
                    }
                }

                return correct;
            }
        }

        #endregion

        #region Segment

        /// <summary>
        /// Point list with a separately stored length. The length is not derived from the points
        /// and can be set freely. The points are used only for direction and main-point lookups.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{Length}, Count = {Count}")]
        public class Segment : List<Point>
        {
            public Segment()
            {
                Length = 0;
            }

            public Segment(double length) : this()
            {
                Length = length;
            }

            public Segment(double length, params Point[] points) : this()
            {
                Length = length;
                AddRange(points);
            }

            public double Length { get; set; }
            public Point MainPoint1 => GetMainPoint(true);
            public Point MainPoint2 => GetMainPoint(false);

            /// <summary>
            /// Both + operators return a new Segment holding the summed length. It carries a copy
            /// of the first operand's point list only.
            /// </summary>
            public static Segment operator +(Segment segment1, Segment segment2)
            {
                if (segment1 == null || segment2 == null)
                {
                    throw new ArgumentNullException();
                }

                return new Segment(segment1.Length + segment2.Length, segment1.ToArray());
            }

            public static Segment operator +(Segment segment1, double segment2)
            {
                if (segment1 == null)
                {
                    throw new ArgumentNullException();
                }

                return new Segment(segment1.Length + segment2, segment1.ToArray());
            }

            /// <summary>
            /// Both comparisons are by Length and return false when either side is null, so &lt;
            /// and &gt; can both be false.
            /// </summary>
            public static bool operator <(Segment segment1, Segment segment2)
            {
                if (segment1 == null || segment2 == null)
                {
                    return false;
                }

                return Compare.LT(segment1.Length, segment2.Length);
            }

            public static bool operator >(Segment segment1, Segment segment2)
            {
                if (segment1 == null || segment2 == null)
                {
                    return false;
                }

                return Compare.GT(segment1.Length, segment2.Length);
            }

            /// <summary>
            /// True when the lengths are equal and the main directions are parallel or opposite. A
            /// null argument throws ArgumentNullException.
            /// </summary>
            public bool AreSimilar(Segment other)
            {
                if (other == null)
                {
                    throw new ArgumentNullException();
                }

                bool similar = Compare.EQ(Length, other.Length);
                if (similar)
                {
                    Vector direction = Geo.GetVectorLineSegment(MainPoint1, MainPoint2);
                    Vector otherDirection = Geo.GetVectorLineSegment(other.MainPoint1, other.MainPoint2);
                    double angle = direction.GetAngleBetween(otherDirection) * Constants.RAD_TO_DEG;
                    similar = Compare.ZR(angle) ||
                              Compare.EQ(angle, 180) ||
                              Compare.EQ(angle, 360) ||
                              Compare.EQ(angle, -180) ||
                              Compare.EQ(angle, -360);
                }

                return similar;
            }

            public void Round(int digits)
            {
                Length = Math.Round(Length, digits);
            }

            /// <summary>
            /// Returns one end of the longest consecutive point pair, the start when start is true.
            /// An empty segment gives null, and ties keep the earliest pair.
            /// </summary>
            private Point GetMainPoint(bool start)
            {
                if (base.Count == 0)
                {
                    return null;
                }

                int index = 0;
                double max = 0;
                for (int i = 0; i < Count - 1; i++)
                {
                    double tmpMax = Geo.GetDistanceBeetveenTwoPoints3D(this[i], this[i + 1]);
                    if (Compare.GT(tmpMax, max))
                    {
                        index = i;
                        max = tmpMax;
                    }
                }

                return start ? this[index] : this[index + 1];
            }
        }

        #endregion
    }

    #endregion
}
