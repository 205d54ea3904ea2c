// Stand-in for Mono.Android: Java.Net and Android.Net, which MainActivity opens with using lines; nothing in them is called.
namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
	}
}

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
	}
}
