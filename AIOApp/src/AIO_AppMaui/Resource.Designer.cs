#pragma warning disable 1591

namespace AIO_AppMaui {

	[global::System.Runtime.CompilerServices.CompilerGenerated]
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
