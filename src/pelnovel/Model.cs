using Tekla.Structures.Model;

namespace pelnovel
{
    /// <summary>The host model, with the cut helper the plug-in calls.</summary>
    public class Model : Tekla.Structures.Model.Model
    {
        /// <summary>Cuts part by cutter: inserts a BooleanPart with Father = part and OperativePart = cutter.</summary>
        public static bool PartCutByExistingPart(Part part, Part cutter)
        {
            return new BooleanPart { Father = part, OperativePart = cutter }.Insert();
        }
    }
}
