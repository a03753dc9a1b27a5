/*
 * Splits a score into decimal digits and hands each one to a Number so each digit animates its own
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem.UI
{
    public class ScoreTable : MonoBehaviour
    {
        int score;

        /// <summary>
        /// numbers[0] holds the ones digit, numbers[1] the tens, and so on.
        /// </summary>
        public List<Number> numbers = new List<Number>();

        public int Score
        {
            get { return score; }
            set { if(value != score) 
                { score = value; UpdateNumbers(); }
             }
        }

        private void UpdateNumbers()
        {
            int s = score;
            // Score 305 with four digits gives 5, 0, 3, 0; digits beyond the list's count are
            // dropped, so 12345 on four digits shows 2345.
            for(int i = 0;i < numbers.Count;i++)
            {
                numbers[i].Value = (int)(s % 10);
                s = s /10;
            }
        }

        private void Start()
        {
            Score = 0;
        }

        public void AddScore(int score)
        {
            Score += score;
        }
    }
}
