// Stand-in for GooglePurchase of the Prime31 Google Play in-app billing plugin: a purchase the store reports.
public class GooglePurchase
{
    public string productId { get; private set; }

    internal GooglePurchase(string productId)
    {
        this.productId = productId;
    }
}
