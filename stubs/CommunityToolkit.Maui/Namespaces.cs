// Stand-in for the CommunityToolkit.Maui package (not served by any registry here): namespaces that the
// app imports but takes no type from. A namespace of a referenced assembly is visible to `using` only
// when it holds a public type, so each holds one empty marker.
using System.ComponentModel;

namespace CommunityToolkit.Maui.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CoreNamespace { }
}

namespace CommunityToolkit.Maui.Core.Views
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CoreViewsNamespace { }
}

namespace CommunityToolkit.Maui.Views
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ViewsNamespace { }
}
