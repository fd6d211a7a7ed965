// Stand-in for Android.Content.BroadcastReceiver and Android.Content.Intent: the base of a receiver of
// system broadcasts. Nothing here sends broadcasts, so OnReceive is only the contract.
namespace Android.Content;

public abstract class BroadcastReceiver
{
    public abstract void OnReceive(Context context, Intent intent);
}

public class Intent
{
}
