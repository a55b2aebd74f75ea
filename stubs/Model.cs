// Stand-in for the Tekla Structures API (the host CAD program is not available here): the in-memory model, its work plane,
// model objects, parts, features and assemblies (Tekla.Structures, Tekla.Structures.Model).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    public class Identifier
    {
        public Identifier()
        {
        }

        public Identifier(int id)
        {
            ID = id;
        }

        public int ID { get; set; }

        public Guid GUID { get; set; }

        internal Identifier Clone() => new Identifier(ID) { GUID = GUID };
    }
}

namespace Tekla.Structures.Model
{
    // Every instance sees the one store of model objects (kept in global coordinates) and the one current work plane.
    public class Model
    {
        internal static readonly SortedDictionary<int, ModelObject> Store = new SortedDictionary<int, ModelObject>();
        internal static TransformationPlane WorkPlane = new TransformationPlane();
        private static int lastId;

        public static void OpenEmptyModel()
        {
            Store.Clear();
            WorkPlane = new TransformationPlane();
            lastId = 0;
        }

        public Identifier GetIdentifierByGUID(string guid)
        {
            var o = Store.Values.FirstOrDefault(s => string.Equals(s.Identifier.GUID.ToString(), guid, StringComparison.OrdinalIgnoreCase));
            return o == null ? new Identifier() : o.Identifier.Clone();
        }

        public ModelObjectSelector GetModelObjectSelector() => new ModelObjectSelector();

        public ModelObject SelectModelObject(Identifier id) => Load(id?.ID ?? 0);

        public WorkPlaneHandler GetWorkPlaneHandler() => new WorkPlaneHandler();

        internal static ModelObject Load(int id) => Store.TryGetValue(id, out var s) ? s.Copy(WorkPlane.TransformationMatrixToLocal, false) : null;

        internal static ModelObject Stored(ModelObject o) => o != null && o.Identifier != null && Store.TryGetValue(o.Identifier.ID, out var s) ? s : null;

        internal static void Add(ModelObject s)
        {
            s.Identifier = new Identifier(++lastId) { GUID = Guid.NewGuid() };
            s.Udas = new Dictionary<string, object>();
            Store[lastId] = s;
        }

