/// <summary>
/// A store product as known to GameEngineInAppPurchase.
/// </summary>
public class GameEngineInAppPurchaseProduct
{
    public string productIdentifier;
    public string title;
    public string price;
    public string formattedPrice;
    public string currencySymbol;
    public string currencyCode;
    public decimal priceDecimal;
    public bool isConsumable;
}
