/*
 * Gives code typed access to translated strings: each static property passes one fixed term key to
 * Get, which forwards it with the remaining default arguments to
 * LocalizationManager.GetTranslation and returns that result. Nothing is cached, so every property
 * read calls GetTranslation again. Keys are mostly the property name with underscores turned back
 * into spaces, while the nested Errors class writes an "Errors/" prefix into its keys. Renaming a
 * property leaves the lookup unchanged; editing a quoted string changes which term is read.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// Every parameter after Term has a default, so the one-argument calls below get FixForRTL
		/// true, maxLineLengthForRTL 0, ignoreRTLnumbers true, applyParameters false, no parameter
		/// root and no language override.
		/// </summary>
		public static string Get( string Term, bool FixForRTL=true, int maxLineLengthForRTL=0, bool ignoreRTLnumbers=true, bool applyParameters=false, UnityEngine.GameObject localParametersRoot=null, string overrideLanguage=null )
		{
			// Pass-through: arguments keep their order and the result is returned unchanged, so
			// what happens on a null or unknown term is whatever GetTranslation does.
			return LocalizationManager.GetTranslation( Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage );
		}

        /// <summary>
        /// Groups error terms; the class name adds nothing to the key, so the "Errors/" prefix has
        /// to be written into each string.
        /// </summary>
        public static class Errors
        {
            /// <summary>
            /// Here the key keeps underscores after the prefix, while the next entry uses spaces;
            /// the property name alone doesn't show which form a key uses.
            /// </summary>
            public static string CANT_LOAD_EMPTY_SLOT      { get { return Get ("Errors/CANT_LOAD_EMPTY_SLOT");}}
            public static string GAME_IS_ALREADY_SAVED     { get { return Get ("Errors/GAME IS ALREADY SAVED");}}
        }

        /// <summary>
        /// In every entry from here on, keys carry no category prefix and the property name equals
        /// its key with spaces replaced by underscores.
        /// </summary>
        public static string EASY { get { return Get ("EASY");}}
        public static string HARD { get { return Get ("HARD");}}
        public static string MEDIUM { get { return Get ("MEDIUM");}}
        public static string DIFFICULTY_LEVEL { get { return Get ("DIFFICULTY LEVEL");}}
        public static string CANCEL { get { return Get ("CANCEL");}}
        public static string SCORE { get { return Get ("SCORE");}}
        public static string SOLVE { get { return Get ("SOLVE");}}
        public static string SOLVED { get { return Get ("SOLVED");}}
        public static string TIME { get { return Get ("TIME");}}
        public static string NOT_SOLVED { get { return Get ("NOT SOLVED");}}
        public static string RESUME_GAME { get { return Get ("RESUME GAME");}}
        public static string ABORT_GAME { get { return Get ("ABORT GAME");}}
        public static string CONTINUE_LATER { get { return Get ("CONTINUE LATER");}}
        public static string NEW_GAME { get { return Get ("NEW GAME");}}
        public static string SAME_DEAL { get { return Get ("SAME DEAL");}}
        public static string THIS_GAME_MARKED_AS_LOSS { get { return Get ("THIS GAME MARKED AS LOSS");}}
        public static string GAME_ABORTED_NOTIFY { get { return Get ("GAME ABORTED NOTIFY");}}
        /// <summary>
        /// Every caller of OK reads this same term, so changing its translation changes each place
        /// that shows it.
        /// </summary>
        public static string OK { get { return Get ("OK");}}
        public static string GAME_PAUSED { get { return Get ("GAME PAUSED");}}
        public static string RESTART_GAME { get { return Get ("RESTART GAME");}}
        public static string RESTART_LEVEL { get { return Get ("RESTART LEVEL");}}
        public static string SAVE_GAME { get { return Get ("SAVE GAME");}}
        public static string SAVE_ERROR { get { return Get ("SAVE ERROR");}}
        public static string SELECT_GAME { get { return Get ("SELECT GAME");}}
        public static string PLAY { get { return Get ("PLAY");}}
        public static string LOAD_GAME { get { return Get ("LOAD GAME");}}
        public static string LOADING_ERROR { get { return Get ("LOADING ERROR");}}
        public static string DEMO_ENDED { get { return Get ("DEMO ENDED");}}
        public static string ABORT_CHALLENGE { get { return Get ("ABORT CHALLENGE");}}
        /// <summary>
        /// BECOME_PREMIUM and BECOME_PREMIUM_USER pass different keys and are separate lookups.
        /// </summary>
        public static string BECOME_PREMIUM { get { return Get ("BECOME PREMIUM");}}
        public static string NOT_ANY_MOVES { get { return Get ("NOT ANY MOVES");}}
        public static string PLAY_MORE { get { return Get ("PLAY MORE");}}
        public static string RESUME_CHALLENGE { get { return Get ("RESUME CHALLENGE");}}
        public static string DAILY_CHALLENGE_NOT_FINISHED { get { return Get ("DAILY CHALLENGE NOT FINISHED");}}
        public static string DAILY_CHALLENGE { get { return Get ("DAILY CHALLENGE");}}
        public static string BUY { get { return Get ("BUY");}}
        public static string CLOSE { get { return Get ("CLOSE");}}
        public static string ONLY_WATCHED_REWARDED { get { return Get ("ONLY WATCHED REWARDED");}}
        public static string PLAY_TRIAL { get { return Get ("PLAY TRIAL");}}
        public static string PURCHASE { get { return Get ("PURCHASE");}}
        public static string TRIAL_ENDED { get { return Get ("TRIAL ENDED");}}
        public static string UNLOCK_CHALLENCE { get { return Get ("UNLOCK CHALLENCE");}}
        public static string WATCH_A_VIDEO { get { return Get ("WATCH A VIDEO");}}
        public static string CHOOSE_PROFILE { get { return Get ("CHOOSE PROFILE");}}
        /// <summary>
        /// Mixed-case keys such as this one are passed exactly as written, and the property name
        /// keeps the key's casing.
        /// </summary>
        public static string Statistic { get { return Get ("Statistic");}}
        public static string GAME_TOTAL { get { return Get ("GAME TOTAL");}}
        public static string WATCH_DEMO { get { return Get ("WATCH DEMO");}}
        public static string Congratulation { get { return Get ("Congratulation");}}
        /// <summary>
        /// Weekday terms: seven properties, one per day, not in calendar order, with Thursday
        /// placed after the months.
        /// </summary>
        public static string Monday { get { return Get ("Monday");}}
        public static string Saturday { get { return Get ("Saturday");}}
        public static string Sunday { get { return Get ("Sunday");}}
        public static string Tuesday { get { return Get ("Tuesday");}}
        public static string Wednesday { get { return Get ("Wednesday");}}
        public static string Friday { get { return Get ("Friday");}}
        /// <summary>
        /// Month terms: twelve properties, one per month, in alphabetical order.
        /// </summary>
        public static string April { get { return Get ("April");}}
        public static string August { get { return Get ("August");}}
        public static string December { get { return Get ("December");}}
        public static string February { get { return Get ("February");}}
        public static string January { get { return Get ("January");}}
        public static string July { get { return Get ("July");}}
        public static string June { get { return Get ("June");}}
        public static string March { get { return Get ("March");}}
        public static string May { get { return Get ("May");}}
        public static string November { get { return Get ("November");}}
        public static string October { get { return Get ("October");}}
        public static string Septemper { get { return Get ("Septemper");}}
        public static string Thursday { get { return Get ("Thursday");}}
        public static string UNSOLVED { get { return Get ("UNSOLVED");}}
        /// <summary>
        /// COINS, GAMES and ITEMS have mixed-case twins below (Coins, Games, Items) that pass
        /// different key strings to Get.
        /// </summary>
        public static string COINS { get { return Get ("COINS");}}
        public static string GAMES { get { return Get ("GAMES");}}
        public static string ITEMS { get { return Get ("ITEMS");}}
        public static string All { get { return Get ("All");}}
        public static string Currency { get { return Get ("Currency");}}
        public static string Money { get { return Get ("Money");}}
        public static string CHANGE_GAME { get { return Get ("CHANGE GAME");}}
        public static string OVERRITE { get { return Get ("OVERRITE");}}
        /// <summary>
        /// Mixed-case counterpart of GAMES; use the property whose key matches the term that holds
        /// the wanted text.
        /// </summary>
        public static string Games { get { return Get ("Games");}}
        public static string Items { get { return Get ("Items");}}
        public static string Coins { get { return Get ("Coins");}}
        public static string ONLY { get { return Get ("ONLY");}}
        public static string REWARD_ERROR { get { return Get ("REWARD ERROR");}}
        public static string NO_REWARD_VIDEOS { get { return Get ("NO REWARD VIDEOS");}}
        public static string BECOME_PREMIUM_USER { get { return Get ("BECOME PREMIUM USER");}}
        public static string USE_TODAY_FOR_FREE { get { return Get ("USE TODAY FOR FREE");}}
        /// <summary>
        /// Sentence-style keys: a whole phrase is the term, so the text is looked up by that phrase
        /// rather than by a short code.
        /// </summary>
        public static string Game_is_aborted { get { return Get ("Game is aborted");}}
        public static string Game_is_saved { get { return Get ("Game is saved");}}
        public static string New_deal_is_ready { get { return Get ("New deal is ready");}}
        public static string Restartded_game_with_same_deal { get { return Get ("Restartded game with same deal");}}
        public static string Wait_a_moment { get { return Get ("Wait a moment");}}
        public static string Load_game_message { get { return Get ("Load game message");}}
        public static string NO { get { return Get ("NO");}}
        public static string YES { get { return Get ("YES");}}
        public static string RENAME_PLAYER { get { return Get ("RENAME PLAYER");}}
        public static string OPTIONS { get { return Get ("OPTIONS");}}
        public static string SWITCH_PLAYER { get { return Get ("SWITCH PLAYER");}}
        public static string SIGN_UP { get { return Get ("SIGN UP");}}
        public static string MOVES { get { return Get ("MOVES");}}
        /// <summary>
        /// To apply parameters or a language override, call Get directly with those arguments;
        /// every property here uses the defaults.
        /// </summary>
        public static string Great_work_levels_start { get { return Get ("Great work levels start");}}
        public static string RESULT { get { return Get ("RESULT");}}
        public static string LEVEL { get { return Get ("LEVEL");}}
        public static string ALREADY_SOLVED_WORD { get { return Get ("ALREADY SOLVED WORD");}}
        public static string USER_STATISTICS { get { return Get ("USER STATISTICS");}}
        public static string SELECK_BACKGROUND_THEME { get { return Get ("SELECK BACKGROUND THEME");}}
        public static string SELECT_CARD_B_THEME { get { return Get ("SELECT CARD B THEME");}}
        public static string SELECT_CARD_F_THEME { get { return Get ("SELECT CARD F THEME");}}
        public static string ACHIEVEMENTS { get { return Get ("ACHIEVEMENTS");}}
        public static string GAME_INFO { get { return Get ("GAME INFO");}}
        public static string LEADERBOARDS { get { return Get ("LEADERBOARDS");}}
        public static string LOCK_CARDS { get { return Get ("LOCK CARDS");}}
        public static string NO_WINS { get { return Get ("NO WINS");}}
        public static string WINS_NOTIFY { get { return Get ("WINS NOTIFY");}}
        public static string Not_enough_coins { get { return Get ("Not enough coins");}}
        public static string Loser { get { return Get ("Loser");}}
        public static string PLAYER { get { return Get ("PLAYER");}}
        /// <summary>
        /// Winner, Loser and Draw are separate single-word terms, each read through its own
        /// property.
        /// </summary>
        public static string Winner { get { return Get ("Winner");}}
        public static string Draw { get { return Get ("Draw");}}
        public static string Privacy_Policy { get { return Get ("Privacy Policy");}}
        public static string Privacy_Short { get { return Get ("Privacy Short");}}
        public static string Read_More { get { return Get ("Read More");}}
        /// <summary>
        /// A new term is added as another read-only property in this same one-line form, with its
        /// key passed to Get.
        /// </summary>
        public static string More_Coins { get { return Get ("More Coins");}}
    }
}
