// Stand-in for the Tekla Structures API (the host CAD program is not available here): reinforcing bars
// (Tekla.Structures.Model.Reinforcement and its kinds, RebarGeometry, RebarHookData). Hooks are not drawn.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public abstract class Reinforcement : ModelObject
    {
        // The rebar's polygons (Polygon of a single rebar, Polygons of the others).
        internal ArrayList Polys = new ArrayList();

        public string Size { get; set; } = "";

        public ArrayList RadiusValues { get; set; } = new ArrayList();

        public double StartPointOffsetValue { get; set; }

        public double EndPointOffsetValue { get; set; }

        public RebarHookData StartHook { get; set; } = new RebarHookData();

        public RebarHookData EndHook { get; set; } = new RebarHookData();

        // One geometry per polygon: its points, one bending radius per bend from RadiusValues, the diameter from Size.
        public ArrayList GetRebarGeometries(bool withHooks)
        {
            double d;
            if (!double.TryParse(Size, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                double.TryParse(Regex.Replace(Size ?? "", @"[^\d.]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }
            var result = new ArrayList();
            foreach (Polygon p in Polys)
            {
                var radii = new ArrayList();
                for (int i = 0; i < p.Points.Count - 2; i++)
                {
                    radii.Add(RadiusValues.Count == 0 ? 0.0 : Convert.ToDouble(RadiusValues[Math.Min(i, RadiusValues.Count - 1)], CultureInfo.InvariantCulture));
                }
                var shape = new PolyLine(new ArrayList(p.Points.Cast<Point>().Select(q => new Point(q)).ToList()));
                result.Add(new RebarGeometry { Shape = shape, BendingRadiuses = radii, Diameter = d });
            }
            return result;
        }

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (Reinforcement)base.Copy(m, store);
            c.Polys = new ArrayList(Polys.Cast<Polygon>().Select(p => new Polygon { Points = Points(m, p.Points) }).ToList());
            c.RadiusValues = new ArrayList(RadiusValues);
            c.StartHook = Dup(StartHook);
            c.EndHook = Dup(EndHook);
            return c;
        }
    }

    public class SingleRebar : Reinforcement
    {
        public SingleRebar()
        {
            Polys.Add(new Polygon());
        }

        public Polygon Polygon
        {
            get => (Polygon)Polys[0];
            set => Polys[0] = value;
        }
    }

    public class RebarGroup : Reinforcement
    {
        public ArrayList Polygons
        {
            get => Polys;
            set => Polys = value;
        }
    }

    public class RebarMesh : Reinforcement
    {
        public ArrayList Polygons
        {
            get => Polys;
            set => Polys = value;
        }
    }

    public class CircleRebarGroup : Reinforcement
    {
        public enum CircleRebarGroupStirrupTypeEnum
        {
            STIRRUP_TYPE_POLYGONAL, STIRRUP_TYPE_SPIRAL
        }

        public ArrayList Polygons
        {
            get => Polys;
            set => Polys = value;
        }

        public CircleRebarGroupStirrupTypeEnum StirrupType { get; set; }

        public ArrayList Spacings { get; set; } = new ArrayList();

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (CircleRebarGroup)base.Copy(m, store);
            c.Spacings = new ArrayList(Spacings);
            return c;
        }
    }

    public class RebarGeometry
    {
        public PolyLine Shape { get; set; }

        public ArrayList BendingRadiuses { get; set; }

        public double Diameter { get; set; }
    }

    public class RebarHookData
    {
        public enum RebarHookShapeEnum
        {
            NO_HOOK
        }

        public RebarHookShapeEnum Shape { get; set; }

        public double Angle { get; set; }

        public double Radius { get; set; }
    }
}
