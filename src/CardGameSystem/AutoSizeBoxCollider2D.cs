/*
 * Sets this object's BoxCollider2D size to its RectTransform's rect size once in Awake, so later
 * rect changes are not followed.
 */
using UnityEngine;

namespace CardGameSystem
{
	/// <summary>
	/// rectと同じサイズに設定する
	/// 2Dボックス向け
	/// </summary>
	public class AutoSizeBoxCollider2D : MonoBehaviour
	{
        private void Awake()
		{
			RectTransform rt = GetComponent<RectTransform>();
			BoxCollider2D box = GetComponent<BoxCollider2D>();

			box.size = rt.rect.size;
		}
	}
}
