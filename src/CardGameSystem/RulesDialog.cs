/*
 * Builds a modal rules dialog from a text asset in Resources and adds up to three response
 * buttons. A static Show fills the title, the asset path, the button labels and the callback on a
 * new dialog. Initialize then reads those fields. It parses the asset line by line into prefab
 * copies placed under ContentPanel, then creates the buttons. Each button sends its own index and
 * then calls Close, which sends -1.
 */
using System;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CyveTix.Game.UI;

namespace CardGameSystem
{
    public class RulesDialog : UIModalDialog
    {
        public TextMeshProUGUI textTitle;
        public Transform ContentPanel;
        public UIText titleItem, textItem, sectionTitleItem, sectionTextItem;
        public GameObject separator;
		public ChooseBoxButton buttonPrefab;
		public Transform ButtonContent;

		/// <summary>
		/// Decodes the asset bytes in LoadRules. It is ASCII unless the overload with an encoding
		/// parameter replaces it.
		/// </summary>
		public Encoding encoding = System.Text.Encoding.ASCII;

		string title = string.Empty;
		string rules = string.Empty;
		string[] buttons = null;

		public static void Show(string title, string rules, string[] buttons, UnityEngine.Events.UnityAction<int> callback)
		{
			RulesDialog dialog = UIElementList.CreateElement<RulesDialog>();
			if (dialog != null)
			{
				dialog.title = title;
				dialog.rules = rules;
				dialog.callbackResponse = callback;
				dialog.buttons = buttons;
				dialog.Show();
			}
		}

		/// <summary>
		/// Sets encoding before calling Show so that LoadRules decodes with the caller's encoding.
		/// </summary>
		public static void Show(string title, string rules, Encoding encoding, string[] buttons, UnityEngine.Events.UnityAction<int> callback)
		{
			RulesDialog dialog = UIElementList.CreateElement<RulesDialog>();
			if (dialog != null)
			{
				dialog.encoding = encoding;
				dialog.title = title;
				dialog.rules = rules;
				dialog.callbackResponse = callback;
				dialog.buttons = buttons;
				dialog.Show();
			}
		}

		protected override void HideDialog()
		{
			animator.SetBool("Visible", false);
		}

		public void Close()
		{
			// -1 is the response for a close that chose no button.
			SendResponse(-1);
		}

		protected override void Initialize()
		{
			textTitle.text = title;
			LoadRules();
			CreateButtons();
			// Forces a layout pass so the newly added children have their sizes now.
			Canvas.ForceUpdateCanvases();
		}

		void CreateButtons()
		{
			// There are only three actions, so no more than three buttons can get a handler; the
			// button at index i sends i.
			UnityAction[] actionlist = new UnityAction[]
			{
				() => { SendResponse(0); }, () => { SendResponse(1); }, () => { SendResponse(2); } 
			};

			// Five labels give three buttons; two labels give two.
			int count = (buttons.Length > 3) ? 3 : buttons.Length;
			for (int i=0; i<count; i++)
			{
				ChooseBoxButton button = Instantiate(buttonPrefab);
				button.Text = buttons[i];
				Button actionButton = button.GetComponent<Button>();
				// Clears any listeners from the prefab. The index response is added before Close,
				// so it is sent first and -1 follows.
				actionButton.onClick.RemoveAllListeners();
				actionButton.onClick.AddListener(actionlist[i]);
				actionButton.onClick.AddListener(Close);
				button.transform.SetParent(ButtonContent, false);
			}
		}

		void LoadRules()
		{
			// rules is a Resources path, not the rules text. If no asset loads, nothing is added.
			TextAsset file = Resources.Load<TextAsset>(rules);
			if (file != null)
			{
				// The colour stays in effect for every later line until the next [COLOR] line.
				Color color = Color.white;
				using (MemoryStream stream = new MemoryStream(file.bytes))
				{
					using (StreamReader reader = new StreamReader(stream, encoding))
					{
						string line = null;
						// Until a type marker appears, type is -1, and content lines are dropped.
						int type = -1;
						while ((line = reader.ReadLine()) != null)
						{
							// Every line starting with '[' is a directive and is never shown.
							// Unknown directives are ignored, and [SEPARATOR] leaves the current
							// type unchanged.
							if (line.StartsWith("["))
							{
								if (line == "[SEPARATOR]")
								{
									AddSeparator();
								}

								if (line == "[TITLE]")
								{
									type = 1;
								}

								if (line == "[TEXT]")
								{
									type = 2;
								}

								if (line == "[STITLE]")
								{
									type = 3;
								}

								if (line == "[STEXT]")
								{
									type = 4;
								}

								if (line.StartsWith("[COLOR]"))
								{
									// "[COLOR]255,128,0,255" splits into four parts and gives (1,
									// 0.502, 0, 1). Any other part count is ignored, and a
									// non-integer part makes int.Parse throw.
									line = line.Replace("[COLOR]", string.Empty);
									string[] data = line.Split(',');
									if (data.Length == 4)
									{
										int r = int.Parse(data[0]);
										int g = int.Parse(data[1]);
										int b = int.Parse(data[2]);
										int a = int.Parse(data[3]);
										color = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, (float)a / 255f);
									}
								}
							}
							else
							{
								// Each content line becomes its own item, added in file order.
								switch (type)
								{
									case 1:
										AddTitle(line, color);
										break;
									case 2:
										AddText(line, color);
										break;
									case 3:
										AddSectionTitle(line, color);
										break;
									case 4:
										AddSectionText(line, color);
										break;
								}
							}
						}
					}
				}
            }
		}

		void AddTitle(string text, Color color)
		{
			// The four Add methods differ only in which prefab they copy.
			UIText item = Instantiate(titleItem);
			item.text = text;
			item.color = color;
			item.transform.SetParent(ContentPanel, false);
		}

		void AddText(string text, Color color)
		{
			UIText item = Instantiate(textItem);
			item.text = text;
			item.color = color;
			item.transform.SetParent(ContentPanel, false);
		}

		void AddSectionTitle(string text, Color color)
		{
			UIText item = Instantiate(sectionTitleItem);
			item.text = text;
			item.color = color;
			item.transform.SetParent(ContentPanel, false);
		}

		void AddSectionText(string text, Color color)
		{
			UIText item = Instantiate(sectionTextItem);
			item.text = text;
			item.color = color;
			item.transform.SetParent(ContentPanel, false);
		}

		void AddSeparator()
		{
			GameObject item = Instantiate(separator);
			item.transform.SetParent(ContentPanel, false);
		}
	}
}
