// Stand-in for the Plugin.InAppBilling package (not served by any registry here): the store's billing.
// There is no store here, so it answers as an unpaid device that cannot reach the store: ConnectAsync
// gives false, there are no purchases, and a purchase fails with InAppBillingPurchaseException.
// Only a test's own code may answer otherwise, through InAppBillingImplementation's settable members
// (CanConnect, Purchases); no app code and no setting changes them.
namespace Plugin.InAppBilling;

public enum ItemType
{
    InAppPurchase,
    Subscription,
}

public enum PurchaseState
{
    Purchased,
    Pending,
}

public class InAppBillingPurchase
{
    public string ProductId { get; set; }
    public PurchaseState State { get; set; }
}

public class InAppBillingPurchaseException : Exception
{
    public InAppBillingPurchaseException(string message) : base(message) { }
}

public interface IInAppBilling
{
    Task<bool> ConnectAsync(bool enablePendingPurchases = true);
    Task DisconnectAsync();
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
}

public static class CrossInAppBilling
{
    /// <summary>The one billing object; cast to InAppBillingImplementation to set its answers in a test.</summary>
    public static IInAppBilling Current { get; } = new InAppBillingImplementation();
}

public sealed class InAppBillingImplementation : IInAppBilling
{
    /// <summary>For tests only: whether ConnectAsync reaches the store. False unless a test sets it.</summary>
    public bool CanConnect { get; set; }

    /// <summary>For tests only: what the store says the user owns. Empty unless a test adds to it.</summary>
    public List<InAppBillingPurchase> Purchases { get; } = new();

    public bool IsConnected { get; private set; }

    public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
    {
        IsConnected = CanConnect;
        return Task.FromResult(IsConnected);
    }

    public Task DisconnectAsync()
    {
        IsConnected = false;
        return Task.CompletedTask;
    }

    /// <summary>The purchases the store knows of; none while not connected.</summary>
    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        IEnumerable<InAppBillingPurchase> purchases = IsConnected ? Purchases.ToList() : Array.Empty<InAppBillingPurchase>();
        return Task.FromResult(purchases);
    }

    /// <summary>No one is there to pay: only a product the user already owns (in Purchases) comes back.</summary>
    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
    {
        if (!IsConnected)
            throw new InAppBillingPurchaseException("Not connected to the store.");
        var owned = Purchases.FirstOrDefault(p => p.ProductId == productId);
        if (owned == null)
            throw new InAppBillingPurchaseException("The purchase of " + productId + " was not completed.");
        return Task.FromResult(owned);
    }
}
