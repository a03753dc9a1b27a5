/*
 * Records player actions as short tagged text commands and replays them later by driving the game
 * as if the player had acted. While State is Record, the public hooks append entries such as
 * "[D]deck", "[C]card" or "[W]seconds" to commands. SaveGame writes these entries after three
 * settings lines, and LoadGame or LoadGameR read that layout back after Reset. While State is
 * Play, PlayGame runs every frame: it copies commands into playlist up to the next wait entry,
 * then in later frames runs playlist entries through HandleCommand, whose commandWait value paces
 * the run.
 */
namespace CardGameSystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using Sirenix.OdinInspector;
    using ZalveTia;

    public class AutoPlayControl
    {
        private static AutoPlayControl instance = null;

        /// <summary>
        /// Created on first access; recording and replay both go through this one shared object.
        /// </summary>
        public static AutoPlayControl Instance
        {
            get
            {
                if ( instance == null )
                {
                    instance = new AutoPlayControl ();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set from the first line of a loaded game file. Saving writes GameStateManager's seed,
        /// not this value.
        /// </summary>
        public int Seed { get; set; }
        /// <summary>
        /// DealerMin and DealerMax come from the second and third lines of a loaded game file.
        /// </summary>
        public int DealerMin { get; set; }
        public int DealerMax { get; set; }
        /// <summary>
        /// Record enables the recording hooks, Play enables PlayGame, and Ended makes IsEnded true
        /// at once.
        /// </summary>
        public AutoPlayState State { get; set; }
        public SolitaireControl Controller { get; set; }

        /// <summary>
        /// After a refill the playlist ends with its wait entry, so this stays true until PlayGame
        /// has drained the playlist down to and including that entry.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Busy only while the last queued playlist entry is a wait ("[W]...").
                return playlist.Count > 0 && playlist[playlist.Count - 1].StartsWith ( "[W]" );
            }
        }

        public bool IsEnded
        {
            get
            {
                // True once every command has been moved to playlist and run, or when State is set
                // to Ended.
                return ( commandIndex >= commands.Count && playlist.Count == 0 ) || State == AutoPlayState.Ended;
            }
        }

        /// <summary>
        /// Index of the next entry in commands that PlayGame will copy into playlist.
        /// </summary>
        private int commandIndex = 0;
        /// <summary>
        /// Seconds left before PlayGame acts again. It starts at 1, so the first replay step comes
        /// one second after Play begins.
        /// </summary>
        private float commandWait = 1f;

        /// <summary>
        /// The whole recorded or loaded script, one tagged string per step.
        /// </summary>
        private List<string> commands = new List<string> ();
        /// <summary>
        /// The slice of commands being run now; a refill stops right after a wait entry.
        /// </summary>
        private List<string> playlist = new List<string> ();

        public void Reset ()
        {
            // Also restores the one-second start delay, so a new replay begins just like a fresh
            // object.
            commandIndex = 0;
            commandWait = 1f;
            commands.Clear ();
            playlist.Clear ();
        }

        // Record functions

        public void TouchedDeck ( Deck deck )
        {
            if ( State == AutoPlayState.Record )
            {
                // "[D]" plus the id from DeckManager.GetDeckId; replay resolves it with
                // DeckManager.GetDeck.
                commands.Add ( "[D]" + DeckManager.GetDeckId ( deck ) );
                Debug.Log ( "Command: " + commands[commands.Count - 1] );
            }
        }

        public void DealCards ()
        {
            if ( State == AutoPlayState.Record )
            {
                // A deal is always followed by a two-second pause, which gives the deal time to
                // play out before the next step.
                commands.Add ( "[S]" );
                commands.Add ( "[W]2" );
                Debug.Log ( "Command: [S]" );
                Debug.Log ( "Command: [W]2" );
            }
        }

        public void DealMoreCards ( Deck deck )
        {
            if ( State == AutoPlayState.Record )
            {
                // Lowercase "[s]" is a different tag from "[S]" because StartsWith compares
                // case-sensitively; it stores deck.Id.
                commands.Add ( "[s]" + deck.Id );
                commands.Add ( "[W]1" );
                Debug.Log ( "Command: [s]" );
                Debug.Log ( "Command: [W]2" );
            }
        }

        public void TouchedCard ( Card card )
        {
            if ( State == AutoPlayState.Record )
            {
                // "[C]" plus the card id, later resolved through CardManager.Get.
                commands.Add ( "[C]" + card.cardId.ToString () );
                Debug.Log ( "Command: " + commands[commands.Count - 1] );
            }
        }

        public void RestoreCards ()
        {
            if ( State == AutoPlayState.Record )
            {
                commands.Add ( "[R]" );
            }
        }

        public void MoveEnd ()
        {
            if ( State == AutoPlayState.Record )
            {
                // A bare "[W]" has no number, so replay treats it as a one-second pause.
                commands.Add ( "[W]" );
            }
        }

        public void AddHelpMessage ()
        {
            if ( State == AutoPlayState.Record )
            {
                // Replay shows whatever text follows the tag as a notice.
                commands.Add ( "[T]" );
            }
        }

        private string GameFileName
        {
            get
            {
                // For example, game mode id 3 gives "HG_3.txt".
                return "HG_" + CardGameSetup.Setup.GameModeId + ".txt";
            }
        }

        private void LoadGameAction ( Stream stream )
        {
            // Expects seed, dealer minimum and dealer maximum on the first three lines, then one
            // command per line. Entries are appended to commands, so callers Reset first.
            using ( StreamReader textsin = new StreamReader ( stream ) )
            {
                // Load settings

                Seed = int.Parse ( textsin.ReadLine () );
                DealerMin = int.Parse ( textsin.ReadLine () );
                DealerMax = int.Parse ( textsin.ReadLine () );

                // Load commands

                while ( !textsin.EndOfStream )
                {
                    string command = textsin.ReadLine ();
                    // Blank lines are skipped, so trailing newlines add no empty commands.
                    if ( !string.IsNullOrEmpty ( command ) )
                    {
                        commands.Add ( command );
                    }
                }
            }
        }

        public void LoadGameR ()
        {
            // Reads from persistentDataPath. A missing file is created empty by
            // FileManager.LoadFile, so the first ReadLine returns null and int.Parse throws; that
            // exception is logged here.
            Reset ();
            try
            {
                FileManager.LoadFile ( GameFileName, LoadGameAction );
            }
            catch ( Exception ex )
            {
                Debug.Log ( "AutoPlayControl.LoadGame() - failed for reason: " + ex.Message );
            }
        }

        public void LoadGame ()
        {
            Reset ();
            // Reads the bundled Resources asset instead. Exceptions are not caught here.
            FileManager.LoadAsset ( GameFileName, LoadGameAction );
        }

        private void SaveGameAction ( Stream stream )
        {
            // Writes the layout that LoadGameAction reads, taking the three settings from live
            // game state.
            using ( StreamWriter textsout = new StreamWriter ( stream ) )
            {
                // Save settings

                textsout.WriteLine ( GameStateManager.Instance.Seed );
                textsout.WriteLine ( Dealer.Instance.ShuffleCountMin );
                textsout.WriteLine ( Dealer.Instance.ShuffleCountMax );

                // Save commands

                for ( int i = 0; i < commands.Count; i++ )
                {
                    textsout.WriteLine ( commands[i] );
                }
            }
        }

        public void SaveGame ()
        {
            FileManager.SaveFile ( GameFileName, SaveGameAction );
            foreach(string command in commands)
            {
                Debug.Log ( "Command: " + command );
            }
        }

        // Replay functions

        private void HandleCommand ( string command )
        {
            // Each branch sets commandWait, and PlayGame keeps running queued entries while it
            // stays at or below zero. An unknown tag changes nothing, so the next entry runs at
            // once.
            Debug.Log ( "Handle Command: " + command );
            if ( command.StartsWith ( "[D]" ) )
            {
                commandWait = 0.5f;
                // For example, "[D]12" becomes "12", which parses to deck id 12.
                command = command.Replace ( "[D]", string.Empty );
                int deckid = int.Parse ( command );
                Deck deck = DeckManager.GetDeck ( deckid );
                Debug.Log ( "Touched deck: " + deck.name );
                GameControl.TouchDeck ( deck );
            }
            else if ( command.StartsWith ( "[C]" ) )
            {
                commandWait = 0.5f;
                command = command.Replace ( "[C]", string.Empty );
                int cardid = int.Parse ( command );
                Card card = CardManager.Get ( cardid );
                Debug.Log ( "Touched card: " + card.ToString () );
                GameControl.TouchCard ( card );
            }
            else if ( command.StartsWith ( "[W]" ) )
            {
                int wait = 0;
                command = command.Replace ( "[W]", string.Empty );
                // "[W]2" waits 2 seconds; an empty or non-numeric value waits 1 second.
                if ( int.TryParse ( command, out wait ) )
                {
                    commandWait = wait;
                }
                else
                {
                    commandWait = 1f;
                }
            }
            else if ( command.StartsWith ( "[F]" ) )
            {
                // Runs with no pause and puts a hint mark at the deck's origin, but only when the
                // deck's Draw flag is set.
                commandWait = 0f;
                command = command.Replace ( "[F]", string.Empty );
                int deckid = int.Parse ( command );
                Deck deck = DeckManager.GetDeck ( deckid );
                if ( deck.Draw )
                {
                    HintMark hint = GameManager.Instance.CreateHintMark ( deck.transform );
                    hint.transform.SetParent ( deck.transform );
                    hint.transform.localPosition = Vector3.zero;
                }
            }
            else if ( command.StartsWith ( "[R]" ) )
            {
                commandWait = 0.5f;
                GameControl.RestoreCards ();
            }
            else if ( command.StartsWith ( "[T]" ) )
            {
                commandWait = 0.5f;
                // Drops the three-character tag and shows the rest as a notice for 4 seconds.
                command = command.Substring ( 3 );
                NotifyPanel.Show ( command, NotifyPanel.Position, 4f, null );
            }
            else if ( command.StartsWith ( "[S]" ) )
            {
                // A zero wait lets the entry after the deal, normally its "[W]2", run in the same
                // frame.
                commandWait = 0f;
                Dealer.Instance.DealCards ();
            }
            else if ( command.StartsWith ( "[s]" ) )
            {
                // Replays a click on the deck's IDeckClickHandler, if the deck has one.
                commandWait = 0.8f;
                command = command.Replace ( "[s]", string.Empty );
                int deckid = int.Parse ( command );
                Deck deck = DeckManager.GetDeck ( deckid );
                Debug.Log ( "Click handler deck: " + deck.name );
                if(deck != null)
                {
                    IDeckClickHandler handler = deck.GetComponent<IDeckClickHandler> ();
                    if ( handler != null )
                    {
                        handler.OnClicked ();
                    }
                }
            }
        }

        /// <summary>
        /// Call once per frame. The wait counts down by frame time, and queued commands run until
        /// one sets a positive wait or none is left.
        /// </summary>
        public void PlayGame ()
        {
            if ( State == AutoPlayState.Play )
            {
                // Commands assign commandWait outright, so any time overshot past zero is
                // discarded, not carried over.
                commandWait -= Time.deltaTime;
                if ( commandWait <= 0f )
                {
                    // A refill and a drain never happen in the same frame. The refill frame leaves
                    // commandWait at or below zero, so the next frame drains.
                    if ( playlist.Count > 0 )
                    {
                        // Process playlist
                        while ( commandWait <= 0f && playlist.Count > 0 )
                        {
                            string command = playlist[0];
                            playlist.RemoveAt ( 0 );
                            HandleCommand ( command );
                        }
                    }
                    else
                    {
                        // Example: commands "[C]5", "[W]" are queued together. The next frame runs
                        // "[C]5", which sets a 0.5 second wait, so "[W]" runs half a second later
                        // and sets a further 1 second.
                        while ( commandIndex < commands.Count )
                        {
                            string command = commands[commandIndex++];
                            Debug.Log ( "Add command: " + command );
                            playlist.Add ( command );
                            // Queuing stops after a wait ("[W]...").
                            if ( command.StartsWith ( "[W]" ) )
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
