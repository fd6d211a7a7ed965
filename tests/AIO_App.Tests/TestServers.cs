using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace AIO_App.Tests;

// The servers the tests need, started here when .ci/run has not started them: the licence-server
// stand-in (LICENSE_SERVER_URL) and the shop's download folder (SHOP_DOWNLOAD_DIR, served on the
// port that Assets/ShopDB.xml's links name).
static class TestServers
{
    [ModuleInitializer]
    internal static void Ensure()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "AIO_App.sln")))
            root = Path.GetDirectoryName(root);

        if (Environment.GetEnvironmentVariable("LICENSE_SERVER_URL") == null)
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start(root, Path.Combine("stubs", "license-server", "server.py") + " " + port, port);
            Environment.SetEnvironmentVariable("LICENSE_SERVER_URL", $"http://127.0.0.1:{port}/");
        }
        if (Environment.GetEnvironmentVariable("SHOP_DOWNLOAD_DIR") == null)
        {
            string folder = Directory.CreateTempSubdirectory("aio-shop-").FullName;
            Start(root, "-m http.server 8765 --bind 127.0.0.1 --directory " + folder, 8765);
            Environment.SetEnvironmentVariable("SHOP_DOWNLOAD_DIR", folder);
        }
    }

    static void Start(string root, string arguments, int port)
    {
        var server = Process.Start(new ProcessStartInfo("python3", arguments) { WorkingDirectory = root, RedirectStandardError = true });
        server.BeginErrorReadLine();   // its request log is read and dropped
        AppDomain.CurrentDomain.ProcessExit += (_, _) => server.Kill();
        for (int i = 0; i < 50; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }
}
