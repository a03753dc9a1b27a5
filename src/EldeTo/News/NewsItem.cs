// One news entry of the title as a news service gives it (written from its callers).
using System;

namespace EldeTo.News
{
    public class NewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }
}
