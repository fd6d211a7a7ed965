// Stand-in for Android.OS.Bundle: the saved state handed to an activity's OnCreate. The host starts the
// app fresh, so it always passes null; the type only completes the signature.
namespace Android.OS;

public class Bundle
{
}
