/*
 * Unity UI screen for choosing card-front, card-back and background themes, one view at a time,
 * through a row of tab buttons. Awake publishes the static Instance and builds one
 * PanelCreatorList per view, each pairing a panel factory with a function that scrolls to the
 * current theme. Changing tab destroys the ContentPanel children, restyles the buttons, releases
 * theme assets and fills the chosen list. The Tasks counter drives the wait indicator and blocks
 * tab changes while it is nonzero. OnDestroy clears Instance and has ThemeManager release assets
 * and rebuild card themes.
 */
using System;
using System.Collections.Generic;
using EldeTo;
using EldeTo.Economy;
using EldeTo.Purchase;
using CardGameSystem.Theme;
using CyveTix.Game.Asset;
using CyveTix.Game;
using CyveTix.Game.Data;
using CyveTix.Game.View;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CardGameSystem
{
	public class ThemeSelectionPanel : MonoBehaviour 
	{
		[Serializable]
		public enum ViewState
		{
			None = -1,
			CardFrontTheme = 0,
			CardBackTheme = 1,
			BackgroundTheme = 2,
		};
		
		/// <summary>
		/// Set from the selected button on each tab change.
		/// </summary>
		ViewState				State = ViewState.None;
		private int				tasks;
		
		public Transform					TopView;
		public TextScaleY					textScaleY;
		public TextMeshProUGUI				textTitle;
		/// <summary>
		/// Index 0 is the active colour and 1 the inactive one; picOptions uses the reverse order,
		/// so both arrays need at least two entries.
		/// </summary>
		public Color[]						colsOptions;
		public Sprite[]						picOptions;
		public TextMeshProUGUI[]			textOptions;
		public ThemeSelectionButton[]		selectionButtons;
		public ThemeSelectionButton			selectionSelected;
		public Image[]						buttonOptions;
		public Transform					restoreButton;

		public Transform					ContentPanel;
		public GameObject					slotPanel;
		public ThemeFItemPanel				themeFItemPanel;
		public ThemeBItemPanel				themeBItemPanel;
		public ThemeGamePanel				themeBackgPanel;
		public ThemeSwitcher[]				themeSwitchers;

		private PanelCreatorList			fList;
		private PanelCreatorList			bList;
		private PanelCreatorList			gList;
		public Indicator 					waitIndicator;
		
		public static ThemeSelectionPanel Instance
		{
			get; private set;
		}
		
		/// <summary>
		/// Every assignment shows or hides the indicator, not only a change to or from zero; while
		/// nonzero, SelectView(int) also ignores tab presses.
		/// </summary>
		public int Tasks
		{
			get { return tasks; }
			set 
			{ 
				tasks = value;
				if (tasks == 0)
					waitIndicator.Hide(2f);
				else
					waitIndicator.Show(1f);
			}
		}
		
		private void Awake()
		{
			Instance = this;
			
			fList = new PanelCreatorList(CreateFThemePanel, FThemePosition);
			bList = new PanelCreatorList(CreateBThemePanel, BThemePosition);
			gList = new PanelCreatorList(CreateGamePanel, GThemePosition);
		}

		private void OnDestroy()
		{
			Instance = null;
			ThemeManager.Instance.ReleaseAssets();
			ThemeManager.Instance.RebuildCardThemes();
		}
		
		public GameObject CreateSlot()
		{
			return Instantiate(slotPanel, ContentPanel);
		}

		private void Start()
		{
			SelectView();

			// The restore button is optional and only shown where the purchase service supports
			// restoring.
			if (restoreButton)
				restoreButton.gameObject.SetActive(PurchaseService.RestoreSupported());
		}		

		public void ActivateButton(ThemeSelectionButton active)
		{
			foreach (ThemeSelectionButton button in selectionButtons) 
			{
				if (button != active)
				{
					button.text.color = (colsOptions [1]);
					button.image.sprite = (picOptions[0]);
				}
				else
                {
					button.text.color = (colsOptions [0]);
					button.image.sprite = (picOptions[1]);
				}
			}
		}

		private void CreatePanels()
		{
			// The button's viewState picks the case, and values outside the enum build nothing.
			// Each case clears the other lists before building its own.
			switch ((ViewState)selectionSelected.viewState)
			{
				case ViewState.CardFrontTheme:
				{
					textScaleY.v = 1.0f;
					textTitle.text = I2.Loc.ScriptLocalization.SELECT_CARD_F_THEME;
					bList.Clear();
					gList.Clear();
					// The front and background lists span every theme from 0, while the back list
					// uses the range stored on the selected button.
					int count = ThemeSettings.Settings.FrontThemeCount;
					fList.Create(0, count);
					fList.CreatePanels ();
					break;
				}
				case ViewState.CardBackTheme:
				{
					textScaleY.v = 1.0f;
					textTitle.text = I2.Loc.ScriptLocalization.SELECT_CARD_B_THEME;
					bList.Clear();
					fList.Clear();
					gList.Clear();
					bList.Create(selectionSelected.itemBegan, selectionSelected.itemCount);
					bList.CreatePanels();
					break;
				}
				case ViewState.BackgroundTheme:
				{
					textScaleY.v = 1.0f;
					textTitle.text = I2.Loc.ScriptLocalization.SELECK_BACKGROUND_THEME;
					fList.Clear();
					bList.Clear();
					int count = ThemeSettings.Settings.GameThemeCount;
					gList.Create(0, count);
					gList.CreatePanels();
					break;
				}
			}
		}

		private void SelectView()
		{
			// Start-up path: picks the first button, and does nothing if that button is already
			// selected.
			if (selectionSelected != selectionButtons[0])
			{
				selectionSelected = selectionButtons[0];
				RemovePanels();
				
				State = (ViewState) selectionSelected.viewState;
				
				var scrollRect = GetComponentInChildren<SnapScrollRect>();
				ActivateButton (selectionSelected);
				// Assets of the previous view are released before the new panels are created.
				ThemeManager.Instance.ReleaseAssets();
				CreatePanels();
			}
		}

		public void SelectView(int viewState)
		{
			// Tab presses are ignored while Tasks is nonzero, and pressing the current tab does
			// nothing, not even the sound.
			if (Tasks == 0)
			{
				if (selectionSelected != selectionButtons[viewState])
				{
					// viewState indexes selectionButtons and must be in range, but the view shown
					// comes from that button's own viewState.
					selectionSelected = selectionButtons[viewState];
					SoundPlayer.PlaySound("menu", 1f);
					RemovePanels();

					State = (ViewState) selectionSelected.viewState;

					var scrollRect = GetComponentInChildren<SnapScrollRect>();
					ActivateButton (selectionSelected);
					ThemeManager.Instance.ReleaseAssets();
					CreatePanels();
				}
			}
		}

		public void RemovePanels()
		{
			// Children are gathered first and destroyed afterwards, so the childCount loop never
			// walks a hierarchy it is changing; Destroy itself takes effect at the end of the
			// frame.
			List<GameObject> list = new List<GameObject>();
			for (int i = 0; i < ContentPanel.childCount; i++)
			{
				list.Add(ContentPanel.GetChild(i).gameObject);
			}
			foreach(GameObject go in list)
			{
				Destroy(go);
			}
		}

		/// <summary>
		/// List factory: instantiates the template, sets it up for the theme index and returns it
		/// inactive, as the two factories below also do.
		/// </summary>
		private GameObject CreateGamePanel(int theme)
		{
			ThemeGamePanel panel = Instantiate(themeBackgPanel);
			panel.gameObject.SetActive(false);
			panel.Setup(theme, themeSwitchers);
			return panel.gameObject;
		}

		private GameObject CreateFThemePanel(int theme)
		{
			ThemeFItemPanel panel = Instantiate(themeFItemPanel); 
			panel.SetupWithTheme(theme);
			panel.gameObject.SetActive(false);
			return panel.gameObject;
		}

		private GameObject CreateBThemePanel(int theme)
		{
			ThemeBItemPanel panel = Instantiate(themeBItemPanel); 
			panel.SetupWithTheme(theme);
			panel.gameObject.SetActive(false);
			return panel.gameObject;
		}

		/// <summary>
		/// Divides CardBackTheme by 4 and, if the result lies in began to began+count-1, scrolls
		/// there relative to began. For example, CardBackTheme 9 gives 2, so with began 0 the view
		/// goes to 2, while with began 3 the result is out of range and the view resets to 0.
		/// Returns 0 when there is no SnapScrollRect.
		/// </summary>
		private int BThemePosition(int began, int count)
		{
			int theme = 0;
			var scrollRect = GetComponentInChildren<SnapScrollRect>();
			if (scrollRect != null)
			{
				int index = ThemeManager.Instance.CardBackTheme / 4;
				if (index >= began && index < began + count)
				{
					scrollRect.SetPosition(index - began);
					scrollRect.SetVelocity(Vector2.zero);
					theme = index - began;
				}
				else
				{
					scrollRect.SetPosition(0);
					scrollRect.SetVelocity(Vector2.zero);
				}
			}
			return theme;
		}
		
		/// <summary>
		/// Ignores began and count and scrolls straight to the saved front theme; GThemePosition
		/// does the same with ThemeIndex.
		/// </summary>
		private int FThemePosition(int began, int count)
		{
			int theme = 0;
			var scrollRect = GetComponentInChildren<SnapScrollRect>();
			if (scrollRect != null)
			{
				{
					scrollRect.SetPosition(ThemeManager.Instance.CardThemeFront);
					scrollRect.SetVelocity(Vector2.zero);
					theme = ThemeManager.Instance.CardThemeFront;
				}
			}
			return theme;
		}

		private int GThemePosition(int began, int count)
		{
			int theme = 0;
			var scrollRect = GetComponentInChildren<SnapScrollRect>();
			if (scrollRect != null)
			{
				{
					scrollRect.SetPosition(ThemeManager.Instance.ThemeIndex);
					scrollRect.SetVelocity(Vector2.zero);
					theme = ThemeManager.Instance.ThemeIndex;
				}
			}
			return theme;
		}

		private void UpdateLocks()
		{
		}

		/// <summary>
		/// Leaving is refused while an asset bundle task is running. Otherwise, assets named from
		/// the current theme's deck mark (such as "mt3" for mark 3) are copied to "dmtheme" before
		/// going back.
		/// </summary>
		public void GoHome()
		{
			if (AssetBundleManager.Instance.HasTask())
			{
				return;
			}
			
			int mark = ThemeManager.Instance.GetThemeSelectedDeckMark(ThemeManager.Instance.ThemeIndex);
			AssetBundleManager.Instance.CopyAssets("mt" + mark, "dmtheme");
			SoundPlayer.PlaySound(0, 1f);
			UIScene.GoBack();
		}

		public void RestoreProducts()
		{
			SoundPlayer.PlaySound(0, 1f);
			
			// Success and failure both report through a message box, and the failure text includes
			// the service's error message.
			EconomyService.RestoreItems((PurchaseResult result) => {
				UpdateLocks();
				ChooseMessageBox.Show("Restore Items", "Items are restored successfully!", new string[] { "OK" }, null);
				Debug.Log("RestoreItems succeeded");
			}, (ServiceError error) => {
				ChooseMessageBox.Show("Restore Items", "Restore operation failed. Please, check your network connection and you are signed in. (" + error.ErrorMessage + ")", new string[] { "OK" }, null);
				Debug.Log("RestoreItems failed for reason: " + error.ErrorMessage);
			});
		}

		private void Update()
		{
		}
	}
}
