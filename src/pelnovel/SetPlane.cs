using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace pelnovel
{
    /// <summary>
    /// Changes the model's work plane like a stack (Begin pushes, End pops) and keeps the registered points
    /// standing for the same global points: they are transformed in place at every change.
    /// A coordinate system given to Begin is read in the current plane.
    /// </summary>
    public class SetPlane
    {
        private readonly Tekla.Structures.Model.Model model;
        private readonly Stack<TransformationPlane> planes = new Stack<TransformationPlane>();
        private readonly List<Point> points = new List<Point>();

        public SetPlane(Tekla.Structures.Model.Model model)
        {
            this.model = model;
        }

        public void Begin(CoordinateSystem coordinateSystem)
        {
            Begin(coordinateSystem.Origin, coordinateSystem.AxisX, coordinateSystem.AxisY);
        }

        public void Begin(Point origin, Vector axisX, Vector axisY)
        {
            TransformationPlane current = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            Matrix toGlobal = current.TransformationMatrixToGlobal;
            Point globalOrigin = toGlobal.Transform(origin);
            var globalX = new Vector(toGlobal.Transform(origin + axisX) - globalOrigin);
            var globalY = new Vector(toGlobal.Transform(origin + axisY) - globalOrigin);
            planes.Push(current);
            Change(current, new TransformationPlane(globalOrigin, globalX, globalY));
        }

        /// <summary>Restores the plane the matching Begin found; does nothing when every Begin has ended.</summary>
        public void End()
        {
            if (planes.Count > 0)
            {
                Change(model.GetWorkPlaneHandler().GetCurrentTransformationPlane(), planes.Pop());
            }
        }

        public void Add(IEnumerable<Point> newPoints)
        {
            foreach (Point point in newPoints)
            {
                if (!points.Any(p => ReferenceEquals(p, point)))
                {
                    points.Add(point);
                }
            }
        }

        public void AddPoints(Point[] newPoints)
        {
            Add(newPoints);
        }

        public void AddList(List<List<Point>> lists)
        {
            lists.ForEach(Add);
        }

        private void Change(TransformationPlane from, TransformationPlane to)
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(to);
            Matrix matrix = to.TransformationMatrixToLocal * from.TransformationMatrixToGlobal;
            foreach (Point point in points)
            {
                Point moved = matrix.Transform(point);
                point.X = moved.X;
                point.Y = moved.Y;
                point.Z = moved.Z;
            }
        }
    }
}
