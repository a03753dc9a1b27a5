/*
 * Moves the Sokoban player one tile at a time between GameTile nodes and pushes a barrel ahead of
 * it. Go checks the neighbour in nodes[dir], starts that tile's barrel moving in the same
 * direction, and sets target. Update then interpolates from current to target, adds a point for
 * each finished step and sets the face sprite back after its timer runs out. Barrel uses the
 * static Instance to change the face.
 */
using UnityEngine;
using UnityEngine.UI;
using CardGameSystem;

namespace Sokoban
{
    public class Ball : MonoBehaviour
    {
        public static Ball Instance { get; private set; }

        public GameTile current;
        public GameTile target;

        /// <summary>
        /// Normalized move time (0-1).
        /// </summary>
        public float move;

        /// <summary>
        /// True only in the middle of a step; move goes back to 0 on arrival.
        /// </summary>
        public bool IsBusy { get { return move != 0; } }

        AudioSource audioS;
        Image image;

        public Sprite[] faces;
        /// <summary>
        /// Face 0 is the resting face; any other face stays for faceTime seconds.
        /// </summary>
        int faceIndex;
        float faceTime;

        void Awake()
        {
            Instance = this;
            audioS = GetComponent<AudioSource>();
            image = GetComponent<Image>();
        }

        void PlaySound()
        {
            if (!audioS.isPlaying)
                audioS.Play();
        }

        public void StopSound(bool forced = false)
        {
            // Stops only when no step is pending, unless forced.
            if ((target == null && audioS.isPlaying) || forced)
                audioS.Stop();
        }

        public void SetFaceAndTime(int index, float time)
        {
            faceIndex = index;
            faceTime = time;
            image.sprite = faces[index];
        }

        public void SetTile(GameTile curr)
        {
            current = curr;
            target = null;
        }

        bool CanGo(int dir)
        {
            // No new step can start while one is still running.
            if (move > 0)
                return false;

            var node = current.nodes[dir];
            if (node == null)
                return false;

            // Only Empty or Target tiles can be entered, and a barrel there must itself be able to
            // move in the same direction.
            if ((node.type == GameTile.Type.Empty) || (node.type == GameTile.Type.Target))
            {
                if (node.barrel != null)
                {
                    return node.barrel.CanGo(dir);
                }

                return true;
            }

            return false;
        }

        public void Go(int dir)
        {
            if (CanGo(dir))
            {
                PlaySound();

                target = current.nodes[dir];
                if (target.barrel != null)
                {
                    target.barrel.Go(dir);
                }
            }
            else
            {
                StopSound();
            }
        }

        void Update()
        {
            if (faceIndex != 0)
            {
                faceTime -= Time.deltaTime;
                if (faceTime <= 0)
                {
                    SetFaceAndTime(0, 0);
                }
            }

            if (target != null)
            {
                // A step takes 1/MoveSpeed seconds; a MoveSpeed of 4 gives 0.25 s.
                move = Mathf.Clamp01(move + Time.deltaTime * GameController.Instance.MoveSpeed);

                transform.position = Vector3.Lerp(current.transform.position, target.transform.position, move);

                if (move >= 1)
                {
                    // Each finished step adds one point to the score.
                    GameStateManager.Instance.Scores += 1;
                    move = 0;
                    current = target;
                    target = null;
                }
            }
        }
    }
}
