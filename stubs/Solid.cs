// Stand-in for the Tekla Structures API (the host CAD program is not available here): the solid of a plate part
// (Tekla.Structures.Model.Solid with its faces, loops and vertices).
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Solid
    {
        public enum SolidCreationTypeEnum
        {
            NORMAL, FITTED, RAW
        }

        private readonly List<Face> faces = new List<Face>();

        internal Solid()
        {
            MinimumPoint = new Point();
            MaximumPoint = new Point();
        }

        // A prism: the outline moved along the unit normal n by top and by bottom. Faces: top, bottom, then one per edge.
        internal Solid(List<Point> outline, Vector n, double bottom, double top) : this()
        {
            if (outline.Count < 3)
            {
                return;
            }
            List<Point> t = outline.Select(p => p + n * top).ToList(), b = outline.Select(p => p + n * bottom).ToList();
            var area = new Vector();
            for (int i = 0; i < outline.Count; i++)
            {
                area = new Vector(area + new Vector(outline[i]).Cross(new Vector(outline[(i + 1) % outline.Count])));
            }
            double outward = area.Dot(n) < 0 ? -1 : 1;
            faces.Add(new Face(n, t));
            faces.Add(new Face(n * -1, b));
            for (int i = 0; i < outline.Count; i++)
            {
                int j = (i + 1) % outline.Count;
                faces.Add(new Face(new Vector(outline[j] - outline[i]).Cross(n).GetNormal() * outward, new List<Point> { b[i], b[j], t[j], t[i] }));
            }
            var all = t.Concat(b).ToList();
            MinimumPoint = new Point(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z));
            MaximumPoint = new Point(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z));
        }

        public Point MinimumPoint { get; }

        public Point MaximumPoint { get; }

        public FaceEnumerator GetFaceEnumerator() => new FaceEnumerator(faces);
    }

    public class Face
    {
        private readonly List<Point> points;

        internal Face(Vector normal, List<Point> points)
        {
            Normal = normal;
            this.points = points;
        }

        public Vector Normal { get; }

        public LoopEnumerator GetLoopEnumerator() => new LoopEnumerator(new List<Loop> { new Loop(points) });
    }

    public class Loop
    {
        private readonly List<Point> points;

        internal Loop(List<Point> points)
        {
            this.points = points;
        }

        // Fresh points each time, so callers may move them.
        public VertexEnumerator GetVertexEnumerator() => new VertexEnumerator(points.Select(p => new Point(p)).ToList());
    }

    public class FaceEnumerator : ListEnumerator<Face>
    {
        internal FaceEnumerator(IList<Face> items) : base(items)
        {
        }
    }

    public class LoopEnumerator : ListEnumerator<Loop>
    {
        internal LoopEnumerator(IList<Loop> items) : base(items)
        {
        }
    }

    public class VertexEnumerator : ListEnumerator<Point>
    {
        internal VertexEnumerator(IList<Point> items) : base(items)
        {
        }
    }
}
