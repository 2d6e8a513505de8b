// Stand-in for GoogleSkuInfo of the Prime31 Google Play in-app billing plugin: a product the store lists.
public class GoogleSkuInfo
{
    public string productId { get; private set; }

    internal GoogleSkuInfo(string productId)
    {
        this.productId = productId;
    }
}
