using UnityEngine;
using UnityEngine.UI;
using CyveTix.Game.UI;

// Shadow that follows a block.
public class ColorLineBlockShadow : MonoBehaviour
{
	public ColorLineBlock parentObject;
	private RectTransform rt;

	void Awake()
	{
		rt = GetComponent<RectTransform>();
	}

	void Update()
	{
		// Force detroy of shadow when parent object is destroyed.
		if (parentObject == null)
		{
			Destroy(gameObject);
			return;
		}

		Vector3 position = parentObject.GetComponent<RectTransform>().localPosition;

		Vector3 angles = parentObject.transform.localEulerAngles;
		Vector3 local = parentObject.transform.localScale;
		
		transform.localEulerAngles = angles;
		transform.localScale = local;

		position.x += 4.0f;
		position.y -= 4.0f;

		rt.localPosition = position;
	}
}
