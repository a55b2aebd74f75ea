using System.Collections.Generic;

using Tekla.Structures.Model;

using ClipperLib;

/// <summary>
/// A contour being merged into the outline: its points and each point's chamfer
/// </summary>
class ContourData
{
    public readonly List<IntPoint> Points = new List<IntPoint>();

    public readonly List<Chamfer> Chamfers = new List<Chamfer>();

    /// <summary>
    /// The chamfers of a merged contour: each point keeps the chamfer it had in one of the two contours
    /// </summary>
    public static List<Chamfer> MergeChamfers(List<IntPoint> newContour, ContourData a, ContourData b)
    {
        List<Chamfer> chamfers = new List<Chamfer>();
        foreach (IntPoint point in newContour)
        {
            int i = a.Points.IndexOf(point);
            int j = b.Points.IndexOf(point);
            chamfers.Add(i >= 0 ? a.Chamfers[i] : j >= 0 ? b.Chamfers[j] : new Chamfer());
        }
        return chamfers;
    }
}
