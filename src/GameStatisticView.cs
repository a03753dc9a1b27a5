/*
 * Shows a modal dialog that lists title and value rows. The static Show creates the dialog, adds
 * one row for each pair in the data array, stores the callback and displays it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

using CyveTix.Game.UI;
using I2.Loc;

/// <summary>
/// One row of the statistics list; its properties read and write the two text fields directly.
/// </summary>
public class DataView : MonoBehaviour
{
	public TextMeshProUGUI textTitle;
	public TextMeshProUGUI textValue;

	public string Title
	{
		get { return textTitle.text; }
		set { textTitle.text = value; }
	}

	public string Value
	{
		get { return textValue.text; }
		set { textValue.text = value; }
	}
}


public class GameStatisticView : CyveTix.Game.UI.UIModalDialog
{
	public TextMeshProUGUI textTitle;
	public Transform contentPanel;
	public DataView dataPrefab;

	public ScrollRect scrollRect;

	/// <summary>
	/// Returns null, without setup, when the element list cannot create the dialog.
	/// </summary>
	public static GameStatisticView Show(string title, string[] data, UnityAction<int> callback)
	{
		var view = UIElementList.CreateElement<GameStatisticView>();

		if (view != null)
		{
			view.Setup(title, data);
			view.callbackResponse = callback;
			view.Show();
		}

		return view;
	}

	public void Setup(string title, string[] data)
	{
		textTitle.text = title;

		// data is a flat list read two entries at a time: the even entry is a localization key for
		// the row title and the odd entry is the raw value, so {"Wins", "3"} makes one row.
		for(int i = 0; i < data.Length; i += 2)
		{
			DataView view = Instantiate<DataView>(dataPrefab);

			view.Title = ScriptLocalization.Get(data[i]);
			view.Value = data[i + 1];
			view.transform.SetParent(contentPanel, false);
		}
	}

	protected override void Initialize()
	{
		// A normalized vertical position of 1 is the top of the scroll view, so the list opens at
		// its first row.
		scrollRect.verticalNormalizedPosition = 1;
	}

	protected override void HideDialog()
	{

		animator.SetBool("Visible", false);
	}
}
