// Stand-in for the CAD host's API, which cannot be had here. The program imports these namespaces
// but uses nothing from them, so each holds one empty type.
namespace Tekla.Structures.Model.UI
{
    public class Picker
    {
    }
}

namespace Tekla.Structures.Drawing.UI
{
    public class Picker
    {
    }
}

namespace Tekla.Structures.Filtering
{
    public class FilterExpression
    {
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public class ObjectFilterExpressions
    {
    }
}
