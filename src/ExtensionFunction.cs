/*
 * Declares four enums of animation and movement options plus a static class of string constants,
 * with no methods and no state. Each enum begins with none, and as the zero value none is what any
 * unset field or default of that type holds. The constants are compile-time strings whose names
 * begin with achievement_, so callers can refer to each one by name instead of repeating its text.
 */
using UnityEngine;

/// <summary>
/// Members are numbered from 0 in the order they are declared. Inserting or reordering members
/// changes the integer behind each name, which Unity stores for serialized enum fields, so saved
/// values would then read back as different members.
/// </summary>
public enum ImageAnimationType
{
	none,
	fadein,
	openingwindow,
	sizechange,
	move,
	shake
}

/// <summary>
/// Reuses the names none, fadein and sizechange from ImageAnimationType but is a separate type, so
/// converting between the two needs a cast. That cast goes by number, not by name: sizechange is 2
/// here but 3 in ImageAnimationType, so it would arrive as openingwindow.
/// </summary>
public enum ButtonAnimationType
{
	none,
	fadein,
	sizechange,
}

/// <summary>
/// left through bottom take the values 1 to 4, and custom, the last member, is 5.
/// </summary>
public enum ComicMovementSource
{
	none,
	left,
	right,
	top,
	bottom,
	custom
}

/// <summary>
/// shake is 3 here but 5 in ImageAnimationType, so the two shake members can't be swapped by
/// number.
/// </summary>
public enum ComicActionType
{
	none,
	alphachange,
	sizechange,
	shake,
	followpath
}

