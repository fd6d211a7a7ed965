// Stand-in for the Java namespaces the Android head names: Java.IO.File (a path on the device, as
// GetExternalFilesDir returns it), and Java.Lang and Java.Security.Cert, which the head only imports with
// `using` and uses nothing from; one small type each keeps those namespaces in existence.
namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Lang
{
    /// <summary>Java's java.lang.System (nothing of it is used by the app).</summary>
    public static class JavaSystem
    {
    }
}

namespace Java.Security.Cert
{
    /// <summary>Java's java.security.cert.Certificate (nothing of it is used by the app).</summary>
    public abstract class Certificate
    {
    }
}
