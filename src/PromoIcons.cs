// The cross-promotion icons switch: turned off once the player owns an ad remover (written from its caller).
public static class PromoIcons
{
    public static bool IsEnabled { get; set; } = true;
}
