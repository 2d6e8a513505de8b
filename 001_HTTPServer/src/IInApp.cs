/// <summary>
/// Describes a purchasable item: its real price and a product ID for each store, with the Steam ID
/// held as a number.
/// </summary>
public interface IInApp
{
    float RealPrice { get; }

    string AppleStoreId { get; }

    string SamsungStoreId { get; }

    string GooglePlayID { get; }

    string AmazonID { get; }

    string WinPhone8Id { get; }

    string WinMetroId { get; }

    ulong SteamStoreId { get; }
}
