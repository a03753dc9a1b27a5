/*
 * Plain record of one saved game: its id, date, seed, play time, challenge flag, and move, undo
 * and score counts.
 */
using System;

namespace CardGameSystem {
    public class SaveGameData {
        public string GameId = string.Empty;

        public DateTime Date;

        public int Seed = -1;

        public TimeSpan GameTime = TimeSpan.Zero;

        public bool Challenge;

        public int MoveCount;

        public int UndoCount;

        public int Scores;
    }
}
