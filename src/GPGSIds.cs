/// <summary>
/// Holds leaderboard and achievement identifiers as compile-time constants, one per game variant or
/// award, with the name prefix telling which kind each constant is. Being const, each value is
/// copied into every caller at compile time, so a changed value reaches callers only after they are
/// rebuilt.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Variants of one game share a name stem and differ after the double underscore; easy here and
    /// hard at 549 are separate constants with separate values.
    /// </summary>
    public const string leaderboard_aces__kings__easy = "PLACEHOLDER_leaderboard_aces__kings__easy";
    /// <summary>
    /// Members are not grouped or sorted: the Scorpion variants sit at 569, 545 and 547, so find a
    /// variant by its name, not by its position.
    /// </summary>
    public const string leaderboard_scorpion__suit_2 = "PLACEHOLDER_leaderboard_scorpion__suit_2";
    /// <summary>
    /// Yukon has only suit_2 and suit_4 constants in this class, at 578 and here.
    /// </summary>
    public const string leaderboard_yukon__suit_4 = "PLACEHOLDER_leaderboard_yukon__suit_4";
    public const string leaderboard_scorpion__suit_4 = "PLACEHOLDER_leaderboard_scorpion__suit_4";
    /// <summary>
    /// Double Klondike draw_1 pairs with draw_3 at 558, and these are distinct from the plain
    /// Klondike constants at 638 and 639.
    /// </summary>
    public const string leaderboard_double_klondike__draw_1 = "PLACEHOLDER_leaderboard_double_klondike__draw_1";
    public const string leaderboard_aces__kings__hard = "PLACEHOLDER_leaderboard_aces__kings__hard";
    /// <summary>
    /// Achievement constants are mixed in among leaderboards; only the name prefix tells them
    /// apart.
    /// </summary>
    public const string achievement_sharp_swords = "PLACEHOLDER_achievement_sharp_swords";
    /// <summary>
    /// Games with a single constant and no double-underscore suffix have one leaderboard and no
    /// variants.
    /// </summary>
    public const string leaderboard_brigade = "PLACEHOLDER_leaderboard_brigade";
    public const string leaderboard_diplomat = "PLACEHOLDER_leaderboard_diplomat";
    public const string leaderboard_giant = "PLACEHOLDER_leaderboard_giant";
    /// <summary>
    /// Sudoku easy, normal and hard sit at 554, 622 and 566, and the color sudoku set sits at 605,
    /// 621 and 609.
    /// </summary>
    public const string leaderboard_sudoku__easy = "PLACEHOLDER_leaderboard_sudoku__easy";
    public const string leaderboard_alaska__suit_1 = "PLACEHOLDER_leaderboard_alaska__suit_1";
    public const string leaderboard_alaska__suit_2 = "PLACEHOLDER_leaderboard_alaska__suit_2";
    public const string achievement_golden_crown = "PLACEHOLDER_achievement_golden_crown";
    public const string leaderboard_double_klondike__draw_3 = "PLACEHOLDER_leaderboard_double_klondike__draw_3";
    /// <summary>
    /// The Russian variants are spread over 559, 561 and 580.
    /// </summary>
    public const string leaderboard_russian__suit_1 = "PLACEHOLDER_leaderboard_russian__suit_1";
    public const string achievement_kingdoms_medallion = "PLACEHOLDER_achievement_kingdoms_medallion";
    public const string leaderboard_russian__suit_4 = "PLACEHOLDER_leaderboard_russian__suit_4";
    public const string achievement_conquerors_crown = "PLACEHOLDER_achievement_conquerors_crown";
    public const string leaderboard_maria = "PLACEHOLDER_leaderboard_maria";
    public const string achievement_fighters_trophy = "PLACEHOLDER_achievement_fighters_trophy";
    public const string achievement_kings_crown = "PLACEHOLDER_achievement_kings_crown";
    public const string leaderboard_sudoku__hard = "PLACEHOLDER_leaderboard_sudoku__hard";
    public const string leaderboard_pyramid = "PLACEHOLDER_leaderboard_pyramid";
    public const string leaderboard_alaska__suit_4 = "PLACEHOLDER_leaderboard_alaska__suit_4";
    public const string leaderboard_scorpion__suit_1 = "PLACEHOLDER_leaderboard_scorpion__suit_1";
    public const string achievement_kingdoms_crown = "PLACEHOLDER_achievement_kingdoms_crown";
    public const string achievement_magic_swords = "PLACEHOLDER_achievement_magic_swords";
    public const string leaderboard_canfield = "PLACEHOLDER_leaderboard_canfield";
    public const string achievement_kings_pin = "PLACEHOLDER_achievement_kings_pin";
    public const string achievement_queens_crown = "PLACEHOLDER_achievement_queens_crown";
    /// <summary>
    /// Spider suit_1, suit_2 and suit_4 are adjacent here, as are the Baker's Game, Spiderette,
    /// Forty Thieves and Lucas sets.
    /// </summary>
    public const string leaderboard_spider__suit_1 = "PLACEHOLDER_leaderboard_spider__suit_1";
    public const string leaderboard_spider__suit_2 = "PLACEHOLDER_leaderboard_spider__suit_2";
    public const string leaderboard_spider__suit_4 = "PLACEHOLDER_leaderboard_spider__suit_4";
    public const string leaderboard_yukon__suit_2 = "PLACEHOLDER_leaderboard_yukon__suit_2";
    public const string leaderboard_goldfield = "PLACEHOLDER_leaderboard_goldfield";
    public const string leaderboard_russian__suit_2 = "PLACEHOLDER_leaderboard_russian__suit_2";
    public const string leaderboard_tripeaks = "PLACEHOLDER_leaderboard_tripeaks";
    public const string achievement_kings_shield = "PLACEHOLDER_achievement_kings_shield";
    public const string leaderboard_black_hole = "PLACEHOLDER_leaderboard_black_hole";
    public const string achievement_knights_trophy = "PLACEHOLDER_achievement_knights_trophy";
    public const string achievement_queens_medallion = "PLACEHOLDER_achievement_queens_medallion";
    public const string achievement_kings_swords = "PLACEHOLDER_achievement_kings_swords";
    public const string achievement_queens_trophy = "PLACEHOLDER_achievement_queens_trophy";
    public const string leaderboard_bakers_game__suit_1 = "PLACEHOLDER_leaderboard_bakers_game__suit_1";
    public const string leaderboard_bakers_game__suit_2 = "PLACEHOLDER_leaderboard_bakers_game__suit_2";
    public const string leaderboard_bakers_game__suit_4 = "PLACEHOLDER_leaderboard_bakers_game__suit_4";
    public const string leaderboard_game_money = "PLACEHOLDER_leaderboard_game_money";
    public const string achievement_persian_swords = "PLACEHOLDER_achievement_persian_swords";
    public const string leaderboard_spiderette__suit_1 = "PLACEHOLDER_leaderboard_spiderette__suit_1";
    public const string leaderboard_spiderette__suit_2 = "PLACEHOLDER_leaderboard_spiderette__suit_2";
    public const string leaderboard_spiderette__suit_4 = "PLACEHOLDER_leaderboard_spiderette__suit_4";
    public const string leaderboard_aunt_mary = "PLACEHOLDER_leaderboard_aunt_mary";
    public const string achievement_knights_shield = "PLACEHOLDER_achievement_knights_shield";
    public const string leaderboard_freecell = "PLACEHOLDER_leaderboard_freecell";
    /// <summary>
    /// The Eight Off suit_4 constant comes after an unrelated member, at 602.
    /// </summary>
    public const string leaderboard_eight_off__suit_1 = "PLACEHOLDER_leaderboard_eight_off__suit_1";
    public const string leaderboard_eight_off__suit_2 = "PLACEHOLDER_leaderboard_eight_off__suit_2";
    public const string leaderboard_buffalo_bill = "PLACEHOLDER_leaderboard_buffalo_bill";
    public const string leaderboard_eight_off__suit_4 = "PLACEHOLDER_leaderboard_eight_off__suit_4";
    public const string achievement_magic_trophy = "PLACEHOLDER_achievement_magic_trophy";
    public const string leaderboard_speedtest = "PLACEHOLDER_leaderboard_speedtest";
    public const string leaderboard_color_sudoku__easy = "PLACEHOLDER_leaderboard_color_sudoku__easy";
    /// <summary>
    /// Penguin suit_1 is listed last in the class, at 640.
    /// </summary>
    public const string leaderboard_penguin__suit_2 = "PLACEHOLDER_leaderboard_penguin__suit_2";
    public const string leaderboard_penguin__suit_4 = "PLACEHOLDER_leaderboard_penguin__suit_4";
    public const string achievement_queens_swords = "PLACEHOLDER_achievement_queens_swords";
    public const string leaderboard_color_sudoku__hard = "PLACEHOLDER_leaderboard_color_sudoku__hard";
    public const string achievement_kingdoms_trophy = "PLACEHOLDER_achievement_kingdoms_trophy";
    public const string leaderboard_forty_thieves__suit_1 = "PLACEHOLDER_leaderboard_forty_thieves__suit_1";
    public const string leaderboard_forty_thieves__suit_2 = "PLACEHOLDER_leaderboard_forty_thieves__suit_2";
    public const string leaderboard_forty_thieves__suit_4 = "PLACEHOLDER_leaderboard_forty_thieves__suit_4";
    public const string leaderboard_golf = "PLACEHOLDER_leaderboard_golf";
    public const string achievement_magic_shield = "PLACEHOLDER_achievement_magic_shield";
    public const string achievement_short_swords = "PLACEHOLDER_achievement_short_swords";
    public const string leaderboard_easthaven = "PLACEHOLDER_leaderboard_easthaven";
    public const string achievement_holy_grail = "PLACEHOLDER_achievement_holy_grail";
    /// <summary>
    /// Wasp suit_2 comes before its suit_1 and suit_4 siblings at 625 and 626.
    /// </summary>
    public const string leaderboard_wasp__suit_2 = "PLACEHOLDER_leaderboard_wasp__suit_2";
    public const string leaderboard_acme = "PLACEHOLDER_leaderboard_acme";
    public const string leaderboard_color_sudoku__normal = "PLACEHOLDER_leaderboard_color_sudoku__normal";
    public const string leaderboard_sudoku__normal = "PLACEHOLDER_leaderboard_sudoku__normal";
    public const string achievement_kings_trophy = "PLACEHOLDER_achievement_kings_trophy";
    public const string achievement_players_trophy = "PLACEHOLDER_achievement_players_trophy";
    public const string leaderboard_wasp__suit_1 = "PLACEHOLDER_leaderboard_wasp__suit_1";
    public const string leaderboard_wasp__suit_4 = "PLACEHOLDER_leaderboard_wasp__suit_4";
    public const string achievement_wooden_shield = "PLACEHOLDER_achievement_wooden_shield";
    public const string leaderboard_clock = "PLACEHOLDER_leaderboard_clock";
    public const string achievement_iron_shield = "PLACEHOLDER_achievement_iron_shield";
    public const string achievement_magic_crown = "PLACEHOLDER_achievement_magic_crown";
    public const string leaderboard_streets = "PLACEHOLDER_leaderboard_streets";
    public const string leaderboard_fifteens = "PLACEHOLDER_leaderboard_fifteens";
    public const string achievement_golden_ring = "PLACEHOLDER_achievement_golden_ring";
    public const string leaderboard_lucas__suit_1 = "PLACEHOLDER_leaderboard_lucas__suit_1";
    public const string leaderboard_lucas__suit_2 = "PLACEHOLDER_leaderboard_lucas__suit_2";
    public const string leaderboard_lucas__suit_4 = "PLACEHOLDER_leaderboard_lucas__suit_4";
    public const string achievement_lions_monument = "PLACEHOLDER_achievement_lions_monument";
    /// <summary>
    /// Klondike draw_1 and draw_3 are adjacent.
    /// </summary>
    public const string leaderboard_klondike__draw_1 = "PLACEHOLDER_leaderboard_klondike__draw_1";
    public const string leaderboard_klondike__draw_3 = "PLACEHOLDER_leaderboard_klondike__draw_3";
    public const string leaderboard_penguin__suit_1 = "PLACEHOLDER_leaderboard_penguin__suit_1";
}
