/*
 * Declares a news service with indexed item access and a load capped by a limit.
 */
namespace EldeTo.News
{
    // Interfaces ----------------------------------------------
    public interface INewsService : IBaseService
    {
        int Count { get; }
        NewsItem GetNewsItem(int index);
        void LoadNews(int limit);
    }
}
