// Stand-in for ClipperLib (Clipper 6, not available here): only the names ModelHelpers and pelnovel call; the union is done by the NuGet package Clipper2.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum ClipType
    {
        ctUnion
    }

    public class Clipper
    {
        private readonly Paths64 subject = new Paths64();
        private readonly Paths64 clip = new Paths64();

        /// <summary>Adds a closed path to the subject or the clip.</summary>
        public bool AddPath(List<IntPoint> path, PolyType type, bool closed)
        {
            (type == PolyType.ptSubject ? subject : clip).Add(new Path64(path.Select(p => new Point64(p.X, p.Y))));
            return true;
        }

        /// <summary>Fills solution with the union of subject and clip, each filled even-odd (Clipper 6's default); holes run clockwise.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            solution.Clear();
            foreach (Path64 path in Clipper2Lib.Clipper.Union(subject, clip, FillRule.EvenOdd))
            {
                solution.Add(path.Select(p => new IntPoint(p.X, p.Y)).ToList());
            }
            return true;
        }
    }
}
