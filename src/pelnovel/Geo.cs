using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
    /// <summary>Point and vector geometry. "2D" members work in the XY plane of the current work plane.</summary>
    public static class Geo
    {
        /// <summary>The vector from b to a (a - b).</summary>
        public static Vector GetVectorLineSegment(Point a, Point b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static double GetDistanceBeetveenTwoPoints3D(Point a, Point b)
        {
            return GetVectorLineSegment(a, b).GetLength();
        }

        public static double GetDistanceBeetveenTwoPoints2D(Point a, Point b)
        {
            return GetVectorLength2D(a.X - b.X, a.Y - b.Y);
        }

        public static double GetVectorLength2D(Point vector)
        {
            return GetVectorLength2D(vector.X, vector.Y);
        }

        public static double GetVectorLength2D(double x, double y)
        {
            return Math.Sqrt(x * x + y * y);
        }

        public static Point GetCenterPoint3D(Point a, Point b)
        {
            return new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        }

        public static Point GetCenterPoint2D(Point a, Point b)
        {
            return new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
        }

        public static bool CompareTwoPoints3D(Point a, Point b)
        {
            return CompareTwoPoints2D(a, b) && Compare.EQ(a.Z, b.Z);
        }

        public static bool CompareTwoPoints2D(Point a, Point b)
        {
            return Compare.EQ(a.X, b.X) && Compare.EQ(a.Y, b.Y);
        }

        public static Point GetSmallest(Point a, Point b)
        {
            return new Point(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Point GetBiggest(Point a, Point b)
        {
            return new Point(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        /// <summary>The point distance away from point, towards towards.</summary>
        public static Point MovePointOnLine(Point point, Point towards, double distance)
        {
            Vector direction = GetVectorLineSegment(towards, point);
            double length = direction.GetLength();
            return length == 0 ? new Point(point) : At(point, direction, distance / length);
        }

        /// <summary>From p1, the direction p1->p2 turned by angle (radians, counter-clockwise) in XY, at the XY distance |p1p2|.</summary>
        public static Point GetPointByAngleDistance2D(Point p1, Point p2, double angle)
        {
            return GetPointByAngleDistance2D(p1, p2, angle, GetDistanceBeetveenTwoPoints2D(p1, p2));
        }

        public static Point GetPointByAngleDistance2D(Point p1, Point p2, double angle, double distance)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y, length = GetVectorLength2D(dx, dy);
            if (length == 0)
            {
                return new Point(p1);
            }
            double cos = Math.Cos(angle) / length * distance, sin = Math.Sin(angle) / length * distance;
            return new Point(p1.X + dx * cos - dy * sin, p1.Y + dx * sin + dy * cos, p1.Z);
        }

        /// <summary>The angle p1-centre-p2 in radians (0..pi).</summary>
        public static double GetAngle3D(Point centre, Point p1, Point p2)
        {
            Vector a = GetVectorLineSegment(p1, centre), b = GetVectorLineSegment(p2, centre);
            return Math.Atan2(a.Cross(b).GetLength(), a.Dot(b));
        }

        /// <summary>Origin points[0], X towards points[1], Y in the polygon's plane towards its first point off that line.</summary>
        public static CoordinateSystem GetCoordinateSystemFromPolygon(List<Point> points)
        {
            Point origin = points[0];
            Vector axisX = GetVectorLineSegment(points[1], origin).GetNormal();
            foreach (Point point in points.Skip(2))
            {
                Vector normal = axisX.Cross(GetVectorLineSegment(point, origin).GetNormal());
                if (Compare.NZ(normal.GetLength()))
                {
                    return new CoordinateSystem(new Point(origin), axisX, normal.Cross(axisX));
                }
            }
            Vector up = Compare.EQ(Math.Abs(axisX.Z), 1) ? new Vector(1, 0, 0) : new Vector(0, 0, 1);
            return new CoordinateSystem(new Point(origin), axisX, up.Cross(axisX));
        }

        public static List<Point> ConvertPolygon(Tekla.Structures.Model.RebarGeometry geometry)
        {
            return ConvertPolygon(geometry.Shape);
        }

        public static List<Point> ConvertPolygon(PolyLine polyLine)
        {
            return polyLine.Points.Cast<Point>().Select(p => new Point(p)).ToList();
        }

        public static Point GetClosestPointBetweenPointAndLineSegment3D(Point point, LineSegment segment, bool withinSegment)
        {
            return GetClosestPointBetweenPointAndLineSegment3D(point, segment.Point1, segment.Point2, withinSegment);
        }

        /// <summary>The point of the segment start-end (of its line when withinSegment is false) closest to point.</summary>
        public static Point GetClosestPointBetweenPointAndLineSegment3D(Point point, Point start, Point end, bool withinSegment)
        {
            Vector direction = GetVectorLineSegment(end, start);
            double length2 = direction.Dot(direction);
            if (length2 == 0)
            {
                return new Point(start);
            }
            double t = GetVectorLineSegment(point, start).Dot(direction) / length2;
            return At(start, direction, withinSegment ? Math.Max(0, Math.Min(1, t)) : t);
        }

        /// <summary>The pieces of segment inside (or outside) polygon in XY, in order from Point1; their points stay on the 3D segment.</summary>
        public static List<LineSegment> CutLineByPolygon2D(LineSegment segment, List<Point> polygon, bool inside, bool unused)
        {
            Point a = segment.Point1;
            Vector r = GetVectorLineSegment(segment.Point2, a);
            var cuts = new List<double> { 0, 1 };
            for (int i = 0; i < polygon.Count; i++)
            {
                Point c = polygon[i];
                Vector s = GetVectorLineSegment(polygon[(i + 1) % polygon.Count], c);
                double denominator = r.X * s.Y - r.Y * s.X;
                if (denominator == 0)
                {
                    continue;
                }
                double t = ((c.X - a.X) * s.Y - (c.Y - a.Y) * s.X) / denominator;
                double u = ((c.X - a.X) * r.Y - (c.Y - a.Y) * r.X) / denominator;
                if (t > 0 && t < 1 && u > -1e-9 && u < 1 + 1e-9)
                {
                    cuts.Add(t);
                }
            }
            cuts.Sort();
            var pieces = new List<LineSegment>();
            double lastEnd = -1;
            for (int i = 1; i < cuts.Count; i++)
            {
                if (cuts[i] - cuts[i - 1] < 1e-12 || IsInside2D(At(a, r, (cuts[i - 1] + cuts[i]) / 2), polygon) != inside)
                {
                    continue;
                }
                if (cuts[i - 1] - lastEnd < 1e-12)
                {
                    pieces[pieces.Count - 1].Point2 = At(a, r, cuts[i]);
                }
                else
                {
                    pieces.Add(new LineSegment(At(a, r, cuts[i - 1]), At(a, r, cuts[i])));
                }
                lastEnd = cuts[i];
            }
            return pieces;
        }

        /// <summary>Whether point lies inside polygon or on its edge, in XY.</summary>
        private static bool IsInside2D(Point point, List<Point> polygon)
        {
            bool inside = false;
            point = new Point(point.X, point.Y);
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                Point a = new Point(polygon[i].X, polygon[i].Y), b = new Point(polygon[j].X, polygon[j].Y);
                if (Compare.ZR(GetDistanceBeetveenTwoPoints2D(point, GetClosestPointBetweenPointAndLineSegment3D(point, a, b, true))))
                {
                    return true;
                }
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static Point At(Point start, Vector direction, double t)
        {
            return new Point(start.X + direction.X * t, start.Y + direction.Y * t, start.Z + direction.Z * t);
        }
    }
}
