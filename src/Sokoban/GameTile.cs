/*
 * One cell of the board grid, holding its type (Empty is an alias of Floor), any barrel on it, and
 * neighbour links indexed Up 0, Right 1, Down 2, Left 3. Sprite and colour pass straight to the
 * Image cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sokoban
{
	public class GameTile : MonoBehaviour
	{
		
	    public enum Type
		{
			Floor = 0,
			Empty = Floor,
			Wall = 1,
			Target = 2
		};

		public const int Up = 0;
		public const int Right = 1;
		public const int Down = 2;
		public const int Left = 3;
		
		public Type type;
		private Image image;
		public Barrel barrel;
		public GameTile[] nodes = new GameTile[4];

		public Sprite sprite {
			get {
				return image.sprite;
			}
			set {
				image.sprite = value;
			}
		}

		public Color color {
			get {
				return image.color;
			}
			set {
				image.color = value;
			}
		}

		private void Awake ()
		{
			image = GetComponent<Image> ();
		}
	}

}