        // Removes an object with what hangs on it, and takes it out of its assembly.
        internal static void Remove(int id)
        {
            if (!Store.Remove(id))
            {
                return;
            }
            foreach (var o in Store.Values.Where(o => o.Refs().Contains(id)).ToList())
            {
                Remove(o.Identifier.ID);
            }
            Store.Values.OfType<Assembly>().FirstOrDefault(a => a.Has(id))?.Drop(id);
        }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() => Model.WorkPlane;

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            Model.WorkPlane = plane;
            return true;
        }
    }

    // A work plane; its coordinate system is given in global coordinates.
    public class TransformationPlane
    {
        public TransformationPlane()
        {
            TransformationMatrixToGlobal = new Matrix();
            TransformationMatrixToLocal = new Matrix();
        }

        public TransformationPlane(CoordinateSystem cs)
        {
            TransformationMatrixToGlobal = MatrixFactory.FromCoordinateSystem(cs);
            TransformationMatrixToLocal = MatrixFactory.ToCoordinateSystem(cs);
        }

        public TransformationPlane(Point origin, Vector axisX, Vector axisY) : this(new CoordinateSystem(origin, axisX, axisY))
        {
        }

        public Matrix TransformationMatrixToGlobal { get; }

        public Matrix TransformationMatrixToLocal { get; }
    }

    public class ModelObjectSelector
    {
        // Filter files are not read: every filter name selects every object of the type.
        public ModelObjectEnumerator GetFilteredObjectsWithType(ModelObject.ModelObjectEnum type, string filterName) => Select(o => o.GetType().Name.ToUpperInvariant() == type.ToString());

        public ModelObjectEnumerator GetAllObjects() => Select(o => true);

        internal static ModelObjectEnumerator Select(Func<ModelObject, bool> which) => new ModelObjectEnumerator(Model.Store.Values.Where(which).Select(o => Model.Load(o.Identifier.ID)).ToList());
    }

    public class ListEnumerator<T> : IEnumerator
    {
        internal readonly IList<T> Items;
        private int index = -1;

        internal ListEnumerator(IList<T> items)
        {
            Items = items;
        }

        public T Current => Items[index];

        object IEnumerator.Current => Current;

        public bool MoveNext() => ++index < Items.Count;

        public void Reset() => index = -1;
    }

    public class ModelObjectEnumerator : ListEnumerator<ModelObject>
    {
        internal ModelObjectEnumerator(IList<ModelObject> items) : base(items)
        {
        }

        public int GetSize() => Items.Count;
    }

    public abstract class ModelObject
    {
        public enum ModelObjectEnum
        {
            UNKNOWN, BEAM, CONTOURPLATE, BOOLEANPART, CUTPLANE, WELD, BOLTGROUP, ASSEMBLY, SINGLEREBAR, REBARGROUP, REBARMESH, CIRCLEREBARGROUP
        }

        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal Dictionary<string, object> Udas;

        public Identifier Identifier { get; set; } = new Identifier();

        public virtual bool Insert()
        {
            if (!Valid())
            {
                return false;
            }
            var s = Copy(Model.WorkPlane.TransformationMatrixToGlobal, true);
            Model.Add(s);
            Identifier = s.Identifier.Clone();
            if (s is Part)
            {
                Model.Add(new Assembly { MainId = s.Identifier.ID });
            }
            return true;
        }

        public virtual bool Select()
        {
            var o = Model.Load(Identifier?.ID ?? 0);
            if (o == null || o.GetType() != GetType())
            {
                return false;
            }
            for (var t = GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(this, f.GetValue(o));
                }
            }
            return true;
        }

        public virtual bool Modify()
        {
            var old = Model.Stored(this);
            if (old == null || old.GetType() != GetType() || !Valid())
            {
                return false;
            }
            var s = Copy(Model.WorkPlane.TransformationMatrixToGlobal, true);
            s.Identifier = old.Identifier;
            s.Udas = old.Udas;
            Model.Store[s.Identifier.ID] = s;
            return true;
        }

        public virtual bool Delete()
        {
            if (Model.Stored(this) == null)
            {
                return false;
            }
            Model.Remove(Identifier.ID);
            return true;
        }

        public virtual CoordinateSystem GetCoordinateSystem() => new CoordinateSystem();

        public bool GetReportProperty(string name, ref string value) => Get(Report(name), ref value);

        public bool GetReportProperty(string name, ref double value) => Get(Report(name), ref value);

        public bool GetReportProperty(string name, ref int value) => Get(Report(name), ref value);

        public bool SetUserProperty(string name, string value) => SetUda(name, value);

        public bool SetUserProperty(string name, int value) => SetUda(name, value);

        public bool SetUserProperty(string name, double value) => SetUda(name, value);

        public bool GetUserProperty(string name, ref string value) => Get(Uda(name), ref value);

        public bool GetUserProperty(string name, ref int value) => Get(Uda(name), ref value);

        public bool GetUserProperty(string name, ref double value) => Get(Uda(name), ref value);

        public bool GetStringUserProperties(ref Hashtable values) => GetUdas<string>(ref values);

        public bool GetIntegerUserProperties(ref Hashtable values) => GetUdas<int>(ref values);

        public bool GetDoubleUserProperties(ref Hashtable values) => GetUdas<double>(ref values);

        internal virtual object Report(string name) => null;

        internal virtual bool Valid() => true;

        // IDs of the objects this one hangs on.
        internal virtual int[] Refs() => new int[0];

        // A deep copy with every coordinate transformed by m. A copy to store keeps references by ID; a loaded copy selects them.
        internal virtual ModelObject Copy(Matrix m, bool store)
        {
            var c = (ModelObject)MemberwiseClone();
            c.Identifier = Identifier.Clone();
            return c;
        }

        internal static T Ref<T>(T o, ref int id, bool store) where T : ModelObject
        {
            if (store)
            {
                id = o?.Identifier?.ID ?? 0;
                return null;
            }
            return Model.Load(id) as T;
        }

        internal static T Dup<T>(T o) => o == null ? o : (T)CloneMethod.Invoke(o, null);

        internal static ArrayList Points(Matrix m, ArrayList points) => new ArrayList(points.Cast<Point>().Select(m.Transform).ToList());

        internal static double Number(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        private static bool Get<T>(object o, ref T value)
        {
            if (!(o is T t))
            {
                return false;
            }
            value = t;
            return true;
        }

        private object Uda(string name)
        {
            object v = null;
            Model.Stored(this)?.Udas.TryGetValue(name, out v);
            return v;
        }

        private bool SetUda(string name, object value)
        {
            var s = Model.Stored(this);
            if (s != null)
            {
                s.Udas[name] = value;
            }
            return s != null;
        }

        private bool GetUdas<T>(ref Hashtable values)
        {
            var s = Model.Stored(this);
            if (s == null)
            {
                return false;
            }
            values = values ?? new Hashtable();
            foreach (var kv in s.Udas.Where(kv => kv.Value is T))
            {
                values[kv.Key] = kv.Value;
            }
            return true;
        }
    }

    public class Profile
    {
        public string ProfileString { get; set; } = "";
    }

    public class Material
    {
        public string MaterialString { get; set; } = "";
    }

    public class NumberingSeries
    {
        public string Prefix { get; set; } = "";

        public int StartNumber { get; set; } = 1;
    }

    public class Position
    {
        public enum DepthEnum
        {
            MIDDLE, FRONT, BEHIND
        }

        public DepthEnum Depth { get; set; }

        public double DepthOffset { get; set; }
    }

    public abstract class Part : ModelObject
    {
        public string Name { get; set; } = "";

        public string Class { get; set; } = "";

        public Profile Profile { get; set; } = new Profile();

        public Material Material { get; set; } = new Material();

        public Position Position { get; set; } = new Position();

        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();

        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        public Assembly GetAssembly()
        {
            var a = Model.Store.Values.OfType<Assembly>().FirstOrDefault(x => x.Has(Identifier.ID));
            return a == null ? null : (Assembly)Model.Load(a.Identifier.ID);
        }

        public ModelObjectEnumerator GetBooleans() => Hanging(o => o is BooleanPart || o is CutPlane);

        public ModelObjectEnumerator GetBolts() => Hanging(o => o is BoltGroup);

        public Solid GetSolid() => GetSolid(Solid.SolidCreationTypeEnum.NORMAL);

        // The plate's prism: its surface offset along the normal of its coordinate system, placed by Position
        // (the depth offset moves it further to its depth side: + for FRONT and MIDDLE, - for BEHIND).
        public Solid GetSolid(Solid.SolidCreationTypeEnum type)
        {
            double t = Thickness();
            if (t <= 0)
            {
                return new Solid();
            }
            double bottom = Position.Depth == Position.DepthEnum.FRONT ? Position.DepthOffset : Position.Depth == Position.DepthEnum.BEHIND ? -t - Position.DepthOffset : Position.DepthOffset - t / 2;
            return new Solid(Surface(), GetCoordinateSystem().Axes()[2], bottom, bottom + t);
        }

        // The plate thickness; 0 when the profile is not a plate.
        internal abstract double Thickness();

        // The outline of the plate's surface, in the current plane.
        internal abstract List<Point> Surface();

        internal override object Report(string name)
        {
            double t = Thickness();
            return name == "PROFILE_TYPE" ? (t > 0 ? "B" : "") : name == "THICKNESS" && t > 0 ? (object)t : null;
        }

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (Part)base.Copy(m, store);
            c.Profile = Dup(Profile);
            c.Material = Dup(Material);
            c.Position = Dup(Position);
            c.PartNumber = Dup(PartNumber);
            c.AssemblyNumber = Dup(AssemblyNumber);
            return c;
        }

        private ModelObjectEnumerator Hanging(Func<ModelObject, bool> kind) => ModelObjectSelector.Select(o => kind(o) && Identifier.ID != 0 && o.Refs().Contains(Identifier.ID));
    }

    public class Beam : Part
    {
        private static readonly Regex PlateProfile = new Regex(@"^(?:PL)?(\d+(?:\.\d+)?)\*(\d+(?:\.\d+)?)$");

        public Point StartPoint { get; set; } = new Point();

        public Point EndPoint { get; set; } = new Point();

        // Origin StartPoint, X along the beam, Y perpendicular to X towards global +Z (global -X for a vertical beam).
        public override CoordinateSystem GetCoordinateSystem()
        {
            var x = new Vector(EndPoint - StartPoint).GetNormal();
            var g = Model.WorkPlane.TransformationMatrixToGlobal.TransformVector(x);
            var y = new Vector(-g.Z * g.X, -g.Z * g.Y, 1 - g.Z * g.Z);
            y = y.GetLength() < 1e-9 ? new Vector(-1, 0, 0) : y;
            return new CoordinateSystem(new Point(StartPoint), x, Model.WorkPlane.TransformationMatrixToLocal.TransformVector(y).GetNormal());
        }

        internal override bool Valid() => !string.IsNullOrEmpty(Profile.ProfileString);

        internal override double Thickness() => Size(1);

        internal override List<Point> Surface()
        {
            var y = GetCoordinateSystem().AxisY * (Size(2) / 2);
            return new List<Point> { StartPoint - y, EndPoint - y, EndPoint + y, StartPoint + y };
        }

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (Beam)base.Copy(m, store);
            c.StartPoint = m.Transform(StartPoint);
            c.EndPoint = m.Transform(EndPoint);
            return c;
        }

        private double Size(int group)
        {
            var match = PlateProfile.Match(Profile.ProfileString ?? "");
            return match.Success ? Number(match.Groups[group].Value) : 0;
        }
    }

    public class ContourPlate : Part
    {
        private static readonly Regex PlateProfile = new Regex(@"^PL(\d+(?:\.\d+)?)$");

        public Contour Contour { get; set; } = new Contour();

        // Origin the first contour point, X towards the second, Y in the plane of the first three.
        public override CoordinateSystem GetCoordinateSystem()
        {
            var p = Surface();
            if (p.Count < 3)
            {
                return new CoordinateSystem();
            }
            var a = new CoordinateSystem(p[0], new Vector(p[1] - p[0]), new Vector(p[2] - p[0])).Axes();
            return new CoordinateSystem(p[0], a[0], a[1]);
        }

        internal override bool Valid() => Thickness() > 0 && Contour.ContourPoints.Count >= 3;

        internal override double Thickness()
        {
            var match = PlateProfile.Match(Profile.ProfileString ?? "");
            return match.Success ? Number(match.Groups[1].Value) : 0;
        }

        internal override List<Point> Surface() => Contour.ContourPoints.Cast<Point>().Select(p => new Point(p)).ToList();

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (ContourPlate)base.Copy(m, store);
            var points = Contour.ContourPoints.Cast<Point>().Select(p => new ContourPoint(m.Transform(p), Dup((p as ContourPoint)?.Chamfer)));
            c.Contour = new Contour { ContourPoints = new ArrayList(points.ToList()) };
            return c;
        }
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; set; } = new ArrayList();
    }

    public class ContourPoint : Point
    {
        public ContourPoint() : this(new Point(), null)
        {
        }

        public ContourPoint(Point point, Chamfer chamfer) : base(point)
        {
            Chamfer = chamfer ?? new Chamfer();
        }

        public Chamfer Chamfer { get; set; }
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum
        {
            CHAMFER_NONE, CHAMFER_LINE, CHAMFER_ROUNDING
        }

        public Chamfer()
        {
        }

        public Chamfer(double x, double y, ChamferTypeEnum type)
        {
            X = x;
            Y = y;
            Type = type;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public ChamferTypeEnum Type { get; set; }
    }

    public class BooleanPart : ModelObject
    {
        public const string BooleanOperativeClassName = "BlOpCl";
        private int fatherId;

        public ModelObject Father { get; set; }

        // Inserting stores a copy of it, so the cut stays when the cutter is deleted.
        public Part OperativePart { get; set; }

        internal override bool Valid() => Model.Stored(Father) != null && OperativePart != null;

        internal override int[] Refs() => new[] { fatherId };

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (BooleanPart)base.Copy(m, store);
            c.Father = Ref(Father, ref c.fatherId, store);
            c.OperativePart = (Part)OperativePart?.Copy(m, store);
            return c;
        }
    }

    public class Plane
    {
        public Point Origin { get; set; } = new Point();

        public Vector AxisX { get; set; } = new Vector(1, 0, 0);

        public Vector AxisY { get; set; } = new Vector(0, 1, 0);
    }

    public class CutPlane : ModelObject
    {
        private int fatherId;

        public ModelObject Father { get; set; }

        public Plane Plane { get; set; } = new Plane();

        internal override bool Valid() => Model.Stored(Father) != null;

        internal override int[] Refs() => new[] { fatherId };

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (CutPlane)base.Copy(m, store);
            c.Father = Ref(Father, ref c.fatherId, store);
            c.Plane = new Plane { Origin = m.Transform(Plane.Origin), AxisX = m.TransformVector(Plane.AxisX), AxisY = m.TransformVector(Plane.AxisY) };
            return c;
        }
    }

    public class BoltGroup : ModelObject
    {
        private int toId, bePartId;

        public Part PartToBoltTo { get; set; }

        public Part PartToBeBolted { get; set; }

        public ArrayList BoltPositions { get; set; } = new ArrayList();

        public double BoltSize { get; set; }

        internal override bool Valid() => Model.Stored(PartToBoltTo) != null;

        internal override int[] Refs() => new[] { toId, bePartId };

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (BoltGroup)base.Copy(m, store);
            c.PartToBoltTo = Ref(PartToBoltTo, ref c.toId, store);
            c.PartToBeBolted = Ref(PartToBeBolted, ref c.bePartId, store);
            c.BoltPositions = Points(m, BoltPositions);
            return c;
        }
    }

    public abstract class BaseWeld : ModelObject
    {
        public enum WeldTypeEnum
        {
            WELD_TYPE_NONE, WELD_TYPE_FILLET, WELD_TYPE_BEVEL_GROOVE_SINGLE_V_BUTT, WELD_TYPE_BEVEL_GROOVE_SINGLE_BEVEL_BUTT,
            WELD_TYPE_SQUARE_GROOVE_SQUARE_BUTT, WELD_TYPE_SINGLE_V_BUTT_WITH_BROAD_ROOT_FACE, WELD_TYPE_SINGLE_BEVEL_BUTT_WITH_BROAD_ROOT_FACE,
            WELD_TYPE_U_GROOVE_SINGLE_U_BUTT, WELD_TYPE_J_GROOVE_J_BUTT, WELD_TYPE_FLARE_V_GROOVE, WELD_TYPE_FLARE_BEVEL_GROOVE,
            WELD_TYPE_EDGE_FLANGE, WELD_TYPE_CORNER_FLANGE, WELD_TYPE_PLUG, WELD_TYPE_BEVEL_BACKING, WELD_TYPE_SPOT, WELD_TYPE_SEAM,
            WELD_TYPE_SLOT, WELD_TYPE_PARTIAL_PENETRATION_SINGLE_BEVEL_BUTT_PLUS_FILLET, WELD_TYPE_PARTIAL_PENETRATION_SQUARE_GROOVE_PLUS_FILLET,
            WELD_TYPE_MELT_THROUGH, WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_V_BUTT, WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_BEVEL_BUTT,
            WELD_TYPE_EDGE_WELD, WELD_TYPE_ISO_SURFACING, WELD_TYPE_FOLD, WELD_TYPE_INCLINED
        }

        public enum WeldContourEnum
        {
            NONE
        }

        public enum WeldFinishEnum
        {
            NONE
        }

        public enum WeldIntermittentTypeEnum
        {
            CONTINUOUS, CHAIN_INTERMITTENT, STAGGERED_INTERMITTENT
        }

        public enum WeldPositionEnum
        {
            WELD_POSITION_PLUS_X, WELD_POSITION_MINUS_X
        }
    }

    public class Weld : BaseWeld
    {
        public double SizeAbove, SizeBelow, AngleAbove, AngleBelow, LengthAbove, LengthBelow, PitchAbove, PitchBelow, RootFaceAbove, RootFaceBelow,
            EffectiveThroatAbove, EffectiveThroatBelow, RootOpeningAbove, RootOpeningBelow;
        public WeldTypeEnum TypeAbove, TypeBelow;
        public WeldContourEnum ContourAbove, ContourBelow;
        public WeldFinishEnum FinishAbove, FinishBelow;
        public bool AroundWeld, ShopWeld, ConnectAssemblies;
        public WeldIntermittentTypeEnum IntermittentType;
        public WeldPositionEnum Position;
        public string ReferenceText = "";
        private int mainId, secondaryId;

        public ModelObject MainObject { get; set; }

        public ModelObject SecondaryObject { get; set; }

        internal override bool Valid() => Model.Stored(MainObject) != null && Model.Stored(SecondaryObject) != null;

        internal override int[] Refs() => new[] { mainId, secondaryId };

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (Weld)base.Copy(m, store);
            c.MainObject = Ref(MainObject, ref c.mainId, store);
            c.SecondaryObject = Ref(SecondaryObject, ref c.secondaryId, store);
            return c;
        }
    }

    // Every inserted part is the main part of its own assembly until it is added to another one.
    public class Assembly : ModelObject
    {
        internal int MainId;
        internal List<int> Secondaries = new List<int>();
        private List<ModelObject> added = new List<ModelObject>();

        public bool Add(ModelObject part)
        {
            added.Add(part);
            return true;
        }

        public ModelObject GetMainPart() => Model.Load(MainId);

        public ArrayList GetSecondaries() => new ArrayList(Secondaries.Select(Model.Load).ToList());

        // Commits the parts added since it was selected: each leaves its old assembly.
        public override bool Modify()
        {
            if (!(Model.Stored(this) is Assembly a))
            {
                return false;
            }
            foreach (int id in added.Select(p => Model.Stored(p)?.Identifier.ID ?? 0).Where(id => id != 0 && !a.Has(id)))
            {
                Model.Store.Values.OfType<Assembly>().FirstOrDefault(x => x.Has(id))?.Drop(id);
                a.Secondaries.Add(id);
            }
            added.Clear();
            return Select();
        }

        internal bool Has(int id) => MainId == id || Secondaries.Contains(id);

        // Takes a part out; the first secondary part becomes the main part, an empty assembly is removed.
        internal void Drop(int id)
        {
            Secondaries.Remove(id);
            if (MainId == id && Secondaries.Count > 0)
            {
                MainId = Secondaries[0];
                Secondaries.RemoveAt(0);
            }
            else if (MainId == id)
            {
                Model.Store.Remove(Identifier.ID);
            }
        }

        internal override ModelObject Copy(Matrix m, bool store)
        {
            var c = (Assembly)base.Copy(m, store);
            c.Secondaries = new List<int>(Secondaries);
            c.added = new List<ModelObject>();
            return c;
        }
    }

    public class Polygon
    {
        public ArrayList Points { get; set; } = new ArrayList();
    }
}