/// <summary>
/// const fields are implicitly static and read-only, and their values are copied into the code that
/// reads them at compile time. A changed value therefore takes effect only in code that is rebuilt.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Each field holds a distinct string, so two names never compare equal.
	/// </summary>
	public const string achievement_lonely_no_more = "YOUR_ACHIEVEMENT_ID_LONELY_NO_MORE";
	public const string achievement_rex_gladiator = "YOUR_ACHIEVEMENT_ID_REX_GLADIATOR";
	public const string achievement_star_eater = "YOUR_ACHIEVEMENT_ID_STAR_EATER";
	/// <summary>
	/// Separate from achievement_operator further down, with a value of its own.
	/// </summary>
	public const string achievement_operator_2 = "YOUR_ACHIEVEMENT_ID_OPERATOR_2";
	public const string achievement_full_metal_jacket = "YOUR_ACHIEVEMENT_ID_FULL_METAL_JACKET";
	public const string achievement_talent_management = "YOUR_ACHIEVEMENT_ID_TALENT_MANAGEMENT";
	public const string achievement_star_gatherer = "YOUR_ACHIEVEMENT_ID_STAR_GATHERER";
	public const string achievement_lucky_hot_shot = "YOUR_ACHIEVEMENT_ID_LUCKY_HOT_SHOT";
	public const string achievement_diamonds_arent_forever = "YOUR_ACHIEVEMENT_ID_DIAMONDS_ARENT_FOREVER";
	public const string achievement_philantropist = "YOUR_ACHIEVEMENT_ID_PHILANTROPIST";
	public const string achievement_that_one_friend = "YOUR_ACHIEVEMENT_ID_THAT_ONE_FRIEND";
	public const string achievement_little_mcgiver = "YOUR_ACHIEVEMENT_ID_LITTLE_MCGIVER";
	public const string achievement_great_protector = "YOUR_ACHIEVEMENT_ID_GREAT_PROTECTOR";
	public const string achievement_i_am_popular = "YOUR_ACHIEVEMENT_ID_I_AM_POPULAR";
	public const string achievement_super_the_best = "YOUR_ACHIEVEMENT_ID_SUPER_THE_BEST";
	public const string achievement_limit_rebel = "YOUR_ACHIEVEMENT_ID_LIMIT_REBEL";
	public const string achievement_new_gladiator = "YOUR_ACHIEVEMENT_ID_NEW_GLADIATOR";
	public const string achievement_headhunter = "YOUR_ACHIEVEMENT_ID_HEADHUNTER";
	public const string achievement_shopping_gladiator = "YOUR_ACHIEVEMENT_ID_SHOPPING_GLADIATOR";
	public const string achievement_moneybags = "YOUR_ACHIEVEMENT_ID_MONEYBAGS";
	public const string achievement_new_buyer = "YOUR_ACHIEVEMENT_ID_NEW_BUYER";
	public const string achievement_lets_start_a_band = "YOUR_ACHIEVEMENT_ID_LETS_START_A_BAND";
	public const string achievement_star_hunter = "YOUR_ACHIEVEMENT_ID_STAR_HUNTER";
	public const string achievement_show_me_the_money = "YOUR_ACHIEVEMENT_ID_SHOW_ME_THE_MONEY";
	public const string achievement_baby_step = "YOUR_ACHIEVEMENT_ID_BABY_STEP";
	public const string achievement_the_more_the_merrier = "YOUR_ACHIEVEMENT_ID_THE_MORE_THE_MERRIER";
	public const string achievement_generous_god = "YOUR_ACHIEVEMENT_ID_GENEROUS_GOD";
	public const string achievement_veteran_gladiator = "YOUR_ACHIEVEMENT_ID_VETERAN_GLADIATOR";
	public const string achievement_rising_star = "YOUR_ACHIEVEMENT_ID_RISING_STAR";
	public const string achievement_guardian_of_galaxy = "YOUR_ACHIEVEMENT_ID_GUARDIAN_OF_GALAXY";
	public const string achievement_activist = "YOUR_ACHIEVEMENT_ID_ACTIVIST";
	public const string achievement_mechanics = "YOUR_ACHIEVEMENT_ID_MECHANICS";
	public const string achievement_a_friend_in_need_is_a_friend_indeed = "YOUR_ACHIEVEMENT_ID_A_FRIEND_IN_NEED_IS_A_FRIEND_INDEED";
	public const string achievement_leaders_baby_step = "YOUR_ACHIEVEMENT_ID_LEADERS_BABY_STEP";
	public const string achievement_final_form = "YOUR_ACHIEVEMENT_ID_FINAL_FORM";
	public const string achievement_30_to_rock = "YOUR_ACHIEVEMENT_ID_30_TO_ROCK";
	public const string achievement_limit_breaker = "YOUR_ACHIEVEMENT_ID_LIMIT_BREAKER";
	public const string achievement_extra_the_best = "YOUR_ACHIEVEMENT_ID_EXTRA_THE_BEST";
	public const string achievement_hephaestus = "YOUR_ACHIEVEMENT_ID_HEPHAESTUS";
	public const string achievement_lucky_coin = "YOUR_ACHIEVEMENT_ID_LUCKY_COIN";
	public const string achievement_deus_gladiator = "YOUR_ACHIEVEMENT_ID_DEUS_GLADIATOR";
	public const string achievement_perfectionist = "YOUR_ACHIEVEMENT_ID_PERFECTIONIST";
	public const string achievement_thanks_mate = "YOUR_ACHIEVEMENT_ID_THANKS_MATE";
	public const string achievement_survivalist = "YOUR_ACHIEVEMENT_ID_SURVIVALIST";
	public const string achievement_little_tinker = "YOUR_ACHIEVEMENT_ID_LITTLE_TINKER";
	public const string achievement_operator = "YOUR_ACHIEVEMENT_ID_OPERATOR";
	public const string achievement_happy_true_friends = "YOUR_ACHIEVEMENT_ID_HAPPY_TRUE_FRIENDS";
	public const string achievement_the_best = "YOUR_ACHIEVEMENT_ID_THE_BEST";
	public const string achievement_millionaire = "YOUR_ACHIEVEMENT_ID_MILLIONAIRE";
	public const string achievement_skilled_martial_artist = "YOUR_ACHIEVEMENT_ID_SKILLED_MARTIAL_ARTIST";
	public const string achievement_boboiboy_assemble = "YOUR_ACHIEVEMENT_ID_BOBOIBOY_ASSEMBLE";
	public const string achievement_spoiled_kid = "YOUR_ACHIEVEMENT_ID_SPOILED_KID";
	public const string achievement_tycoon = "YOUR_ACHIEVEMENT_ID_TYCOON";
	public const string achievement_mercenary = "YOUR_ACHIEVEMENT_ID_MERCENARY";
	public const string achievement_garage_tinker = "YOUR_ACHIEVEMENT_ID_GARAGE_TINKER";
	public const string achievement_guru = "YOUR_ACHIEVEMENT_ID_GURU";
	/// <summary>
	/// Distinct from both achievement_baby_step and achievement_leaders_baby_step.
	/// </summary>
	public const string achievement_baby_step_2 = "YOUR_ACHIEVEMENT_ID_BABY_STEP_2";
}
