/*
 * Animates a face: whenever isHide is set, it shrinks at 2 per second to zero, flips between a
 * happy and a thinking look, then grows back to full size. Awake starts it happy at scale zero and
 * hides it, so the first frame switches it to thinking.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

namespace Sokoban
{
	public class Smiley : MonoBehaviour
	{
		
		private Vector3 scale;

		public GameObject face;

		public GameObject part;

		public ParticleSystem effect;

		public bool isHide;

		public bool isHappy;

		public List<Sprite> faceList = new List<Sprite>();
		public List<Sprite> partList = new List<Sprite>();

		private float angle = 0;

		public float move = 0;

		private float timer = 0;

		
		private int counter = 0;

		void Awake ()
		{
			scale = Vector3.zero;
			face.transform.localScale = scale;
			part.transform.localScale = scale;
			isHappy = true;
			ChangeHappy ();
		}

		public void ChangeHappy ()
		{
			isHide = true;
		}

		/// <summary>
		/// Happy shows faceList[2], stops the particle effect and shows part; thinking plays the
		/// effect and hides part.
		/// </summary>
		private void SetHappy ()
		{
			isHappy = true;
			isHide = false;
			effect.Stop ();
			part.SetActive (true);
			counter = 2;
			face.GetComponent< SpriteRenderer > ().sprite = faceList [counter];
		}

		private void SetThink ()
		{
			isHappy = false;
			isHide = false;
			effect.Play ();
			counter = 0;
			face.GetComponent< SpriteRenderer > ().sprite = faceList [counter];
			part.SetActive (false);
		}

		void Update ()
		{
			if (isHide) {
				scale.x -= Time.deltaTime * 2.0f;	
				if (scale.x < 0) {
					scale.x = 0;
					if (isHappy) {
						SetThink ();
					} else {
						SetHappy ();
					}
				}
				scale.y = scale.x;
			} else {
				scale.x += Time.deltaTime * 2.0f;
				if (scale.x > 1) {
					scale.x = 1;
				}		
				scale.y = scale.x;
			}
			face.transform.localScale = scale;
			part.transform.localScale = scale;

			if (!isHappy) {
				timer -= Time.deltaTime;
				if (timer < 0) {
					// With integer arguments Random.Range excludes the maximum, so while thinking
					// the face alternates between faceList[0] and [1] every 3, 4 or 5 seconds.
					timer = UnityEngine.Random.Range (3, 6);
					counter ++;
					counter %= 2;
					face.GetComponent< SpriteRenderer > ().sprite = faceList [counter];
				}
			}
		}
	}

}
