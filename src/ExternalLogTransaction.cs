/// <summary>
/// A store purchase as the external loggers report it.
/// </summary>
public class ExternalLogTransaction
{
    public string id;
    public string productId;
    public float price;
    public string currencyCode;
}
