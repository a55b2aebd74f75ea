// The start: plays the host's part for the PribeVik plug-in (Tekla Structures, the host, is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

using PribeVik;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Model.OpenEmptyModel();
        ContourPlate plate = Plate("PLATE", "PL10", new Point(0, 600, 0), new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 600, 0), new Point(1000, 1000, 300), new Point(0, 1000, 300));
        ContourPlate rib = Plate("RIB", "PL8", new Point(500, 100, 5), new Point(500, 500, 5), new Point(500, 500, 205), new Point(500, 100, 205));
        Console.WriteLine("Warped plate: ID " + plate.Identifier.ID + "; plate standing on it: ID " + rib.Identifier.ID);

        if (args.Contains("--dialog"))
        {
            new PribeVikForm().ShowDialog();
        }
        StructuresData data = new StructuresData();
        PluginHost.FillData(data);
        PribeVikPlugin plugin = new PribeVikPlugin(data);
        List<PluginBase.InputDefinition> inputs = plugin.DefineInput();
        plugin.Run(inputs);

        ModelObjectEnumerator objects = new Model().GetModelObjectSelector().GetAllObjects();
        while (objects.MoveNext())
        {
            ModelObject current = objects.Current;
            Part part = current as Part;
            Point position = current is Beam beam ? beam.StartPoint : current is ContourPlate contourPlate ? (Point)contourPlate.Contour.ContourPoints[0] : null;
            Console.WriteLine(current.Identifier.ID + " " + current.GetType().Name + (part == null ? string.Empty : " " + part.Name + " " + part.Profile.ProfileString + " at " + position));
        }
    }

    static ContourPlate Plate(string name, string profile, params Point[] points)
    {
        ContourPlate plate = new ContourPlate();
        plate.Name = name;
        plate.Profile.ProfileString = profile;
        plate.Material.MaterialString = "S235JR";
        foreach (Point point in points)
        {
            plate.Contour.ContourPoints.Add(new ContourPoint(point, new Chamfer()));
        }
        plate.Insert();
        return plate;
    }
}
