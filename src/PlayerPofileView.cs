/*
 * Modal dialog with coin, game, time, score and avatar fields. Show creates it from the UI element
 * list, stores the int callback and displays it. Hiding only sets the animator's Visible flag
 * false.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerPofileView : UIModalDialog 
{
	public TextMeshProUGUI textCoins;
	public TextMeshProUGUI textGames;
	public TextMeshProUGUI textGameTime;
	public TextMeshProUGUI textTotalScore;
	public Image imageUser;

	public PlayerPofileView()
	{
		
	}

	public static PlayerPofileView Show(UnityAction<int> callback)
	{
		PlayerPofileView dialog = UIElementList.CreateElement<PlayerPofileView>();
		if (dialog != null)
		{
			dialog.callbackResponse = callback;
			dialog.Show();		
		}
		return dialog;
	}

	protected override void Initialize()
	{
	
	}

	protected override void HideDialog()
	{
		animator.SetBool("Visible", false);
	}
}
