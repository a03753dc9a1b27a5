/*
 * Leaves challenge mode: clears the global challenge flag, plays a click and loads the scene named
 * by homeScene, "SelectGame" by default.
 */
using CardGameDef;
using CyveTix.Game.UI;
using UnityEngine;

namespace CardGameSystem
{
    public class ChallengePanel : MonoBehaviour
    {
        public string homeScene = "SelectGame";

        public void Close()
        {
            GameManager.IsChallengeMode = false;
            SoundPlayer.PlaySound(GameSound.Click);
            UIScene.LoadScene(homeScene);
        }
    }
}
