/*
 * Shows one news entry. Title and Message pass straight through to the two text fields.
 * SetupButton stores a callback and URL and shows the button. Pressing the button hands that URL
 * to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewsPanel : MonoBehaviour
{
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textMessage;

    public Button button;

    private Action<string> action;
    private string url;

    public string Title
    {
        get
        {
            return textTitle.text;
        }
        set
        {
            textTitle.text = value;
        }
    }

    public string Message
    {
        get
        {
            return textMessage.text;
        }
        set
        {
            textMessage.text = value;
        }
    }

    void Awake()
    {
        // Awake runs inside Instantiate, before any SetupButton call, so the button starts hidden
        // and is shown only once it is set up.
        if (action == null)
        {
            button.gameObject.SetActive(false);
        }
    }

    public void SetupButton(string name, string url, Action<string> action)
    {
        this.action = action;
        this.url    = url;
        button.gameObject.SetActive(true);

        // The label goes on the first text component found under the button.
        button.GetComponentInChildren<TextMeshProUGUI>().text = name;
    }

    public void ButtonPressed()
    {
        if (action != null)
            action(url);
    }
}
