// Stand-in for the Tekla Structures API (the host CAD program is not available here): Tekla.Structures.Geometry3d.
using System;
using System.Collections;
using System.Globalization;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X, Y, Z;

        public Point()
        {
        }

        public Point(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point p) : this(p.X, p.Y, p.Z)
        {
        }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000}, {1:0.000}, {2:0.000})", X, Y, Z);
    }

    public class Vector : Point
    {
        public Vector()
        {
        }

        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }

        public Vector(Point p) : base(p)
        {
        }

        public double GetLength() => Math.Sqrt(Dot(this));

        public double Dot(Vector v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector Cross(Vector v) => new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public Vector GetNormal()
        {
            var v = new Vector(this);
            v.Normalize();
            return v;
        }

        public double Normalize()
        {
            double l = GetLength();
            if (l > 0)
            {
                X /= l;
                Y /= l;
                Z /= l;
            }
            return l;
        }

        public double GetAngleBetween(Vector v) => Math.Acos(Math.Max(-1, Math.Min(1, Dot(v) / (GetLength() * v.GetLength()))));

        public static Vector operator *(Vector v, double d) => new Vector(v.X * d, v.Y * d, v.Z * d);

        public static Vector operator *(double d, Vector v) => v * d;
    }

    public class Line
    {
        public Line(Point p1, Point p2)
        {
            Origin = new Point(p1);
            Direction = new Vector(p2 - p1);
        }

        public Point Origin { get; set; }

        public Vector Direction { get; set; }
    }

    public class LineSegment
    {
        public LineSegment() : this(new Point(), new Point())
        {
        }

        public LineSegment(Point p1, Point p2)
        {
            Point1 = p1;
            Point2 = p2;
        }

        public Point Point1 { get; set; }

        public Point Point2 { get; set; }

        public double Length() => Distance.PointToPoint(Point1, Point2);
    }

    public class GeometricPlane
    {
        public GeometricPlane(Point origin, Vector axisX, Vector axisY) : this(origin, axisX.Cross(axisY))
        {
        }

        public GeometricPlane(Point origin, Vector normal)
        {
            Origin = origin;
            Normal = normal.GetNormal();
        }

        public Point Origin { get; set; }

        public Vector Normal { get; set; }

        public Vector GetNormal() => Normal.GetNormal();
    }

    public class CoordinateSystem
    {
        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0))
        {
        }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin;
            AxisX = axisX;
            AxisY = axisY;
        }

        public Point Origin { get; set; }

        public Vector AxisX { get; set; }

        public Vector AxisY { get; set; }

        // Unit X, Y (made perpendicular to X within the X/Y plane) and Z = X x Y.
        internal Vector[] Axes()
        {
            var x = AxisX.GetNormal();
            var y = new Vector(AxisY - x * x.Dot(AxisY)).GetNormal();
            return new[] { x, y, x.Cross(y) };
        }
    }

    // A 3x4 affine matrix, row-major.
    public class Matrix
    {
        internal double[] M = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 };

        public Point Transform(Point p) => TransformVector(p) + new Point(M[3], M[7], M[11]);

        internal Vector TransformVector(Point v) => new Vector(M[0] * v.X + M[1] * v.Y + M[2] * v.Z, M[4] * v.X + M[5] * v.Y + M[6] * v.Z, M[8] * v.X + M[9] * v.Y + M[10] * v.Z);

        public static Matrix operator *(Matrix a, Matrix b)
        {
            var r = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r.M[i * 4 + j] = a.M[i * 4] * b.M[j] + a.M[i * 4 + 1] * b.M[4 + j] + a.M[i * 4 + 2] * b.M[8 + j] + (j == 3 ? a.M[i * 4 + 3] : 0);
                }
            }
            return r;
        }
    }

    public static class MatrixFactory
    {
        public static Matrix Rotate(double angle, Vector axis)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = -Math.Sin(angle), t = 1 - c;
            return new Matrix
            {
                M = new[]
                {
                    t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                    t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                    t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0
                }
            };
        }

        public static Matrix FromCoordinateSystem(CoordinateSystem cs)
        {
            var a = cs.Axes();
            var o = cs.Origin;
            return new Matrix { M = new[] { a[0].X, a[1].X, a[2].X, o.X, a[0].Y, a[1].Y, a[2].Y, o.Y, a[0].Z, a[1].Z, a[2].Z, o.Z } };
        }

        public static Matrix ToCoordinateSystem(CoordinateSystem cs)
        {
            var a = cs.Axes();
            var o = new Vector(cs.Origin);
            return new Matrix { M = new[] { a[0].X, a[0].Y, a[0].Z, -a[0].Dot(o), a[1].X, a[1].Y, a[1].Z, -a[1].Dot(o), a[2].X, a[2].Y, a[2].Z, -a[2].Dot(o) } };
        }
    }

    public static class Intersection
    {
        // The shortest segment between two lines (both ends equal where they meet); null when parallel.
        public static LineSegment LineToLine(Line l1, Line l2)
        {
            Vector d1 = l1.Direction, d2 = l2.Direction, w = new Vector(l1.Origin - l2.Origin);
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d2.Dot(d2), d = d1.Dot(w), e = d2.Dot(w), den = a * c - b * b;
            if (Math.Abs(den) <= 1e-12 * a * c)
            {
                return null;
            }
            return new LineSegment(l1.Origin + d1 * ((b * e - c * d) / den), l2.Origin + d2 * ((a * e - b * d) / den));
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b) => new Vector(a - b).GetLength();

        public static double PointToPlane(Point p, GeometricPlane plane) => Math.Abs(plane.GetNormal().Dot(new Vector(p - plane.Origin)));
    }

    public class PolyLine
    {
        public PolyLine() : this(new ArrayList())
        {
        }

        public PolyLine(ArrayList points)
        {
            Points = points;
        }

        public ArrayList Points { get; set; }
    }
}
