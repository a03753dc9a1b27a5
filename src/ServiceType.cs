/// <summary>
/// Names six kinds of service as string constants, whose values are compiled into each caller.
/// </summary>
public static class ServiceType
{
    public const string SocialService = "SocialService";
    public const string CloudService = "CloudService";
    public const string NewsService = "NewsService";
    public const string PromotionService = "PromotionService";
    public const string GamerService = "GamerService";
    public const string PurchaseService = "PurchaseService";
}
