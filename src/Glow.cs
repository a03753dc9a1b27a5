/*
 * Component with empty Start and Update methods.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
