/*
 * Holds the array of promotion items returned by a load request.
 */
namespace EldeTo.Promotion
{
    public class PromotionResult
    {
        public PromotionItem[] promos;
    }
}
