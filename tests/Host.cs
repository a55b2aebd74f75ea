using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PribeVik;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Model = Tekla.Structures.Model.Model;

// Plays the host for the tests: the plug-in made from applied dialog values, its picks typed on standard input.
static class Host
{
    public static PribeVikPlugin Plugin(params object[] values)
    {
        PluginHost.AppliedValues.Clear();
        for (int i = 0; i < values.Length; i += 2)
        {
            PluginHost.AppliedValues[(string)values[i]] = values[i + 1];
        }
        StructuresData data = new StructuresData();
        PluginHost.FillData(data);
        return new PribeVikPlugin(data);
    }

    public static List<PluginBase.InputDefinition> Pick(PribeVikPlugin plugin, string picks)
    {
        Console.SetIn(new StringReader(picks));
        return plugin.DefineInput();
    }

    public static UnfoldParameters Parameters(params object[] values)
    {
        return (UnfoldParameters)typeof(PribeVikPlugin).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin(values));
    }

    // Unfolds the part behind the licence check, as Run does once permitted; returns what it added to the model.
    public static List<ModelObject> Unfold(Part part, params object[] values)
    {
        HashSet<int> before = new HashSet<int>(All().Select(o => o.Identifier.ID));
        PribeVikPlugin plugin = Plugin(values);
        Pick(plugin, "5000 0 0\n" + part.Identifier.ID + "\n");
        SheetUnfolder.NodeCounter = 1;
        typeof(PribeVikPlugin).GetMethod("UnfoldSelectedPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
        return All().Where(o => !before.Contains(o.Identifier.ID)).ToList();
    }

    public static List<ModelObject> All()
    {
        List<ModelObject> all = new List<ModelObject>();
        ModelObjectEnumerator enumerator = new Model().GetModelObjectSelector().GetAllObjects();
        while (enumerator.MoveNext())
        {
            all.Add(enumerator.Current);
        }
        return all;
    }

    public static ContourPlate Plate(string name, string profile, params Point[] points)
    {
        ContourPlate plate = new ContourPlate { Name = name };
        plate.Profile.ProfileString = profile;
        foreach (Point point in points)
        {
            plate.Contour.ContourPoints.Add(new ContourPoint(point, new Chamfer()));
        }
        plate.Insert();
        return plate;
    }

    // A plate flat for 600 mm, then rising 300 over 400 mm (a fold of 36°52'), and a rib standing on its flat piece.
    public static ContourPlate Bent()
    {
        Model.OpenEmptyModel();
        Plate("RIB", "PL8", new Point(500, 100, 5), new Point(500, 500, 5), new Point(500, 500, 205), new Point(500, 100, 205));
        return Plate("PLATE", "PL10", new Point(0, 600, 0), new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 0), new Point(1000, 1000, 300), new Point(0, 1000, 300));
    }

    public static List<Point> Points(ContourPlate plate)
    {
        return plate.Contour.ContourPoints.Cast<Point>().ToList();
    }

    public static string Text(IEnumerable<Point> points)
    {
        return string.Join(" ", points.Select(p => string.Format(CultureInfo.InvariantCulture, "({0:0.#},{1:0.#},{2:0.#})", Math.Round(p.X, 1) + 0.0, Math.Round(p.Y, 1) + 0.0, Math.Round(p.Z, 1) + 0.0)));
    }

    public static double Area(ContourPlate plate)
    {
        return pelnovel.PolygonOperation.SummaryPolygonArea2D(Points(plate));
    }
}
