// Stand-in for the device's network state behind MAUI Essentials' Connectivity: connected to the
// internet over Wi-Fi (ANDROID_NETWORK=none takes the device offline).
using Microsoft.Maui.Networking;

namespace Android.Host;

sealed class AndroidConnectivity : IConnectivity
{
    static bool Offline =>
        string.Equals(Environment.GetEnvironmentVariable("ANDROID_NETWORK"), "none", StringComparison.OrdinalIgnoreCase);

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        Offline ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };

    public NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;

    // The network never changes during a run here.
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
    {
        add { }
        remove { }
    }
}
