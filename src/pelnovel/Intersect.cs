using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace pelnovel
{
    public static class Intersect
    {
        /// <summary>Each face of the part's solid as the points of its outer loop (current plane).</summary>
        public static List<List<Point>> GetPartFacesPoints(Part part, Solid.SolidCreationTypeEnum type)
        {
            var faces = new List<List<Point>>();
            FaceEnumerator faceEnumerator = part.GetSolid(type).GetFaceEnumerator();
            while (faceEnumerator.MoveNext())
            {
                LoopEnumerator loops = faceEnumerator.Current.GetLoopEnumerator();
                if (!loops.MoveNext())
                {
                    continue;
                }
                var points = new List<Point>();
                VertexEnumerator vertices = loops.Current.GetVertexEnumerator();
                while (vertices.MoveNext())
                {
                    points.Add(new Point(vertices.Current));
                }
                faces.Add(points);
            }
            return faces;
        }

        /// <summary>The line where the planes meet; null when they are parallel.</summary>
        public static Line IntersectPlaneToPlane(GeometricPlane plane1, GeometricPlane plane2)
        {
            Vector n1 = plane1.GetNormal(), n2 = plane2.GetNormal();
            Vector direction = n1.Cross(n2);
            double n11 = n1.Dot(n1), n22 = n2.Dot(n2), n12 = n1.Dot(n2);
            double determinant = n11 * n22 - n12 * n12;
            if (Compare.ZR(direction.GetLength() / Math.Sqrt(n11 * n22)))
            {
                return null;
            }
            double d1 = n1.Dot(new Vector(plane1.Origin)), d2 = n2.Dot(new Vector(plane2.Origin));
            double c1 = (d1 * n22 - d2 * n12) / determinant, c2 = (d2 * n11 - d1 * n12) / determinant;
            var origin = new Point(n1.X * c1 + n2.X * c2, n1.Y * c1 + n2.Y * c2, n1.Z * c1 + n2.Z * c2);
            return new Line(origin, origin + direction);
        }

        /// <summary>Where the ray from rayPoint along rayDirection meets the plane through planePoint with normal planeNormal;
        /// null when parallel, or when onlyForward and the plane is behind the ray's start.</summary>
        public static Point RayToPlaneIntersection3D(Point rayPoint, Vector rayDirection, Vector planeNormal, Point planePoint, bool onlyForward)
        {
            double along = rayDirection.Dot(planeNormal);
            if (Compare.ZR(along / rayDirection.GetLength() / planeNormal.GetLength()))
            {
                return null;
            }
            double t = Geo.GetVectorLineSegment(planePoint, rayPoint).Dot(planeNormal) / along;
            if (onlyForward && t < 0)
            {
                return null;
            }
            return new Point(rayPoint.X + rayDirection.X * t, rayPoint.Y + rayDirection.Y * t, rayPoint.Z + rayDirection.Z * t);
        }

        /// <summary>Clears intersections and fills it with the points where the line through linePoint1 and linePoint2 meets
        /// the circle in XY (one point when it touches); returns their count.</summary>
        public static int IntersectLineToCircle2D(Point linePoint1, Point linePoint2, Point centre, double radius, ref List<Point> intersections)
        {
            intersections.Clear();
            double dx = linePoint2.X - linePoint1.X, dy = linePoint2.Y - linePoint1.Y, length = Geo.GetVectorLength2D(dx, dy);
            if (length == 0)
            {
                return 0;
            }
            dx /= length;
            dy /= length;
            double along = (centre.X - linePoint1.X) * dx + (centre.Y - linePoint1.Y) * dy;
            var foot = new Point(linePoint1.X + dx * along, linePoint1.Y + dy * along, linePoint1.Z);
            double distance = Geo.GetDistanceBeetveenTwoPoints2D(foot, centre);
            if (Compare.EQ(distance, radius))
            {
                intersections.Add(foot);
            }
            else if (distance < radius)
            {
                double half = Math.Sqrt(radius * radius - distance * distance);
                intersections.Add(new Point(foot.X - dx * half, foot.Y - dy * half, foot.Z));
                intersections.Add(new Point(foot.X + dx * half, foot.Y + dy * half, foot.Z));
            }
            return intersections.Count;
        }
    }
}
