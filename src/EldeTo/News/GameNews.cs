// The game's news: asks the news services for the title news once the cloud login is done, gives them to the news page,
// and keeps the time of the newest item seen (written from its callers NewsButton and NewsPage).
using System;
using System.Collections.Generic;
using UnityEngine;
using EldeTo.Cloud;

namespace EldeTo.News
{
    public class GameNews : MonoBehaviour
    {
        public class NewsItem
        {
            public DateTime date;
            public string title;
            public string message;
            public string url;
            public string button;
        }

        public static GameNews Instance { get; private set; }

        [Header("News items loaded at most")]
        public int Limit = 10;

        private bool newsRequested;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        void Update()
        {
            // The news services answer only to a logged in player, so the news are asked for once
            // the cloud login has been made.
            if (!newsRequested && CloudService.IsLoggedIn && BaseService<INewsService>.Services != null)
            {
                newsRequested = true;
                foreach (INewsService service in BaseService<INewsService>.Services)
                {
                    service.LoadNews(Limit);
                }
            }
        }

        /// <summary>
        /// Date of the newest item shown so far, kept in PlayerPrefs; the start of time when none
        /// was shown.
        /// </summary>
        public DateTime LastNewsTime
        {
            get
            {
                long ticks;
                return long.TryParse(PlayerPrefs.GetString("GameNews.LastNewsTime", string.Empty), out ticks) ? new DateTime(ticks) : DateTime.MinValue;
            }
            set
            {
                PlayerPrefs.SetString("GameNews.LastNewsTime", value.Ticks.ToString());
            }
        }

        /// <summary>
        /// True while an item is newer than the last one shown.
        /// </summary>
        public bool HasNews
        {
            get
            {
                foreach (NewsItem item in GetNewsItems())
                {
                    if (item.date > LastNewsTime)
                        return true;
                }
                return false;
            }
        }

        public List<NewsItem> GetNewsItems()
        {
            var items = new List<NewsItem>();
            if (BaseService<INewsService>.Services != null)
            {
                foreach (INewsService service in BaseService<INewsService>.Services)
                {
                    for (int i = 0; i < service.Count; i++)
                    {
                        EldeTo.News.NewsItem news = service.GetNewsItem(i);
                        items.Add(new NewsItem { date = news.Timestamp, title = news.Title, message = news.Body });
                    }
                }
            }
            return items;
        }
    }
}
