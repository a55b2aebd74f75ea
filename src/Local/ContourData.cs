using System.Collections.Generic;

using Tekla.Structures.Model;

using ClipperLib;

/// <summary>
/// A contour being merged into the outline: its points and each point's chamfer
/// </summary>
class ContourData
{
    public readonly List<IntPoint> ceq = new List<IntPoint>();

    public readonly List<Chamfer> ceo = new List<Chamfer>();

    /// <summary>
    /// The chamfers of a merged contour: each point keeps the chamfer it had in one of the two contours
    /// </summary>
    public static IEnumerable<Chamfer> mt(List<IntPoint> newContour, ContourData a, ContourData b)
    {
        foreach (IntPoint point in newContour)
        {
            int i = a.ceq.IndexOf(point);
            int j = b.ceq.IndexOf(point);
            if (i >= 0 && i < a.ceo.Count)
            {
                yield return a.ceo[i];
            }
            else if (j >= 0 && j < b.ceo.Count)
            {
                yield return b.ceo[j];
            }
            else
            {
                yield return new Chamfer();
            }
        }
    }
}
