/*
 * A pushable barrel on the Sokoban grid that Ball.Go starts and that moves on its own timer at
 * GameController.MoveSpeed. On arrival it moves its tile reference from the old tile to the new
 * one, takes TargetColor on a Target tile and shows the ball's face 1 for one second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sokoban
{
    public class Barrel : MonoBehaviour
    {
        public GameTile current;
        GameTile target;

        public Color TargetColor;

        /// <summary>
        /// Normalized move time (0-1).
        /// </summary>
        float move;

        public bool IsBusy { get { return move != 0; } }
        Image image;

        void Awake()
        {
            image = GetComponent<Image>();
        }

        public bool CanGo(int dir)
        {
            if (move > 0)
                return false;

            var node = current.nodes[dir];
            if (node == null)
                return false;

            // A barrel cannot enter a tile of any other type or a tile that already holds a
            // barrel, so only one barrel can be pushed at a time.
            return ((node.type == GameTile.Type.Empty) || (node.type == GameTile.Type.Target)) && (node.barrel == null);
        }

        public void Go(int dir)
        {
            if (!CanGo(dir))
                return;

            target = current.nodes[dir];
        }

        void Update()
        {
            if (target != null)
            {
                move = Mathf.Clamp01(move + Time.deltaTime * GameController.Instance.MoveSpeed);

                transform.position = Vector3.Lerp(current.transform.position, target.transform.position, move);

                if (move >= 1)
                {
                    move = 0;
                    // The old tile points at this barrel until the step ends; only then do both
                    // tiles' references change.
                    current.barrel = null;
                    target.barrel = this;
                    current = target;
                    target = null;
                    image.color = (current.type == GameTile.Type.Target) ? TargetColor : Color.white;

                    if (current.type == GameTile.Type.Target) Ball.Instance.SetFaceAndTime(1, 1.0f);
                }
            }
            // Once the mode is Done, the barrel spins at 90 degrees per second.
            if (GameController.Instance.mode == GameMode.Done) transform.Rotate(0, 0, 90 * Time.deltaTime);
        }
    }
}
