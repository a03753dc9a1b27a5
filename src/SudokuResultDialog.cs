/*
 * A modal dialog that shows a title and two labelled values, used here for time and score after a
 * solve. Show creates the element, stores the texts and callback, and displays it; Initialize
 * copies the stored texts into the TextMeshPro fields.
 */
using I2.Loc;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using CyveTix.Game;
using CyveTix.Game.UI;

public class SudokuResultDialog : UIModalDialog
{
    public static int Width = 400;
    public static int Height = 300;

    private string RValue;
    private string LValue;
    private string Title;
    private string LTitle;
    private string RTitle;

    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textLValue;
    public TextMeshProUGUI textRValue;
    public TextMeshProUGUI textLTitle;
    public TextMeshProUGUI textRTitle;

    public static SudokuResultDialog Show(
        string title,
        string lTitle,
        string lValue,
        string rTitle,
        string rValue,
        UnityAction<int> callback)
    {
        // When no element is created, this returns null, nothing is shown and the callback never
        // fires.
        SudokuResultDialog dialog = UIElementList.CreateElement<SudokuResultDialog>();

        if(dialog  != null)
        {
            dialog.Title = title;
            dialog.RTitle = rTitle;
            dialog.RValue = rValue;
            dialog.LTitle = lTitle;
            dialog.LValue = lValue;

            dialog.callbackResponse = callback;

            dialog.Show();
        }

        return dialog;
    }

    protected override void Initialize()
    {
        textTitle.text = Title;
        textLValue.text = LValue;
        textRValue.text = RValue;
        textRTitle.text = RTitle;
        textLTitle.text = LTitle;
    }

    protected override void HideDialog()
    {
        // Hiding only clears the animator's Visible flag.
        animator.SetBool("Visible", false);
    }
}
