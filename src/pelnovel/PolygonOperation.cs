using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Tekla.Structures.Geometry3d;
using Polygon = Tekla.Structures.Model.Polygon;

namespace pelnovel
{
    /// <summary>Polygons in XY.</summary>
    public class PolygonOperation
    {
        /// <summary>Coordinates are rounded to 1/Scale for the union.</summary>
        private const double Scale = 100000;

        public enum PolygonOperationsEnum
        {
            UNION
        }

        /// <summary>An outer contour of a result (holes are left out of it).</summary>
        public class PolygonWithHoles
        {
            public Polygon contourPolygon;
        }

        /// <summary>Closes chains of segments that meet end to end into polygons.</summary>
        public class CreatePolygons
        {
            /// <summary>Each closed chain of segments (either way round) as a polygon of its corners; open chains are dropped.</summary>
            public void Create(List<LineSegment> segments, out List<Polygon> polygons)
            {
                polygons = new List<Polygon>();
                var left = new List<LineSegment>(segments);
                while (left.Count > 0)
                {
                    var corners = new ArrayList { new Point(left[0].Point1) };
                    Point end = left[0].Point2;
                    left.RemoveAt(0);
                    while (!Geo.CompareTwoPoints3D(end, (Point)corners[0]))
                    {
                        int next = left.FindIndex(s => Geo.CompareTwoPoints3D(s.Point1, end) || Geo.CompareTwoPoints3D(s.Point2, end));
                        if (next < 0)
                        {
                            break;
                        }
                        corners.Add(new Point(end));
                        end = Geo.CompareTwoPoints3D(left[next].Point1, end) ? left[next].Point2 : left[next].Point1;
                        left.RemoveAt(next);
                    }
                    if (corners.Count > 2 && Geo.CompareTwoPoints3D(end, (Point)corners[0]))
                    {
                        polygons.Add(ToPolygon(corners));
                    }
                }
            }
        }

        /// <summary>The area enclosed by the points in XY.</summary>
        public static double SummaryPolygonArea2D(List<Point> points)
        {
            return Math.Abs(SignedArea2D(points));
        }

        /// <summary>True when the points run clockwise in XY.</summary>
        public static bool GetPolygonOrientation(List<Point> points)
        {
            return SignedArea2D(points) < 0;
        }

        /// <summary>The polygons of a op b in XY (Z = 0).</summary>
        public List<PolygonWithHoles> PolygonOperations(Polygon a, Polygon b, PolygonOperationsEnum operation)
        {
            var clipper = new Clipper();
            clipper.AddPath(ToPath(a), PolyType.ptSubject, true);
            clipper.AddPath(ToPath(b), PolyType.ptClip, true);
            var solution = new List<List<IntPoint>>();
            clipper.Execute(ClipType.ctUnion, solution);
            return solution.Select(path => path.Select(p => new Point(p.X / Scale, p.Y / Scale)).ToList())
                           .Where(points => SignedArea2D(points) > 0)
                           .Select(points => new PolygonWithHoles { contourPolygon = ToPolygon(points) })
                           .ToList();
        }

        private static Polygon ToPolygon(ICollection points)
        {
            var polygon = new Polygon();
            polygon.Points.AddRange(points);
            return polygon;
        }

        private static List<IntPoint> ToPath(Polygon polygon)
        {
            return polygon.Points.Cast<Point>().Select(p => new IntPoint((long)Math.Round(p.X * Scale), (long)Math.Round(p.Y * Scale))).ToList();
        }

        private static double SignedArea2D(List<Point> points)
        {
            double area = 0;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                area += (points[j].X - points[i].X) * (points[j].Y + points[i].Y);
            }
            return area / 2;
        }
    }
}
