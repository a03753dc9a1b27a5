/*
 * Wires a board cell's button to report its index to SudokuTable.Instance.BoxInside when clicked.
 * Each frame it keeps lockObject shown exactly while isLocked is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableBox : MonoBehaviour
{
    public int colorId;
    public bool isLocked;

    public GameObject lockObject;
    public ColorMarks colorMarks;

    public void Setup(int index)
    {
        Button button = GetComponent<Button>();
        // The lambda captures index, so each cell reports its own. Each call adds another
        // listener, so calling Setup twice reports every click twice.
        button.onClick.AddListener(() => {
            SudokuTable.Instance.BoxInside(index);
        });
    }

    private void Update()
    {
        // Without a lockObject there is nothing to toggle.
        if(lockObject == null)
        {
            return;
        }

        if(isLocked)
        {
            // SetActive is called only when the state differs, not every frame.
            if(!lockObject.activeSelf)
            {
                lockObject.SetActive(true);
            }
        }
        else
        {
            if(lockObject.activeSelf)
            {
                lockObject.SetActive(false);
            }
        }
    }
}
