// Stand-in for the Tekla Structures API (the host CAD program is not available here): namespaces the plug-in imports
// but uses nothing from (Tekla.Structures.Datatype, .Filtering, .Filtering.Categories); each needs one type to exist.
namespace Tekla.Structures.Datatype
{
    public enum LengthUnit
    {
        Millimeter
    }
}

namespace Tekla.Structures.Filtering
{
    public abstract class FilterExpression
    {
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public enum ObjectCategory
    {
        Part
    }
}
