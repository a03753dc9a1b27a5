/*
 * Rebuilds the news list on Start. It clears the content children, then instantiates one panel per
 * news item with a title, message and optional link button. It also moves GameNews.LastNewsTime
 * forward to the newest item date seen.
 */
using UnityEngine;
using EldeTo.News;
using CyveTix.Game.UI;

public class NewsPage : MonoBehaviour
{
    public NewsPanel newsPanelPrefab;
    public Transform content;

    void Start()
    {
        RemovePanels();
        CreateNews();
    }

    public void RemovePanels()
    {
        // Destroy takes effect at the end of the frame, so the children keep their indices and the
        // loop still visits each one.
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);

            Destroy(child.gameObject);
        }
    }

    string ToTitle(GameNews.NewsItem item)
    {
        // The title is the item's short date string, a space, and then the item title.
        return item.date.ToShortDateString() + " " + item.title;
    }

    public void CreateNews()
    {
        foreach (GameNews.NewsItem item in GameNews.Instance.GetNewsItems())
        {
            NewsPanel panel = Instantiate(newsPanelPrefab);

            panel.Title   = ToTitle(item);
            panel.Message = item.message;
            // A link button is added only when both the URL and the button label are present.
            // Pressing it opens the URL.
            if(!string.IsNullOrEmpty(item.url) && !string.IsNullOrEmpty(item.button))
            {
                panel.SetupButton(item.button, item.url, (url) => { Application.OpenURL(url); });
            }

            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            panel.transform.SetParent(content, false);

            if (item.date > GameNews.Instance.LastNewsTime)
                GameNews.Instance.LastNewsTime = item.date;
        }
    }

    public void Close()
    {
        SoundPlayer.PlaySound(SfxID.BUTTON_CLICK);
        UIScene.GoBack();
    }
}
