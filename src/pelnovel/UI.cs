using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;

namespace pelnovel
{
    /// <summary>Temporary graphics in the model view.</summary>
    public static class UI
    {
        public static void DrawLine(Point start, Point end, Color color)
        {
            new GraphicsDrawer().DrawLineSegment(start, end, color);
        }

        public static void DrawLine(Point start, Point end, string startText, string endText)
        {
            var drawer = new GraphicsDrawer();
            var color = new Color(1, 0, 0);
            drawer.DrawLineSegment(start, end, color);
            drawer.DrawText(start, startText, color);
            drawer.DrawText(end, endText, color);
        }
    }
}
