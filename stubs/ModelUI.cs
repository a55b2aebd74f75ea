// Stand-in for the Tekla Structures API (the host CAD program is not available here): picking, temporary graphics and
// prompts (Tekla.Structures.Model.UI, Tekla.Structures.Model.Operations), through standard input and output.
using System;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model.UI
{
    // Each pick writes its prompt and reads one line from Console.In; end of input or an unusable line throws (a user interrupt).
    public class Picker
    {
        public enum PickObjectEnum
        {
            PICK_ONE_PART
        }

        // Reads "x y z" (spaces or commas, invariant culture), in the current plane.
        public Point PickPoint(string prompt)
        {
            var v = Read(prompt, 3).Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            return new Point(v[0], v[1], v[2]);
        }

        // Reads the ID of a part.
        public ModelObject PickObject(PickObjectEnum type, string prompt)
        {
            var o = new Model().SelectModelObject(new Identifier(int.Parse(Read(prompt, 1)[0], CultureInfo.InvariantCulture)));
            if (!(o is Part))
            {
                throw new ArgumentException("No such part to pick");
            }
            return o;
        }

        private static string[] Read(string prompt, int count)
        {
            Console.Out.WriteLine(prompt);
            var line = Console.In.ReadLine() ?? throw new OperationCanceledException("User interrupt");
            var items = line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length != count)
            {
                throw new FormatException("Cannot use the input: " + line);
            }
            return items;
        }
    }

    public class Color
    {
        internal readonly double Red, Green, Blue;

        public Color()
        {
        }

        public Color(double red, double green, double blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    // Temporary graphics: one line each to standard output, in global coordinates.
    public class GraphicsDrawer
    {
        public bool DrawLineSegment(Point p1, Point p2, Color color) => Write("Line " + Global(p1) + " " + Global(p2), color);

        public bool DrawText(Point location, string text, Color color) => Write("Text " + Global(location) + " " + text, color);

        private static Point Global(Point p) => Model.WorkPlane.TransformationMatrixToGlobal.Transform(p);

        private static bool Write(string text, Color c)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} color ({1}, {2}, {3})", text, c.Red, c.Green, c.Blue));
            return true;
        }
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        public static void DisplayPrompt(string message) => Console.WriteLine(message);
    }
}
