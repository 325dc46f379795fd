/// <summary>
/// Declares 906 public string constants and nothing else: no methods, no state and no behaviour, so
/// nothing here runs and no call order matters. Each string value spells out the same words as its
/// field name. The fields are grouped by shared prefixes such as T_ITEM_NAME_ or T_TUTORIAL_ and
/// listed in ordinal character order, where an underscore sorts after letters and digits. Because
/// the fields are const, C# copies each value into every compiled caller, so a changed value only
/// reaches code that is rebuilt against this class. Writing Strings.T_APPNAME lets the compiler
/// reject a misspelt name, whereas a misspelt literal still compiles and just names a different
/// string.
/// </summary>
public class Strings
{
	/// <summary>
	/// The 25 T_ACHIEVEMENT_NAME_ keys here and the 25 T_ACHIEVEMENT_TEXT_ keys after them use the
	/// same 25 suffixes in the same order. Replacing NAME with TEXT in one of these values gives
	/// the matching text key: T_ACHIEVEMENT_NAME_ART_COLLECTOR becomes
	/// T_ACHIEVEMENT_TEXT_ART_COLLECTOR. A new achievement therefore needs one key in each block,
	/// with the same suffix, to keep the two blocks parallel.
	/// </summary>
	public const string T_ACHIEVEMENT_NAME_ART_COLLECTOR = "T_ACHIEVEMENT_NAME_ART_COLLECTOR";

	public const string T_ACHIEVEMENT_NAME_BAAD_HATTER = "T_ACHIEVEMENT_NAME_BAAD_HATTER";

	public const string T_ACHIEVEMENT_NAME_BILLY_THE_SHEEP = "T_ACHIEVEMENT_NAME_BILLY_THE_SHEEP";

	public const string T_ACHIEVEMENT_NAME_CAPTAIN_BLACKBAA = "T_ACHIEVEMENT_NAME_CAPTAIN_BLACKBAA";

	public const string T_ACHIEVEMENT_NAME_CLOUD_BURST = "T_ACHIEVEMENT_NAME_CLOUD_BURST";

	public const string T_ACHIEVEMENT_NAME_CONIFERS = "T_ACHIEVEMENT_NAME_CONIFERS";

	public const string T_ACHIEVEMENT_NAME_GOD_OF_THUNDER = "T_ACHIEVEMENT_NAME_GOD_OF_THUNDER";

	public const string T_ACHIEVEMENT_NAME_I_DONT_GIVE_A_LAMB = "T_ACHIEVEMENT_NAME_I_DONT_GIVE_A_LAMB";

	public const string T_ACHIEVEMENT_NAME_I_LOVE_EWE = "T_ACHIEVEMENT_NAME_I_LOVE_EWE";

	public const string T_ACHIEVEMENT_NAME_LAWN_MOWER = "T_ACHIEVEMENT_NAME_LAWN_MOWER";

	public const string T_ACHIEVEMENT_NAME_MINI_SNOWMAN = "T_ACHIEVEMENT_NAME_MINI_SNOWMAN";

	public const string T_ACHIEVEMENT_NAME_NOT_A_MOMENT_TO_SOON = "T_ACHIEVEMENT_NAME_NOT_A_MOMENT_TO_SOON";

	public const string T_ACHIEVEMENT_NAME_PAINTING_BY_NUMBERS = "T_ACHIEVEMENT_NAME_PAINTING_BY_NUMBERS";

	public const string T_ACHIEVEMENT_NAME_RAIN_MAKER = "T_ACHIEVEMENT_NAME_RAIN_MAKER";

	public const string T_ACHIEVEMENT_NAME_SHEAR_LEADER = "T_ACHIEVEMENT_NAME_SHEAR_LEADER";

	public const string T_ACHIEVEMENT_NAME_SHEEP_COUNTER = "T_ACHIEVEMENT_NAME_SHEEP_COUNTER";

	public const string T_ACHIEVEMENT_NAME_SHEEP_HAPPENS = "T_ACHIEVEMENT_NAME_SHEEP_HAPPENS";

	public const string T_ACHIEVEMENT_NAME_SHEEP_HIT_THE_FAN = "T_ACHIEVEMENT_NAME_SHEEP_HIT_THE_FAN";

	public const string T_ACHIEVEMENT_NAME_SHEEP_IMPACT = "T_ACHIEVEMENT_NAME_SHEEP_IMPACT";

	public const string T_ACHIEVEMENT_NAME_SHEEP_WEEK = "T_ACHIEVEMENT_NAME_SHEEP_WEEK";

	public const string T_ACHIEVEMENT_NAME_SKY_SCRAPER = "T_ACHIEVEMENT_NAME_SKY_SCRAPER";

	public const string T_ACHIEVEMENT_NAME_SNOWMAN_SQUAD = "T_ACHIEVEMENT_NAME_SNOWMAN_SQUAD";

	public const string T_ACHIEVEMENT_NAME_THE_GOOD_SHEPHERD = "T_ACHIEVEMENT_NAME_THE_GOOD_SHEPHERD";

	public const string T_ACHIEVEMENT_NAME_WOOLY_JUMPER = "T_ACHIEVEMENT_NAME_WOOLY_JUMPER";

	public const string T_ACHIEVEMENT_NAME_WOOLY_LOOPING = "T_ACHIEVEMENT_NAME_WOOLY_LOOPING";

	/// <summary>
	/// The text block follows the whole name block rather than alternating with it, because after
	/// the shared T_ACHIEVEMENT_ prefix 'N' sorts before 'T'. A caller that walks the two blocks in
	/// step relies on both keeping the same suffix order.
	/// </summary>
	public const string T_ACHIEVEMENT_TEXT_ART_COLLECTOR = "T_ACHIEVEMENT_TEXT_ART_COLLECTOR";

	public const string T_ACHIEVEMENT_TEXT_BAAD_HATTER = "T_ACHIEVEMENT_TEXT_BAAD_HATTER";

	public const string T_ACHIEVEMENT_TEXT_BILLY_THE_SHEEP = "T_ACHIEVEMENT_TEXT_BILLY_THE_SHEEP";

	public const string T_ACHIEVEMENT_TEXT_CAPTAIN_BLACKBAA = "T_ACHIEVEMENT_TEXT_CAPTAIN_BLACKBAA";

	public const string T_ACHIEVEMENT_TEXT_CLOUD_BURST = "T_ACHIEVEMENT_TEXT_CLOUD_BURST";

	public const string T_ACHIEVEMENT_TEXT_CONIFERS = "T_ACHIEVEMENT_TEXT_CONIFERS";

	public const string T_ACHIEVEMENT_TEXT_GOD_OF_THUNDER = "T_ACHIEVEMENT_TEXT_GOD_OF_THUNDER";

	public const string T_ACHIEVEMENT_TEXT_I_DONT_GIVE_A_LAMB = "T_ACHIEVEMENT_TEXT_I_DONT_GIVE_A_LAMB";

	public const string T_ACHIEVEMENT_TEXT_I_LOVE_EWE = "T_ACHIEVEMENT_TEXT_I_LOVE_EWE";

	public const string T_ACHIEVEMENT_TEXT_LAWN_MOWER = "T_ACHIEVEMENT_TEXT_LAWN_MOWER";

	public const string T_ACHIEVEMENT_TEXT_MINI_SNOWMAN = "T_ACHIEVEMENT_TEXT_MINI_SNOWMAN";

	public const string T_ACHIEVEMENT_TEXT_NOT_A_MOMENT_TO_SOON = "T_ACHIEVEMENT_TEXT_NOT_A_MOMENT_TO_SOON";

	public const string T_ACHIEVEMENT_TEXT_PAINTING_BY_NUMBERS = "T_ACHIEVEMENT_TEXT_PAINTING_BY_NUMBERS";

	public const string T_ACHIEVEMENT_TEXT_RAIN_MAKER = "T_ACHIEVEMENT_TEXT_RAIN_MAKER";

	public const string T_ACHIEVEMENT_TEXT_SHEAR_LEADER = "T_ACHIEVEMENT_TEXT_SHEAR_LEADER";

	public const string T_ACHIEVEMENT_TEXT_SHEEP_COUNTER = "T_ACHIEVEMENT_TEXT_SHEEP_COUNTER";

	public const string T_ACHIEVEMENT_TEXT_SHEEP_HAPPENS = "T_ACHIEVEMENT_TEXT_SHEEP_HAPPENS";

	public const string T_ACHIEVEMENT_TEXT_SHEEP_HIT_THE_FAN = "T_ACHIEVEMENT_TEXT_SHEEP_HIT_THE_FAN";

	public const string T_ACHIEVEMENT_TEXT_SHEEP_IMPACT = "T_ACHIEVEMENT_TEXT_SHEEP_IMPACT";

	public const string T_ACHIEVEMENT_TEXT_SHEEP_WEEK = "T_ACHIEVEMENT_TEXT_SHEEP_WEEK";

	public const string T_ACHIEVEMENT_TEXT_SKY_SCRAPER = "T_ACHIEVEMENT_TEXT_SKY_SCRAPER";

	public const string T_ACHIEVEMENT_TEXT_SNOWMAN_SQUAD = "T_ACHIEVEMENT_TEXT_SNOWMAN_SQUAD";

	public const string T_ACHIEVEMENT_TEXT_THE_GOOD_SHEPHERD = "T_ACHIEVEMENT_TEXT_THE_GOOD_SHEPHERD";

	public const string T_ACHIEVEMENT_TEXT_WOOLY_JUMPER = "T_ACHIEVEMENT_TEXT_WOOLY_JUMPER";

	public const string T_ACHIEVEMENT_TEXT_WOOLY_LOOPING = "T_ACHIEVEMENT_TEXT_WOOLY_LOOPING";

	/// <summary>
	/// This is one of four separate continue keys, along with T_BUTTON_CONTINUE,
	/// T_CONTROLS_CONTINUE and T_FORCED_ADS_CONTINUE. They are different strings, so an ordinal
	/// comparison between any two of them is false, and each use has to name the constant it means.
	/// </summary>
	public const string T_ADS_CONTINUE = "T_ADS_CONTINUE";

	/// <summary>
	/// The adventure keys are numbered series with two-digit, zero-padded suffixes: BOOK 01 to 04,
	/// CHEST_START 01 to 03, PIRATES_HAT 01 to 03, PIRATES_PARROT 01 to 04 and WATERMILL 01 to 06.
	/// A key built from an index must pad it. For example, "T_ADVENTURE_BOOK_" + 3.ToString("D2")
	/// gives T_ADVENTURE_BOOK_03, while 3.ToString() gives "T_ADVENTURE_BOOK_3", which matches no
	/// constant here.
	/// </summary>
	public const string T_ADVENTURE_BOOK_01 = "T_ADVENTURE_BOOK_01";

	public const string T_ADVENTURE_BOOK_02 = "T_ADVENTURE_BOOK_02";

	public const string T_ADVENTURE_BOOK_03 = "T_ADVENTURE_BOOK_03";

	public const string T_ADVENTURE_BOOK_04 = "T_ADVENTURE_BOOK_04";

	public const string T_ADVENTURE_CHEST_START_01 = "T_ADVENTURE_CHEST_START_01";

	public const string T_ADVENTURE_CHEST_START_02 = "T_ADVENTURE_CHEST_START_02";

	public const string T_ADVENTURE_CHEST_START_03 = "T_ADVENTURE_CHEST_START_03";

	/// <summary>
	/// The parrot hunt keys are DISTANCE 01 to 03, an unnumbered END, and START 01 to 02. Ordinal
	/// order puts DISTANCE and END ahead of START, so the order in this file is alphabetical and
	/// says nothing about the order in which any of these keys are shown.
	/// </summary>
	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_01 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_01";

	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_02 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_02";

	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_03 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_03";

	public const string T_ADVENTURE_PARROT_HUNT_END = "T_ADVENTURE_PARROT_HUNT_END";

	public const string T_ADVENTURE_PARROT_HUNT_START_01 = "T_ADVENTURE_PARROT_HUNT_START_01";

	public const string T_ADVENTURE_PARROT_HUNT_START_02 = "T_ADVENTURE_PARROT_HUNT_START_02";

	public const string T_ADVENTURE_PIRATES_HAT_01 = "T_ADVENTURE_PIRATES_HAT_01";

	public const string T_ADVENTURE_PIRATES_HAT_02 = "T_ADVENTURE_PIRATES_HAT_02";

	public const string T_ADVENTURE_PIRATES_HAT_03 = "T_ADVENTURE_PIRATES_HAT_03";

	public const string T_ADVENTURE_PIRATES_PARROT_01 = "T_ADVENTURE_PIRATES_PARROT_01";

	public const string T_ADVENTURE_PIRATES_PARROT_02 = "T_ADVENTURE_PIRATES_PARROT_02";

	public const string T_ADVENTURE_PIRATES_PARROT_03 = "T_ADVENTURE_PIRATES_PARROT_03";

	public const string T_ADVENTURE_PIRATES_PARROT_04 = "T_ADVENTURE_PIRATES_PARROT_04";

	/// <summary>
	/// WATERMILL is the longest adventure series, with six keys. Formatting an index n from 1 to 6
	/// with "D2" gives _01 to _06; n = 0 or n = 7 produces a string that matches none of these
	/// constants.
	/// </summary>
	public const string T_ADVENTURE_WATERMILL_01 = "T_ADVENTURE_WATERMILL_01";

	public const string T_ADVENTURE_WATERMILL_02 = "T_ADVENTURE_WATERMILL_02";

	public const string T_ADVENTURE_WATERMILL_03 = "T_ADVENTURE_WATERMILL_03";

	public const string T_ADVENTURE_WATERMILL_04 = "T_ADVENTURE_WATERMILL_04";

	public const string T_ADVENTURE_WATERMILL_05 = "T_ADVENTURE_WATERMILL_05";

	public const string T_ADVENTURE_WATERMILL_06 = "T_ADVENTURE_WATERMILL_06";

	/// <summary>
	/// The nine ANDROIDM keys include both T_ANDROIDM_PERMISSION_BUTTON_SURE and
	/// T_ANDROIDM_PERMISSION_SURE, two different strings. OBB_READ/OBB_TEXT and READ/STORAGE_TEXT
	/// form two parallel read-and-text pairs, one per kind of storage the names refer to.
	/// </summary>
	public const string T_ANDROIDM_PERMISSION_BUTTON_RETRY = "T_ANDROIDM_PERMISSION_BUTTON_RETRY";

	public const string T_ANDROIDM_PERMISSION_BUTTON_SURE = "T_ANDROIDM_PERMISSION_BUTTON_SURE";

	public const string T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED = "T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED";

	public const string T_ANDROIDM_PERMISSION_HEADLINE = "T_ANDROIDM_PERMISSION_HEADLINE";

	public const string T_ANDROIDM_PERMISSION_OBB_READ = "T_ANDROIDM_PERMISSION_OBB_READ";

	public const string T_ANDROIDM_PERMISSION_OBB_TEXT = "T_ANDROIDM_PERMISSION_OBB_TEXT";

	public const string T_ANDROIDM_PERMISSION_READ = "T_ANDROIDM_PERMISSION_READ";

	public const string T_ANDROIDM_PERMISSION_STORAGE_TEXT = "T_ANDROIDM_PERMISSION_STORAGE_TEXT";

	public const string T_ANDROIDM_PERMISSION_SURE = "T_ANDROIDM_PERMISSION_SURE";

	/// <summary>
	/// The five keys from T_APPNAME to T_BUY_ITEM_MESSAGE stand alone. Each has only the T_ prefix
	/// followed by its own words, so none of the group prefixes below collects them.
	/// </summary>
	public const string T_APPNAME = "T_APPNAME";

	public const string T_ASK_FRIEND = "T_ASK_FRIEND";

	public const string T_BONUS_QUEST = "T_BONUS_QUEST";

	public const string T_BUTTON_CONTINUE = "T_BUTTON_CONTINUE";

	public const string T_BUY_ITEM_MESSAGE = "T_BUY_ITEM_MESSAGE";

	/// <summary>
	/// The category keys are not one-to-one: DESC exists for BUILDINGS, ENVIRONMENT, PLANT and
	/// SHEEP, while NAME also covers DECO and HATS. As a worked case, "T_CATEGORY_DESC_" + "SHEEP"
	/// names a constant here, but "T_CATEGORY_DESC_" + "HATS" does not.
	/// </summary>
	public const string T_CATEGORY_DESC_BUILDINGS = "T_CATEGORY_DESC_BUILDINGS";

	public const string T_CATEGORY_DESC_ENVIRONMENT = "T_CATEGORY_DESC_ENVIRONMENT";

	public const string T_CATEGORY_DESC_PLANT = "T_CATEGORY_DESC_PLANT";

	public const string T_CATEGORY_DESC_SHEEP = "T_CATEGORY_DESC_SHEEP";

	public const string T_CATEGORY_NAME_BUILDINGS = "T_CATEGORY_NAME_BUILDINGS";

	public const string T_CATEGORY_NAME_DECO = "T_CATEGORY_NAME_DECO";

	public const string T_CATEGORY_NAME_ENVIRONMENT = "T_CATEGORY_NAME_ENVIRONMENT";

	public const string T_CATEGORY_NAME_HATS = "T_CATEGORY_NAME_HATS";

	public const string T_CATEGORY_NAME_PLANT = "T_CATEGORY_NAME_PLANT";

	public const string T_CATEGORY_NAME_SHEEP = "T_CATEGORY_NAME_SHEEP";

	/// <summary>
	/// The T_CHALLENGE_DESC_ prefix is shared by 90 consecutive keys, from BABY_MILK to
	/// WATER_FLOWERS. StartsWith("T_CHALLENGE_DESC_") matches exactly those 90. It misses
	/// T_CHALLENGE_DISCOUNT and the T_CHALLENGE_GEM_DESC_ keys, because "DESC_" is not where the
	/// GEM keys put it.
	/// </summary>
	public const string T_CHALLENGE_DESC_BABY_MILK = "T_CHALLENGE_DESC_BABY_MILK";

	public const string T_CHALLENGE_DESC_BABY_TRAMPOLINE = "T_CHALLENGE_DESC_BABY_TRAMPOLINE";

	public const string T_CHALLENGE_DESC_BIRD = "T_CHALLENGE_DESC_BIRD";

	public const string T_CHALLENGE_DESC_BLACK_SHEEP = "T_CHALLENGE_DESC_BLACK_SHEEP";

	/// <summary>
	/// BREAK_EGGS is listed before BREAK_EGG_FALL because ordinal order compares 'S' (code 83) with
	/// '_' (code 95) at the first point where the two strings differ. The same rule explains
	/// several orderings below that look out of alphabetical order.
	/// </summary>
	public const string T_CHALLENGE_DESC_BREAK_EGGS = "T_CHALLENGE_DESC_BREAK_EGGS";

	public const string T_CHALLENGE_DESC_BREAK_EGG_FALL = "T_CHALLENGE_DESC_BREAK_EGG_FALL";

	public const string T_CHALLENGE_DESC_CHAIN_LIGHTNING = "T_CHALLENGE_DESC_CHAIN_LIGHTNING";

	/// <summary>
	/// The four COLLECT_ keys, HAPPYSTARS, PETALS, WOOD and WOOL, have exact counterparts with the
	/// same suffixes under T_CHALLENGE_GEM_DESC_COLLECT_. Inserting "GEM_" after "T_CHALLENGE_"
	/// turns one into the other.
	/// </summary>
	public const string T_CHALLENGE_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";

	public const string T_CHALLENGE_DESC_COLLECT_PETALS = "T_CHALLENGE_DESC_COLLECT_PETALS";

	public const string T_CHALLENGE_DESC_COLLECT_WOOD = "T_CHALLENGE_DESC_COLLECT_WOOD";

	public const string T_CHALLENGE_DESC_COLLECT_WOOL = "T_CHALLENGE_DESC_COLLECT_WOOL";

	public const string T_CHALLENGE_DESC_COLOR_RANDOM = "T_CHALLENGE_DESC_COLOR_RANDOM";

	public const string T_CHALLENGE_DESC_COLOR_SPECIFIC = "T_CHALLENGE_DESC_COLOR_SPECIFIC";

	public const string T_CHALLENGE_DESC_DECO_CATEGORY = "T_CHALLENGE_DESC_DECO_CATEGORY";

	public const string T_CHALLENGE_DESC_DECO_ITEMS = "T_CHALLENGE_DESC_DECO_ITEMS";

	public const string T_CHALLENGE_DESC_DESTROY_FLOWERS = "T_CHALLENGE_DESC_DESTROY_FLOWERS";

	public const string T_CHALLENGE_DESC_DESTROY_MUSHROOMS = "T_CHALLENGE_DESC_DESTROY_MUSHROOMS";

	public const string T_CHALLENGE_DESC_DESTROY_TREE = "T_CHALLENGE_DESC_DESTROY_TREE";

	public const string T_CHALLENGE_DESC_DRENCH_SHEEP = "T_CHALLENGE_DESC_DRENCH_SHEEP";

	public const string T_CHALLENGE_DESC_ENVIRONMENT = "T_CHALLENGE_DESC_ENVIRONMENT";

	public const string T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE = "T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE";

	public const string T_CHALLENGE_DESC_FAR_ROLL = "T_CHALLENGE_DESC_FAR_ROLL";

	public const string T_CHALLENGE_DESC_FEED_APPLES = "T_CHALLENGE_DESC_FEED_APPLES";

	public const string T_CHALLENGE_DESC_FETCH_WATER = "T_CHALLENGE_DESC_FETCH_WATER";

	public const string T_CHALLENGE_DESC_FLOCK_LIMIT = "T_CHALLENGE_DESC_FLOCK_LIMIT";

	public const string T_CHALLENGE_DESC_FREEZING_LIGHTNING = "T_CHALLENGE_DESC_FREEZING_LIGHTNING";

	public const string T_CHALLENGE_DESC_GROW_FLOWERS = "T_CHALLENGE_DESC_GROW_FLOWERS";

	public const string T_CHALLENGE_DESC_GROW_GRASS = "T_CHALLENGE_DESC_GROW_GRASS";

	/// <summary>
	/// T_CHALLENGE_DESC_HAPPY_STARS spells the resource with an underscore, while
	/// T_CHALLENGE_DESC_COLLECT_HAPPYSTARS above has none. They are distinct keys, and neither can
	/// be produced from the other by adding or removing a prefix.
	/// </summary>
	public const string T_CHALLENGE_DESC_HAPPY_STARS = "T_CHALLENGE_DESC_HAPPY_STARS";

	public const string T_CHALLENGE_DESC_HAT_RANDOM = "T_CHALLENGE_DESC_HAT_RANDOM";

	public const string T_CHALLENGE_DESC_HAT_SPECIFIC = "T_CHALLENGE_DESC_HAT_SPECIFIC";

	public const string T_CHALLENGE_DESC_HIT_BABY_SHEEP = "T_CHALLENGE_DESC_HIT_BABY_SHEEP";

	public const string T_CHALLENGE_DESC_HIT_SHEEP = "T_CHALLENGE_DESC_HIT_SHEEP";

	public const string T_CHALLENGE_DESC_HOT_WATER_BOTTLE = "T_CHALLENGE_DESC_HOT_WATER_BOTTLE";

	public const string T_CHALLENGE_DESC_INCREASE_PASTURE = "T_CHALLENGE_DESC_INCREASE_PASTURE";

	public const string T_CHALLENGE_DESC_INJECTION = "T_CHALLENGE_DESC_INJECTION";

	public const string T_CHALLENGE_DESC_INTERRUPT_TALK = "T_CHALLENGE_DESC_INTERRUPT_TALK";

	public const string T_CHALLENGE_DESC_MERGE_CLOUDS = "T_CHALLENGE_DESC_MERGE_CLOUDS";

	public const string T_CHALLENGE_DESC_MORNING_COFFEE = "T_CHALLENGE_DESC_MORNING_COFFEE";

	public const string T_CHALLENGE_DESC_MULTI_COLOR = "T_CHALLENGE_DESC_MULTI_COLOR";

	public const string T_CHALLENGE_DESC_NEW_SHEEP = "T_CHALLENGE_DESC_NEW_SHEEP";

	public const string T_CHALLENGE_DESC_PARROT_ROLL = "T_CHALLENGE_DESC_PARROT_ROLL";

	public const string T_CHALLENGE_DESC_PERFUME_SHEEP = "T_CHALLENGE_DESC_PERFUME_SHEEP";

	/// <summary>
	/// The PHOTO_ keys are a contiguous run of 14, from CAMERA_LOOK to SNOWMAN. Ordinal order keeps
	/// them together because they share the full T_CHALLENGE_DESC_PHOTO_ prefix. SHARE and
	/// SHARE_EASTER_EGG are two separate keys, and SHARE is a prefix of the longer one.
	/// </summary>
	public const string T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK = "T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK";

	public const string T_CHALLENGE_DESC_PHOTO_CONVERSATION = "T_CHALLENGE_DESC_PHOTO_CONVERSATION";

	public const string T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP = "T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP";

	public const string T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS = "T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS";

	public const string T_CHALLENGE_DESC_PHOTO_EASTER_DECO = "T_CHALLENGE_DESC_PHOTO_EASTER_DECO";

	public const string T_CHALLENGE_DESC_PHOTO_FLY = "T_CHALLENGE_DESC_PHOTO_FLY";

	public const string T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP = "T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP";

	public const string T_CHALLENGE_DESC_PHOTO_MOAI_SELFIE = "T_CHALLENGE_DESC_PHOTO_MOAI_SELFIE";

	public const string T_CHALLENGE_DESC_PHOTO_NAKED = "T_CHALLENGE_DESC_PHOTO_NAKED";

	public const string T_CHALLENGE_DESC_PHOTO_ROLL = "T_CHALLENGE_DESC_PHOTO_ROLL";

	public const string T_CHALLENGE_DESC_PHOTO_SHARE = "T_CHALLENGE_DESC_PHOTO_SHARE";

	public const string T_CHALLENGE_DESC_PHOTO_SHARE_EASTER_EGG = "T_CHALLENGE_DESC_PHOTO_SHARE_EASTER_EGG";

	public const string T_CHALLENGE_DESC_PHOTO_SILENCE = "T_CHALLENGE_DESC_PHOTO_SILENCE";

	public const string T_CHALLENGE_DESC_PHOTO_SNOWMAN = "T_CHALLENGE_DESC_PHOTO_SNOWMAN";

	public const string T_CHALLENGE_DESC_PICK_APPLES = "T_CHALLENGE_DESC_PICK_APPLES";

	public const string T_CHALLENGE_DESC_PLANT_RANDOM = "T_CHALLENGE_DESC_PLANT_RANDOM";

	public const string T_CHALLENGE_DESC_PUDDLES = "T_CHALLENGE_DESC_PUDDLES";

	public const string T_CHALLENGE_DESC_RAMP = "T_CHALLENGE_DESC_RAMP";

	public const string T_CHALLENGE_DESC_REIGNITE_CAMPFIRE = "T_CHALLENGE_DESC_REIGNITE_CAMPFIRE";

	public const string T_CHALLENGE_DESC_REMOVE_DECO_OBJECT = "T_CHALLENGE_DESC_REMOVE_DECO_OBJECT";

	public const string T_CHALLENGE_DESC_REVIVE_SHEEP = "T_CHALLENGE_DESC_REVIVE_SHEEP";

	public const string T_CHALLENGE_DESC_ROLL_EGG = "T_CHALLENGE_DESC_ROLL_EGG";

	public const string T_CHALLENGE_DESC_SEESAW = "T_CHALLENGE_DESC_SEESAW";

	public const string T_CHALLENGE_DESC_SHEAR_ALL_SHEEP = "T_CHALLENGE_DESC_SHEAR_ALL_SHEEP";

	public const string T_CHALLENGE_DESC_SHEEP_DRINK = "T_CHALLENGE_DESC_SHEEP_DRINK";

	public const string T_CHALLENGE_DESC_SHEEP_EAT = "T_CHALLENGE_DESC_SHEEP_EAT";

	public const string T_CHALLENGE_DESC_SHEEP_IMPACT = "T_CHALLENGE_DESC_SHEEP_IMPACT";

	public const string T_CHALLENGE_DESC_SHEEP_ROLL = "T_CHALLENGE_DESC_SHEEP_ROLL";

	public const string T_CHALLENGE_DESC_SHEEP_WISH = "T_CHALLENGE_DESC_SHEEP_WISH";

	/// <summary>
	/// Several challenge keys are a base key followed by longer variants: SLED and SLED_RAMP,
	/// SNOWBALL with _ALL and _RESCUE, SNOWMAN and SNOWMAN_ROLL. Because the base value is a prefix
	/// of its variants, StartsWith("T_CHALLENGE_DESC_SNOWBALL") matches three keys, while an exact
	/// comparison matches only one.
	/// </summary>
	public const string T_CHALLENGE_DESC_SLED = "T_CHALLENGE_DESC_SLED";

	public const string T_CHALLENGE_DESC_SLED_RAMP = "T_CHALLENGE_DESC_SLED_RAMP";

	public const string T_CHALLENGE_DESC_SLEEP_LIGHTNING = "T_CHALLENGE_DESC_SLEEP_LIGHTNING";

	public const string T_CHALLENGE_DESC_SNOWBALL = "T_CHALLENGE_DESC_SNOWBALL";

	public const string T_CHALLENGE_DESC_SNOWBALL_ALL = "T_CHALLENGE_DESC_SNOWBALL_ALL";

	public const string T_CHALLENGE_DESC_SNOWBALL_RESCUE = "T_CHALLENGE_DESC_SNOWBALL_RESCUE";

	public const string T_CHALLENGE_DESC_SNOWMAN = "T_CHALLENGE_DESC_SNOWMAN";

	public const string T_CHALLENGE_DESC_SNOWMAN_ROLL = "T_CHALLENGE_DESC_SNOWMAN_ROLL";

	public const string T_CHALLENGE_DESC_SOMERSAULT = "T_CHALLENGE_DESC_SOMERSAULT";

	public const string T_CHALLENGE_DESC_SPLIT_CLOUDS = "T_CHALLENGE_DESC_SPLIT_CLOUDS";

	public const string T_CHALLENGE_DESC_START_RAMP = "T_CHALLENGE_DESC_START_RAMP";

	/// <summary>
	/// SWING and SWING_FULL_LOOP, like TURN_SHEEP and TURN_SHEEP_SINGLE below, repeat the
	/// base-plus-variant pattern. Any prefix test on the shorter key also catches the longer one.
	/// </summary>
	public const string T_CHALLENGE_DESC_SWING = "T_CHALLENGE_DESC_SWING";

	public const string T_CHALLENGE_DESC_SWING_FULL_LOOP = "T_CHALLENGE_DESC_SWING_FULL_LOOP";

	public const string T_CHALLENGE_DESC_THROW_SHEEP = "T_CHALLENGE_DESC_THROW_SHEEP";

	public const string T_CHALLENGE_DESC_TRAMPOLINE = "T_CHALLENGE_DESC_TRAMPOLINE";

	public const string T_CHALLENGE_DESC_TURN_SHEEP = "T_CHALLENGE_DESC_TURN_SHEEP";

	public const string T_CHALLENGE_DESC_TURN_SHEEP_SINGLE = "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE";

	public const string T_CHALLENGE_DESC_WATER_FLOWERS = "T_CHALLENGE_DESC_WATER_FLOWERS";

	/// <summary>
	/// T_CHALLENGE_DISCOUNT sorts after every T_CHALLENGE_DESC_ key because, after "T_CHALLENGE_D",
	/// 'I' comes after 'E'.
	/// </summary>
	public const string T_CHALLENGE_DISCOUNT = "T_CHALLENGE_DISCOUNT";

	/// <summary>
	/// These four gem variants mirror the T_CHALLENGE_DESC_COLLECT_ keys suffix for suffix, so for
	/// every resource there is one ordinary and one gem description key.
	/// </summary>
	public const string T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS";

	public const string T_CHALLENGE_GEM_DESC_COLLECT_PETALS = "T_CHALLENGE_GEM_DESC_COLLECT_PETALS";

	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOD = "T_CHALLENGE_GEM_DESC_COLLECT_WOOD";

	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOL = "T_CHALLENGE_GEM_DESC_COLLECT_WOOL";

	/// <summary>
	/// T_CHALLENGE_HEADLINE is a prefix of T_CHALLENGE_HEADLINE_NEW. Code that matches by prefix
	/// rather than by exact value would not tell the two apart.
	/// </summary>
	public const string T_CHALLENGE_HEADLINE = "T_CHALLENGE_HEADLINE";

	public const string T_CHALLENGE_HEADLINE_NEW = "T_CHALLENGE_HEADLINE_NEW";

	public const string T_CHALLENGE_SOLVED = "T_CHALLENGE_SOLVED";

	/// <summary>
	/// The T_CLOUD_ prefix covers 34 keys, from CHECK to UPLOAD. They include a CONFLICT_ subgroup
	/// of four, parallel ERROR_ and SUCCESS_ sets, two ICON_ keys and several single labels.
	/// </summary>
	public const string T_CLOUD_CHECK = "T_CLOUD_CHECK";

	public const string T_CLOUD_CLOUD = "T_CLOUD_CLOUD";

	public const string T_CLOUD_CONFLICT_DEVICE = "T_CLOUD_CONFLICT_DEVICE";

	public const string T_CLOUD_CONFLICT_HEADLINE = "T_CLOUD_CONFLICT_HEADLINE";

	public const string T_CLOUD_CONFLICT_IN_CLOUD = "T_CLOUD_CONFLICT_IN_CLOUD";

	public const string T_CLOUD_CONFLICT_SAVE = "T_CLOUD_CONFLICT_SAVE";

	public const string T_CLOUD_DOWNLOAD = "T_CLOUD_DOWNLOAD";

	public const string T_CLOUD_ENABLE = "T_CLOUD_ENABLE";

	/// <summary>
	/// ERROR_ and SUCCESS_ each come in three variants, DOWNLOAD, SYNC and UPLOAD, so every
	/// operation has one key per outcome. Swapping "ERROR" for "SUCCESS" in a value gives its
	/// partner: T_CLOUD_ERROR_SYNC pairs with T_CLOUD_SUCCESS_SYNC.
	/// </summary>
	public const string T_CLOUD_ERROR_DOWNLOAD = "T_CLOUD_ERROR_DOWNLOAD";

	public const string T_CLOUD_ERROR_SYNC = "T_CLOUD_ERROR_SYNC";

	public const string T_CLOUD_ERROR_UPLOAD = "T_CLOUD_ERROR_UPLOAD";

	public const string T_CLOUD_EXISTING_MAPSAVE = "T_CLOUD_EXISTING_MAPSAVE";

	public const string T_CLOUD_EXISTING_PROFILE = "T_CLOUD_EXISTING_PROFILE";

	/// <summary>
	/// The FIRST_START keys are numbered without padding and without an underscore before the
	/// digit. So "T_CLOUD_FIRST_START" + 1 gives T_CLOUD_FIRST_START1, while the two-digit
	/// formatting used for the adventure and loading keys would give "T_CLOUD_FIRST_START01", which
	/// matches nothing here. The unnumbered T_CLOUD_FIRST_START is a third, separate key.
	/// </summary>
	public const string T_CLOUD_FIRST_START = "T_CLOUD_FIRST_START";

	public const string T_CLOUD_FIRST_START1 = "T_CLOUD_FIRST_START1";

	public const string T_CLOUD_FIRST_START2 = "T_CLOUD_FIRST_START2";

	/// <summary>
	/// T_CLOUD_ICON_DOWNLOAD and T_CLOUD_ICON_UPLOAD are separate from the plain T_CLOUD_DOWNLOAD
	/// and T_CLOUD_UPLOAD keys.
	/// </summary>
	public const string T_CLOUD_ICON_DOWNLOAD = "T_CLOUD_ICON_DOWNLOAD";

	public const string T_CLOUD_ICON_UPLOAD = "T_CLOUD_ICON_UPLOAD";

	public const string T_CLOUD_LAST_MODIFIED = "T_CLOUD_LAST_MODIFIED";

	/// <summary>
	/// These two loading-screen hints use unpadded single digits after an underscore (_1, _2).
	/// T_LOADING_HINT_ further down uses two digits, so one index formatter cannot serve both
	/// series: n = 1 needs "1" here and "01" there.
	/// </summary>
	public const string T_CLOUD_LOADING_SCREEN_HINT_1 = "T_CLOUD_LOADING_SCREEN_HINT_1";

	public const string T_CLOUD_LOADING_SCREEN_HINT_2 = "T_CLOUD_LOADING_SCREEN_HINT_2";

	public const string T_CLOUD_LOCAL = "T_CLOUD_LOCAL";

	public const string T_CLOUD_NETWORK_ERROR = "T_CLOUD_NETWORK_ERROR";

	public const string T_CLOUD_NO_SAVE = "T_CLOUD_NO_SAVE";

	public const string T_CLOUD_PLAYTIME = "T_CLOUD_PLAYTIME";

	/// <summary>
	/// SAVE_CLOUD and SAVE_LOCAL are separate from the bare T_CLOUD_CLOUD and T_CLOUD_LOCAL keys
	/// above. Each of the four is its own string.
	/// </summary>
	public const string T_CLOUD_SAVE_CLOUD = "T_CLOUD_SAVE_CLOUD";

	public const string T_CLOUD_SAVE_LOCAL = "T_CLOUD_SAVE_LOCAL";

	public const string T_CLOUD_SETTINGS_HEADLINE = "T_CLOUD_SETTINGS_HEADLINE";

	public const string T_CLOUD_SETTINGS_TEXT = "T_CLOUD_SETTINGS_TEXT";

	public const string T_CLOUD_SUCCESS_DOWNLOAD = "T_CLOUD_SUCCESS_DOWNLOAD";

	public const string T_CLOUD_SUCCESS_SYNC = "T_CLOUD_SUCCESS_SYNC";

	public const string T_CLOUD_SUCCESS_UPLOAD = "T_CLOUD_SUCCESS_UPLOAD";

	public const string T_CLOUD_SYNCHRONIZE = "T_CLOUD_SYNCHRONIZE";

	public const string T_CLOUD_UPLOAD = "T_CLOUD_UPLOAD";

	/// <summary>
	/// The T_CONTROLS_ prefix covers eleven keys, from BACK to ZOOM. In ordinal order CANCEL,
	/// CONFIRM and CONTINUE sort by their third letter, which is why CANCEL leads.
	/// </summary>
	public const string T_CONTROLS_BACK = "T_CONTROLS_BACK";

	public const string T_CONTROLS_CANCEL = "T_CONTROLS_CANCEL";

	public const string T_CONTROLS_CONFIRM = "T_CONTROLS_CONFIRM";

	public const string T_CONTROLS_CONTINUE = "T_CONTROLS_CONTINUE";

	public const string T_CONTROLS_MENU = "T_CONTROLS_MENU";

	public const string T_CONTROLS_MOVE = "T_CONTROLS_MOVE ";

	public const string T_CONTROLS_PAUSE = "T_CONTROLS_PAUSE";

	public const string T_CONTROLS_QUIT = "T_CONTROLS_QUIT";

	public const string T_CONTROLS_SELECT = "T_CONTROLS_SELECT";

	public const string T_CONTROLS_START = "T_CONTROLS_START";

	public const string T_CONTROLS_ZOOM = "T_CONTROLS_ZOOM";

	/// <summary>
	/// The four cross-promotion keys use the suffixes HEADER, LATER, TEXT and YES. The like-prompt
	/// group at T_FACEBOOK_LIKE_ and the rating group at T_RATING_ reuse that vocabulary, the
	/// rating group adding LATER_OLD.
	/// </summary>
	public const string T_CROSS_PROMO_HEADER = "T_CROSS_PROMO_HEADER";

	public const string T_CROSS_PROMO_LATER = "T_CROSS_PROMO_LATER";

	public const string T_CROSS_PROMO_TEXT = "T_CROSS_PROMO_TEXT";

	public const string T_CROSS_PROMO_YES = "T_CROSS_PROMO_YES";

	/// <summary>
	/// T_DAY and T_DAYS are two distinct keys for singular and plural. Nothing in this class
	/// chooses between them, so the choice by count belongs to the code that uses them. T_DAY is
	/// also a prefix of T_DAYS.
	/// </summary>
	public const string T_DAILY_REWARD = "T_DAILY_REWARD";

	public const string T_DAY = "T_DAY";

	public const string T_DAYS = "T_DAYS";

	public const string T_DOUBLE_REWARD = "T_DOUBLE_REWARD";

	/// <summary>
	/// TEXT is listed before TITLE, as in many pairs below, because at the fourth letter 'X' and
	/// 'T'... rather, because 'E' sorts before 'I' at the second letter. This order comes from
	/// sorting, not from how the two are laid out on screen.
	/// </summary>
	public const string T_ENVIRONMENT_CHANGED_TEXT = "T_ENVIRONMENT_CHANGED_TEXT";

	public const string T_ENVIRONMENT_CHANGED_TITLE = "T_ENVIRONMENT_CHANGED_TITLE";

	/// <summary>
	/// This group holds eight keys: six sharing the _LIKE prefix (the bare key plus HEADER, LATER,
	/// SHORT, TEXT and YES) and two REWARD_ keys, QUESTION and TEXT. The bare LIKE key is a prefix
	/// of the other five LIKE values.
	/// </summary>
	public const string T_FACEBOOK_LIKE = "T_FACEBOOK_LIKE";

	public const string T_FACEBOOK_LIKE_HEADER = "T_FACEBOOK_LIKE_HEADER";

	public const string T_FACEBOOK_LIKE_LATER = "T_FACEBOOK_LIKE_LATER";

	public const string T_FACEBOOK_LIKE_SHORT = "T_FACEBOOK_LIKE_SHORT";

	public const string T_FACEBOOK_LIKE_TEXT = "T_FACEBOOK_LIKE_TEXT";

	public const string T_FACEBOOK_LIKE_YES = "T_FACEBOOK_LIKE_YES";

	public const string T_FACEBOOK_REWARD_QUESTION = "T_FACEBOOK_REWARD_QUESTION";

	public const string T_FACEBOOK_REWARD_TEXT = "T_FACEBOOK_REWARD_TEXT";

	/// <summary>
	/// The five T_FORCED_ADS_ keys (CONTINUE, FREE, HEADER, PAY, TEXT) share FREE, HEADER, PAY and
	/// TEXT with the T_REMOVE_ADS_ group further down. Each pair is still two different strings,
	/// one per prefix.
	/// </summary>
	public const string T_FORCED_ADS_CONTINUE = "T_FORCED_ADS_CONTINUE";

	public const string T_FORCED_ADS_FREE = "T_FORCED_ADS_FREE";

	public const string T_FORCED_ADS_HEADER = "T_FORCED_ADS_HEADER";

	public const string T_FORCED_ADS_PAY = "T_FORCED_ADS_PAY";

	public const string T_FORCED_ADS_TEXT = "T_FORCED_ADS_TEXT";

	/// <summary>
	/// T_FREE is separate from T_PRICE_FREE, T_FORCED_ADS_FREE and T_REMOVE_ADS_FREE. These are
	/// four distinct strings that all end in FREE.
	/// </summary>
	public const string T_FREE = "T_FREE";

	/// <summary>
	/// The T_GAMECENTER_ prefix covers eight keys: six ERROR_ variants plus OK and TITLE.
	/// StartsWith("T_GAMECENTER_ERROR_") selects exactly the six error keys.
	/// </summary>
	public const string T_GAMECENTER_ERROR_AUTHENTICATING = "T_GAMECENTER_ERROR_AUTHENTICATING";

	public const string T_GAMECENTER_ERROR_CANCELLED = "T_GAMECENTER_ERROR_CANCELLED";

	public const string T_GAMECENTER_ERROR_CHALLENGE_INVALID = "T_GAMECENTER_ERROR_CHALLENGE_INVALID";

	public const string T_GAMECENTER_ERROR_GENERIC = "T_GAMECENTER_ERROR_GENERIC";

	public const string T_GAMECENTER_ERROR_NOT_AUTHENTICATED = "T_GAMECENTER_ERROR_NOT_AUTHENTICATED";

	public const string T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION = "T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION";

	public const string T_GAMECENTER_OK = "T_GAMECENTER_OK";

	public const string T_GAMECENTER_TITLE = "T_GAMECENTER_TITLE";

	/// <summary>
	/// The eight T_GAMEPAD_HINT_ keys sit between the T_GAMECENTER_ and T_GAME_SCREENSHOT_ keys
	/// because, after "T_GAME", 'C' sorts before 'P', which sorts before '_'. They are two
	/// LONGPRESS_ keys, two CLOUD_ keys, two SHEEP_ keys, plus DELETE and RANDOMIZE_PROP.
	/// </summary>
	public const string T_GAMEPAD_HINT_CLOUD_LIGHTNING = "T_GAMEPAD_HINT_CLOUD_LIGHTNING";

	public const string T_GAMEPAD_HINT_CLOUD_SPLIT = "T_GAMEPAD_HINT_CLOUD_SPLIT";

	public const string T_GAMEPAD_HINT_DELETE = "T_GAMEPAD_HINT_DELETE";

	public const string T_GAMEPAD_HINT_LONGPRESS_OBJECT = "T_GAMEPAD_HINT_LONGPRESS_OBJECT";

	public const string T_GAMEPAD_HINT_LONGPRESS_SHEEP = "T_GAMEPAD_HINT_LONGPRESS_SHEEP";

	public const string T_GAMEPAD_HINT_RANDOMIZE_PROP = "T_GAMEPAD_HINT_RANDOMIZE_PROP";

	public const string T_GAMEPAD_HINT_SHEEP_TAILSHOT = "T_GAMEPAD_HINT_SHEEP_TAILSHOT";

	public const string T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT = "T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT";

	/// <summary>
	/// The three screenshot keys are FAILED, SUCCESS and TO_GALLERY, one string for each outcome.
	/// </summary>
	public const string T_GAME_SCREENSHOT_FAILED = "T_GAME_SCREENSHOT_FAILED";

	public const string T_GAME_SCREENSHOT_SUCCESS = "T_GAME_SCREENSHOT_SUCCESS";

	public const string T_GAME_SCREENSHOT_TO_GALLERY = "T_GAME_SCREENSHOT_TO_GALLERY";

	public const string T_GEM_POPUP_HEADLINE = "T_GEM_POPUP_HEADLINE";

	/// <summary>
	/// Two prefixes differ only by an S. StartsWith("T_GIFTS_") matches the four keys here.
	/// StartsWith("T_GIFT_") matches the three after them. StartsWith("T_GIFT") matches all seven
	/// but not T_GIVE_FRIEND, which differs at the fourth letter.
	/// </summary>
	public const string T_GIFTS_ASK_HEADLINE = "T_GIFTS_ASK_HEADLINE";

	public const string T_GIFTS_INGOING_REQUEST = "T_GIFTS_INGOING_REQUEST";

	public const string T_GIFTS_OUTGOING_REQUEST = "T_GIFTS_OUTGOING_REQUEST";

	public const string T_GIFTS_OVERVIEW_HEADLINE = "T_GIFTS_OVERVIEW_HEADLINE";

	public const string T_GIFT_ACCEPT = "T_GIFT_ACCEPT";

	public const string T_GIFT_INGOING_GIFT = "T_GIFT_INGOING_GIFT";

	public const string T_GIFT_REJECT = "T_GIFT_REJECT";

	public const string T_GIVE_FRIEND = "T_GIVE_FRIEND";

	/// <summary>
	/// These five analytics-consent keys include both TEXT and TEXT_SHORT, two separate strings
	/// that share a prefix, followed by TITLE and the YES/NO answers.
	/// </summary>
	public const string T_GOOGLE_ANALYTICS_NO = "T_GOOGLE_ANALYTICS_NO";

	public const string T_GOOGLE_ANALYTICS_TEXT = "T_GOOGLE_ANALYTICS_TEXT";

	public const string T_GOOGLE_ANALYTICS_TEXT_SHORT = "T_GOOGLE_ANALYTICS_TEXT_SHORT";

	public const string T_GOOGLE_ANALYTICS_TITLE = "T_GOOGLE_ANALYTICS_TITLE";

	public const string T_GOOGLE_ANALYTICS_YES = "T_GOOGLE_ANALYTICS_YES";

	/// <summary>
	/// GUEST, LOGIN, LOGIN_TEXT, LOGIN_TITLE and LOGOUT make up the five sign-in keys. LOGIN is a
	/// prefix of LOGIN_TEXT and LOGIN_TITLE, while LOGOUT is not, because the two differ at the
	/// fourth character.
	/// </summary>
	public const string T_GOOGLE_GUEST = "T_GOOGLE_GUEST";

	public const string T_GOOGLE_LOGIN = "T_GOOGLE_LOGIN";

	public const string T_GOOGLE_LOGIN_TEXT = "T_GOOGLE_LOGIN_TEXT";

	public const string T_GOOGLE_LOGIN_TITLE = "T_GOOGLE_LOGIN_TITLE";

	public const string T_GOOGLE_LOGOUT = "T_GOOGLE_LOGOUT";

	/// <summary>
	/// The T_HINT_ prefix covers 23 keys. Several of its words, such as COLD, HUNGRY and THIRSTY,
	/// reappear as separate T_OVERVIEW_ keys, and others, such as DISRUPT and ROLL, reappear under
	/// T_TUTORIAL_. A word shared across groups still means a different string in each.
	/// </summary>
	public const string T_HINT_COLD = "T_HINT_COLD";

	public const string T_HINT_DISRUPT = "T_HINT_DISRUPT";

	public const string T_HINT_DRINK = "T_HINT_DRINK";

	public const string T_HINT_EAT = "T_HINT_EAT";

	public const string T_HINT_FEED_FLOWERS = "T_HINT_FEED_FLOWERS";

	public const string T_HINT_HAPPY_STARS = "T_HINT_HAPPY_STARS";

	public const string T_HINT_HAT = "T_HINT_HAT";

	public const string T_HINT_HEART = "T_HINT_HEART";

	public const string T_HINT_HUNGRY = "T_HINT_HUNGRY";

	public const string T_HINT_LONGPRESS_ITEM = "T_HINT_LONGPRESS_ITEM";

	public const string T_HINT_MERGE_CLOUDS = "T_HINT_MERGE_CLOUDS";

	public const string T_HINT_PICK_FLOWERS = "T_HINT_PICK_FLOWERS";

	public const string T_HINT_PLANT_FLOWERS = "T_HINT_PLANT_FLOWERS";

	public const string T_HINT_PLAY = "T_HINT_PLAY";

	public const string T_HINT_POISONED = "T_HINT_POISONED";

	/// <summary>
	/// PUDDLES_LARGE and PUDDLES_SMALL spell PUDDLES with an S, while the tutorial series uses
	/// PUDDLE_LARGE_ and PUDDLE_SMALL_ without one. Building one key from the other means changing
	/// the word as well as the prefix.
	/// </summary>
	public const string T_HINT_PUDDLES_LARGE = "T_HINT_PUDDLES_LARGE";

	public const string T_HINT_PUDDLES_SMALL = "T_HINT_PUDDLES_SMALL";

	public const string T_HINT_ROLL = "T_HINT_ROLL";

	public const string T_HINT_THIRSTY = "T_HINT_THIRSTY";

	public const string T_HINT_THROW = "T_HINT_THROW";

	public const string T_HINT_TURN = "T_HINT_TURN";

	public const string T_HINT_WOOD = "T_HINT_WOOD";

	public const string T_HINT_WOOL = "T_HINT_WOOL";

	/// <summary>
	/// The five T_IAP_ keys form NAME/TEXT pairs for a gem package and for ad removal, plus one
	/// text for restoring transactions. They are separate from the T_INAPP_ keys after them and
	/// from the T_RESTORE_TRANSACTIONS keys further down.
	/// </summary>
	public const string T_IAP_GEM_PACKAGE_NAME = "T_IAP_GEM_PACKAGE_NAME";

	public const string T_IAP_GEM_PACKAGE_TEXT = "T_IAP_GEM_PACKAGE_TEXT";

	public const string T_IAP_REMOVE_ADS_NAME = "T_IAP_REMOVE_ADS_NAME";

	public const string T_IAP_REMOVE_ADS_TEXT = "T_IAP_REMOVE_ADS_TEXT";

	public const string T_IAP_RESTORE_TRANSACTIONS_TEXT = "T_IAP_RESTORE_TRANSACTIONS_TEXT";

	public const string T_INAPP_BUY = "T_INAPP_BUY";

	public const string T_INAPP_BUY_SHORT = "T_INAPP_BUY_SHORT";

	public const string T_INAPP_FAILED = "T_INAPP_FAILED";

	public const string T_INAPP_GET_IT = "T_INAPP_GET_IT";

	/// <summary>
	/// PURCHASES_FINISHED is listed before PURCHASE_POPUP because 'S' sorts before '_' at the first
	/// differing character, the same rule that orders BREAK_EGGS and BREAK_EGG_FALL.
	/// </summary>
	public const string T_INAPP_PURCHASES_FINISHED = "T_INAPP_PURCHASES_FINISHED";

	public const string T_INAPP_PURCHASE_POPUP = "T_INAPP_PURCHASE_POPUP";

	public const string T_INAPP_THANKS = "T_INAPP_THANKS";

	public const string T_INFO_COPYRIGHT = "T_INFO_COPYRIGHT";

	public const string T_INFO_DISCLAIMER_FLURRY = "T_INFO_DISCLAIMER_FLURRY";

	public const string T_INFO_DISCLAIMER_GOOGLE = "T_INFO_DISCLAIMER_GOOGLE";

	public const string T_INFO_DISCLAIMER_KIIP = "T_INFO_DISCLAIMER_KIIP";

	public const string T_INFO_DISCLAIMER_SPONSORPAY = "T_INFO_DISCLAIMER_SPONSORPAY";

	public const string T_INFO_DISCLAIMER_SUPERSONIC = "T_INFO_DISCLAIMER_SUPERSONIC";

	public const string T_INFO_FONT_BM_HANNA = "T_INFO_FONT_BM_HANNA";

	public const string T_INFO_FONT_CHONBURI = "T_INFO_FONT_CHONBURI";

	public const string T_INFO_FONT_LUCKIEST_GUY = "T_INFO_FONT_LUCKIEST_GUY";

	public const string T_INFO_FONT_M_PLUS_2P = "T_INFO_FONT_M_PLUS_2P";

	public const string T_INFO_FONT_SOURCE_HAN_SANS = "T_INFO_FONT_SOURCE_HAN_SANS";

	public const string T_INFO_FONT_TITAN_ONE = "T_INFO_FONT_TITAN_ONE";

	public const string T_INFO_HEADER = "T_INFO_HEADER";

	public const string T_INFO_OK = "T_INFO_OK";

	public const string T_INFO_PRIVACY_POLICY = "T_INFO_PRIVACY_POLICY";

	public const string T_INFO_SUPPORT_EMAIL = "T_INFO_SUPPORT_EMAIL";

	public const string T_INFO_TITLE = "T_INFO_TITLE";

	public const string T_INFO_VENDOR = "T_INFO_VENDOR";

	public const string T_INNAPP_REMOVE_ADS = "T_INNAPP_REMOVE_ADS";

	public const string T_INTERSTITIAL_COUNTDOWN = "T_INTERSTITIAL_COUNTDOWN";

	/// <summary>
	/// Item descriptions (40 keys) and item names (111 keys) do not match one to one.
	/// "T_ITEM_NAME_SLED" with NAME replaced by DESC gives T_ITEM_DESC_SLED, which exists here.
	/// "T_ITEM_NAME_AXE" gives "T_ITEM_DESC_AXE", which does not. Some description keys, such as
	/// FOOD, DRINK and HEADGEAR, have no name key with the same suffix.
	/// </summary>
	public const string T_ITEM_DESC_APPLE_TREE_SEEDLING = "T_ITEM_DESC_APPLE_TREE_SEEDLING";

	public const string T_ITEM_DESC_BANANA_TREE_SEEDLING = "T_ITEM_DESC_BANANA_TREE_SEEDLING";

	public const string T_ITEM_DESC_BLACKBERRY_BUSH = "T_ITEM_DESC_BLACKBERRY_BUSH";

	public const string T_ITEM_DESC_CAMPFIRE = "T_ITEM_DESC_CAMPFIRE";

	public const string T_ITEM_DESC_COFFEE = "T_ITEM_DESC_COFFEE";

	public const string T_ITEM_DESC_CONIFER = "T_ITEM_DESC_CONIFER";

	public const string T_ITEM_DESC_DECO = "T_ITEM_DESC_DECO";

	/// <summary>
	/// The four DECO_ descriptions, COWBOY, FARM, PIRATE and WINTER, use the same suffixes as the
	/// four scenario keys at T_SCENARIO_. For example, "T_ITEM_DESC_DECO_" + "PIRATE" and
	/// "T_SCENARIO_" + "PIRATE" both name constants.
	/// </summary>
	public const string T_ITEM_DESC_DECO_COWBOY = "T_ITEM_DESC_DECO_COWBOY";

	public const string T_ITEM_DESC_DECO_FARM = "T_ITEM_DESC_DECO_FARM";

	public const string T_ITEM_DESC_DECO_PIRATE = "T_ITEM_DESC_DECO_PIRATE";

	public const string T_ITEM_DESC_DECO_WINTER = "T_ITEM_DESC_DECO_WINTER";

	public const string T_ITEM_DESC_DRINK = "T_ITEM_DESC_DRINK";

	public const string T_ITEM_DESC_EASTER_BASKET = "T_ITEM_DESC_EASTER_BASKET";

	public const string T_ITEM_DESC_EASTER_BUSH = "T_ITEM_DESC_EASTER_BUSH";

	public const string T_ITEM_DESC_EASTER_HEAD = "T_ITEM_DESC_EASTER_HEAD";

	public const string T_ITEM_DESC_FABERGE_EGG = "T_ITEM_DESC_FABERGE_EGG";

	public const string T_ITEM_DESC_FLOWERS = "T_ITEM_DESC_FLOWERS";

	public const string T_ITEM_DESC_FOOD = "T_ITEM_DESC_FOOD";

	public const string T_ITEM_DESC_GOBLET = "T_ITEM_DESC_GOBLET";

	public const string T_ITEM_DESC_GRASS = "T_ITEM_DESC_GRASS";

	public const string T_ITEM_DESC_HEADGEAR = "T_ITEM_DESC_HEADGEAR";

	public const string T_ITEM_DESC_HERBS = "T_ITEM_DESC_HERBS";

	public const string T_ITEM_DESC_HOT_WATER_BOTTLE = "T_ITEM_DESC_HOT_WATER_BOTTLE";

	public const string T_ITEM_DESC_INJECTION = "T_ITEM_DESC_INJECTION";

	public const string T_ITEM_DESC_JUMP = "T_ITEM_DESC_JUMP";

	/// <summary>
	/// NEW_SHEEP has an item description key, an item name key and the challenge key
	/// T_CHALLENGE_DESC_NEW_SHEEP: three distinct strings with one shared suffix. TRADE_SHEEP
	/// likewise has both a DESC and a NAME key.
	/// </summary>
	public const string T_ITEM_DESC_NEW_SHEEP = "T_ITEM_DESC_NEW_SHEEP";

	public const string T_ITEM_DESC_NO_HAT = "T_ITEM_DESC_NO_HAT";

	public const string T_ITEM_DESC_OVEN = "T_ITEM_DESC_OVEN";

	public const string T_ITEM_DESC_PARROT = "T_ITEM_DESC_PARROT";

	public const string T_ITEM_DESC_PERFUME = "T_ITEM_DESC_PERFUME";

	public const string T_ITEM_DESC_SCISSORS = "T_ITEM_DESC_SCISSORS";

	public const string T_ITEM_DESC_SEESAW = "T_ITEM_DESC_SEESAW";

	public const string T_ITEM_DESC_SHEEP_COLOR = "T_ITEM_DESC_SHEEP_COLOR";

	public const string T_ITEM_DESC_SLED = "T_ITEM_DESC_SLED";

	public const string T_ITEM_DESC_SWING = "T_ITEM_DESC_SWING";

	public const string T_ITEM_DESC_TRADE_SHEEP = "T_ITEM_DESC_TRADE_SHEEP";

	public const string T_ITEM_DESC_TRAMPOLINE = "T_ITEM_DESC_TRAMPOLINE";

	public const string T_ITEM_DESC_TREE = "T_ITEM_DESC_TREE";

	public const string T_ITEM_DESC_WATERING_CAN = "T_ITEM_DESC_WATERING_CAN";

	public const string T_ITEM_DESC_WELL = "T_ITEM_DESC_WELL";

	/// <summary>
	/// The T_ITEM_NAME_ prefix covers 111 keys, from ANCHOR to WOOLLEN_CAP, including a 14-key
	/// SHEEP_COLOR run and six numbered FEMALE_HAT keys.
	/// </summary>
	public const string T_ITEM_NAME_ANCHOR = "T_ITEM_NAME_ANCHOR";

	public const string T_ITEM_NAME_APPLE = "T_ITEM_NAME_APPLE";

	public const string T_ITEM_NAME_APPLE_TREE_SEEDLING = "T_ITEM_NAME_APPLE_TREE_SEEDLING";

	public const string T_ITEM_NAME_AXE = "T_ITEM_NAME_AXE";

	public const string T_ITEM_NAME_BANANA = "T_ITEM_NAME_BANANA";

	public const string T_ITEM_NAME_BANANA_TREE_SEEDLING = "T_ITEM_NAME_BANANA_TREE_SEEDLING";

	public const string T_ITEM_NAME_BARREL = "T_ITEM_NAME_BARREL";

	public const string T_ITEM_NAME_BARROW = "T_ITEM_NAME_BARROW";

	public const string T_ITEM_NAME_BASEBALL_CAP = "T_ITEM_NAME_BASEBALL_CAP";

	public const string T_ITEM_NAME_BERET = "T_ITEM_NAME_BERET";

	public const string T_ITEM_NAME_BIRDHOUSE = "T_ITEM_NAME_BIRDHOUSE";

	public const string T_ITEM_NAME_BLACKBERRY = "T_ITEM_NAME_BLACKBERRY";

	public const string T_ITEM_NAME_BLACKBERRY_BUSH = "T_ITEM_NAME_BLACKBERRY_BUSH";

	public const string T_ITEM_NAME_BOTTLE = "T_ITEM_NAME_BOTTLE";

	/// <summary>
	/// BOTTLE and BOTTLES are two different keys. The word also occurs inside MILK_BOTTLE,
	/// HOT_WATER_BOTTLE and SHIP_IN_A_BOTTLE, so Contains("BOTTLE") matches five item-name keys
	/// while an exact comparison matches one.
	/// </summary>
	public const string T_ITEM_NAME_BOTTLES = "T_ITEM_NAME_BOTTLES";

	public const string T_ITEM_NAME_BROKEN_BARREL = "T_ITEM_NAME_BROKEN_BARREL";

	public const string T_ITEM_NAME_BROKEN_WHEEL = "T_ITEM_NAME_BROKEN_WHEEL";

	public const string T_ITEM_NAME_CACTUS = "T_ITEM_NAME_CACTUS";

	public const string T_ITEM_NAME_CAMPFIRE = "T_ITEM_NAME_CAMPFIRE";

	public const string T_ITEM_NAME_CHINESE_HAT = "T_ITEM_NAME_CHINESE_HAT";

	public const string T_ITEM_NAME_COFFEE = "T_ITEM_NAME_COFFEE";

	public const string T_ITEM_NAME_CONIFER = "T_ITEM_NAME_CONIFER";

	public const string T_ITEM_NAME_COWBOY_HAT = "T_ITEM_NAME_COWBOY_HAT";

	public const string T_ITEM_NAME_EARMUFFS = "T_ITEM_NAME_EARMUFFS";

	public const string T_ITEM_NAME_EASTER_BASKET = "T_ITEM_NAME_EASTER_BASKET";

	public const string T_ITEM_NAME_EASTER_BUSH = "T_ITEM_NAME_EASTER_BUSH";

	public const string T_ITEM_NAME_EASTER_HEAD = "T_ITEM_NAME_EASTER_HEAD";

	public const string T_ITEM_NAME_FABERGE_EGG = "T_ITEM_NAME_FABERGE_EGG";

	public const string T_ITEM_NAME_FEATHER_HAT = "T_ITEM_NAME_FEATHER_HAT";

	/// <summary>
	/// FEMALE_HAT_01 to FEMALE_HAT_06 use two-digit suffixes. Formatting n from 1 to 6 with "D2"
	/// reaches every one, and n = 7 reaches none.
	/// </summary>
	public const string T_ITEM_NAME_FEMALE_HAT_01 = "T_ITEM_NAME_FEMALE_HAT_01";

	public const string T_ITEM_NAME_FEMALE_HAT_02 = "T_ITEM_NAME_FEMALE_HAT_02";

	public const string T_ITEM_NAME_FEMALE_HAT_03 = "T_ITEM_NAME_FEMALE_HAT_03";

	public const string T_ITEM_NAME_FEMALE_HAT_04 = "T_ITEM_NAME_FEMALE_HAT_04";

	public const string T_ITEM_NAME_FEMALE_HAT_05 = "T_ITEM_NAME_FEMALE_HAT_05";

	public const string T_ITEM_NAME_FEMALE_HAT_06 = "T_ITEM_NAME_FEMALE_HAT_06";

	public const string T_ITEM_NAME_FENCE = "T_ITEM_NAME_FENCE";

	public const string T_ITEM_NAME_FIGUREHEAD = "T_ITEM_NAME_FIGUREHEAD";

	public const string T_ITEM_NAME_FISH_TRAP = "T_ITEM_NAME_FISH_TRAP";

	public const string T_ITEM_NAME_FLOPPY_HAT = "T_ITEM_NAME_FLOPPY_HAT";

	public const string T_ITEM_NAME_FLOWERS = "T_ITEM_NAME_FLOWERS";

	public const string T_ITEM_NAME_FOOTBALL_HELMET = "T_ITEM_NAME_FOOTBALL_HELMET";

	public const string T_ITEM_NAME_FUR_HAT = "T_ITEM_NAME_FUR_HAT";

	public const string T_ITEM_NAME_GOBLET = "T_ITEM_NAME_GOBLET";

	public const string T_ITEM_NAME_GOLD = "T_ITEM_NAME_GOLD";

	public const string T_ITEM_NAME_GRASS = "T_ITEM_NAME_GRASS";

	/// <summary>
	/// These two keys put HAT_ right after the item prefix, while most hat keys end in _HAT, and
	/// some, such as BERET and SOMBRERO, contain neither. No single name pattern picks out all hat
	/// items from these constants.
	/// </summary>
	public const string T_ITEM_NAME_HAT_BUNNY_EARS = "T_ITEM_NAME_HAT_BUNNY_EARS";

	public const string T_ITEM_NAME_HAT_EASTER_BONNET = "T_ITEM_NAME_HAT_EASTER_BONNET";

	public const string T_ITEM_NAME_HERBS = "T_ITEM_NAME_HERBS";

	public const string T_ITEM_NAME_HEYLEVERS = "T_ITEM_NAME_HEYLEVERS";

	public const string T_ITEM_NAME_HOT_WATER_BOTTLE = "T_ITEM_NAME_HOT_WATER_BOTTLE";

	public const string T_ITEM_NAME_ICE_SCULPTURE = "T_ITEM_NAME_ICE_SCULPTURE";

	public const string T_ITEM_NAME_ILLUMINATED_SHEEP = "T_ITEM_NAME_ILLUMINATED_SHEEP";

	public const string T_ITEM_NAME_INJECTION = "T_ITEM_NAME_INJECTION";

	public const string T_ITEM_NAME_JUMP = "T_ITEM_NAME_JUMP";

	public const string T_ITEM_NAME_LAMP = "T_ITEM_NAME_LAMP";

	public const string T_ITEM_NAME_LEATHER = "T_ITEM_NAME_LEATHER";

	public const string T_ITEM_NAME_MILK_BOTTLE = "T_ITEM_NAME_MILK_BOTTLE";

	public const string T_ITEM_NAME_NEW_SHEEP = "T_ITEM_NAME_NEW_SHEEP";

	public const string T_ITEM_NAME_NO_HAT = "T_ITEM_NAME_NO_HAT";

	public const string T_ITEM_NAME_OVEN = "T_ITEM_NAME_OVEN";

	public const string T_ITEM_NAME_PARROT = "T_ITEM_NAME_PARROT";

	public const string T_ITEM_NAME_PERFUME = "T_ITEM_NAME_PERFUME";

	public const string T_ITEM_NAME_PINWHEEL = "T_ITEM_NAME_PINWHEEL";

	public const string T_ITEM_NAME_PIRATE_HAT = "T_ITEM_NAME_PIRATE_HAT";

	public const string T_ITEM_NAME_RAIL = "T_ITEM_NAME_RAIL";

	public const string T_ITEM_NAME_SABER = "T_ITEM_NAME_SABER";

	public const string T_ITEM_NAME_SADDLE = "T_ITEM_NAME_SADDLE";

	/// <summary>
	/// SADDLE_2 uses an unpadded digit and there is no SADDLE_1; the first saddle key is the
	/// unnumbered T_ITEM_NAME_SADDLE.
	/// </summary>
	public const string T_ITEM_NAME_SADDLE_2 = "T_ITEM_NAME_SADDLE_2";

	public const string T_ITEM_NAME_SANTA_HAT = "T_ITEM_NAME_SANTA_HAT";

	public const string T_ITEM_NAME_SCARECROW = "T_ITEM_NAME_SCARECROW";

	public const string T_ITEM_NAME_SCARF_HAT = "T_ITEM_NAME_SCARF_HAT";

	public const string T_ITEM_NAME_SCISSORS = "T_ITEM_NAME_SCISSORS";

	public const string T_ITEM_NAME_SEESAW = "T_ITEM_NAME_SEESAW";

	/// <summary>
	/// The base key T_ITEM_NAME_SHEEP_COLOR is followed by 13 color variants.
	/// StartsWith("T_ITEM_NAME_SHEEP_COLOR_") matches the 13 variants but not the base key, which
	/// has no trailing underscore. Five variants begin BRIGHT_ and one begins DARK_, so BLUE and
	/// BRIGHT_BLUE are separate keys.
	/// </summary>
	public const string T_ITEM_NAME_SHEEP_COLOR = "T_ITEM_NAME_SHEEP_COLOR";

	public const string T_ITEM_NAME_SHEEP_COLOR_BEIGE = "T_ITEM_NAME_SHEEP_COLOR_BEIGE";

	public const string T_ITEM_NAME_SHEEP_COLOR_BLACK = "T_ITEM_NAME_SHEEP_COLOR_BLACK";

	public const string T_ITEM_NAME_SHEEP_COLOR_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BLUE";

	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE";

	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN";

	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN";

	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY";

	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE";

	public const string T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN = "T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN";

	public const string T_ITEM_NAME_SHEEP_COLOR_GREY = "T_ITEM_NAME_SHEEP_COLOR_GREY";

	public const string T_ITEM_NAME_SHEEP_COLOR_PINK = "T_ITEM_NAME_SHEEP_COLOR_PINK";

	public const string T_ITEM_NAME_SHEEP_COLOR_PURPLE = "T_ITEM_NAME_SHEEP_COLOR_PURPLE";

	public const string T_ITEM_NAME_SHEEP_COLOR_WHITE = "T_ITEM_NAME_SHEEP_COLOR_WHITE";

	public const string T_ITEM_NAME_SHEPHERD_HAT = "T_ITEM_NAME_SHEPHERD_HAT";

	public const string T_ITEM_NAME_SHIP_IN_A_BOTTLE = "T_ITEM_NAME_SHIP_IN_A_BOTTLE";

	public const string T_ITEM_NAME_SINGING_SANTA = "T_ITEM_NAME_SINGING_SANTA";

	public const string T_ITEM_NAME_SKELETON = "T_ITEM_NAME_SKELETON";

	public const string T_ITEM_NAME_SKI = "T_ITEM_NAME_SKI";

	public const string T_ITEM_NAME_SKULL = "T_ITEM_NAME_SKULL";

	public const string T_ITEM_NAME_SLED = "T_ITEM_NAME_SLED";

	public const string T_ITEM_NAME_SOLDIER_HAT = "T_ITEM_NAME_SOLDIER_HAT";

	public const string T_ITEM_NAME_SOMBRERO = "T_ITEM_NAME_SOMBRERO";

	public const string T_ITEM_NAME_STAKE = "T_ITEM_NAME_STAKE";

	public const string T_ITEM_NAME_STEERING_WHEEL = "T_ITEM_NAME_STEERING_WHEEL";

	public const string T_ITEM_NAME_STONE = "T_ITEM_NAME_STONE";

	public const string T_ITEM_NAME_STREET_LAMP = "T_ITEM_NAME_STREET_LAMP";

	public const string T_ITEM_NAME_SWING = "T_ITEM_NAME_SWING";

	public const string T_ITEM_NAME_TOP_HAT = "T_ITEM_NAME_TOP_HAT";

	public const string T_ITEM_NAME_TRADE_SHEEP = "T_ITEM_NAME_TRADE_SHEEP";

	public const string T_ITEM_NAME_TRAMPOLINE = "T_ITEM_NAME_TRAMPOLINE";

	public const string T_ITEM_NAME_TREASURE = "T_ITEM_NAME_TREASURE";

	public const string T_ITEM_NAME_TREE = "T_ITEM_NAME_TREE";

	public const string T_ITEM_NAME_VIKING_HELMET = "T_ITEM_NAME_VIKING_HELMET";

	public const string T_ITEM_NAME_WATERING_CAN = "T_ITEM_NAME_WATERING_CAN";

	public const string T_ITEM_NAME_WATER_BUCKET = "T_ITEM_NAME_WATER_BUCKET";

	public const string T_ITEM_NAME_WELL = "T_ITEM_NAME_WELL";

	public const string T_ITEM_NAME_WOOLLEN_CAP = "T_ITEM_NAME_WOOLLEN_CAP";

	/// <summary>
	/// The four unlock keys, LEVEL, PASTURE, SCENARIO and TUTORIAL, all share the T_ITEM_UNLOCK_BY_
	/// prefix, one key per unlock condition.
	/// </summary>
	public const string T_ITEM_UNLOCK_BY_LEVEL = "T_ITEM_UNLOCK_BY_LEVEL";

	public const string T_ITEM_UNLOCK_BY_PASTURE = "T_ITEM_UNLOCK_BY_PASTURE";

	public const string T_ITEM_UNLOCK_BY_SCENARIO = "T_ITEM_UNLOCK_BY_SCENARIO";

	public const string T_ITEM_UNLOCK_BY_TUTORIAL = "T_ITEM_UNLOCK_BY_TUTORIAL";

	/// <summary>
	/// The leave-game popup uses CONTENT and TITLE, where most other popups in this class use TEXT
	/// and TITLE. Code that builds the body key by appending "TEXT" gets no match here.
	/// </summary>
	public const string T_LEAVE_GAME_POPUP_CONTENT = "T_LEAVE_GAME_POPUP_CONTENT";

	public const string T_LEAVE_GAME_POPUP_TITLE = "T_LEAVE_GAME_POPUP_TITLE";

	public const string T_LEVELUP_ITEMS = "T_LEVELUP_ITEMS";

	public const string T_LEVELUP_TITLE = "T_LEVELUP_TITLE";

	/// <summary>
	/// T_LOADING is a prefix of the 13 T_LOADING_HINT_ keys. Those are numbered 01 to 13 with two
	/// digits, so n = 9 must become "09" and n = 10 becomes "10". An unpadded 9 gives
	/// "T_LOADING_HINT_9", which matches no constant.
	/// </summary>
	public const string T_LOADING = "T_LOADING";

	public const string T_LOADING_HINT_01 = "T_LOADING_HINT_01";

	public const string T_LOADING_HINT_02 = "T_LOADING_HINT_02";

	public const string T_LOADING_HINT_03 = "T_LOADING_HINT_03";

	public const string T_LOADING_HINT_04 = "T_LOADING_HINT_04";

	public const string T_LOADING_HINT_05 = "T_LOADING_HINT_05";

	public const string T_LOADING_HINT_06 = "T_LOADING_HINT_06";

	public const string T_LOADING_HINT_07 = "T_LOADING_HINT_07";

	public const string T_LOADING_HINT_08 = "T_LOADING_HINT_08";

	public const string T_LOADING_HINT_09 = "T_LOADING_HINT_09";

	public const string T_LOADING_HINT_10 = "T_LOADING_HINT_10";

	public const string T_LOADING_HINT_11 = "T_LOADING_HINT_11";

	public const string T_LOADING_HINT_12 = "T_LOADING_HINT_12";

	public const string T_LOADING_HINT_13 = "T_LOADING_HINT_13";

	public const string T_MARKETING_DESCRIPTION = "T_MARKETING_DESCRIPTION";

	public const string T_MARKETING_FEATURES = "T_MARKETING_FEATURES";

	/// <summary>
	/// The six T_MESSAGE_ keys form three pairs: controller CONNECTED/DISCONNECTED, GEM/GEMS, and
	/// RESOURCE_STORAGE_FULL with a matching _TEXT key. GEM and GEMS are separate strings, and the
	/// choice between them is left to the caller.
	/// </summary>
	public const string T_MESSAGE_CONTROLLER_CONNECTED = "T_MESSAGE_CONTROLLER_CONNECTED";

	public const string T_MESSAGE_CONTROLLER_DISCONNECTED = "T_MESSAGE_CONTROLLER_DISCONNECTED";

	public const string T_MESSAGE_GEM = "T_MESSAGE_GEM";

	public const string T_MESSAGE_GEMS = "T_MESSAGE_GEMS";

	public const string T_MESSAGE_RESOURCE_STORAGE_FULL = "T_MESSAGE_RESOURCE_STORAGE_FULL";

	public const string T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT = "T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT";

	/// <summary>
	/// T_MORE_GAMES is a prefix of T_MORE_GAMES_ASCII, so only an exact comparison tells the two
	/// keys apart.
	/// </summary>
	public const string T_MORE_GAMES = "T_MORE_GAMES";

	public const string T_MORE_GAMES_ASCII = "T_MORE_GAMES_ASCII";

	/// <summary>
	/// The female names are numbered 01 to 50. Formatting an index n from 1 to 50 with "D2" and
	/// appending it to "T_NAME_FEMALE_" reaches each key: n = 7 gives T_NAME_FEMALE_07 and n = 50
	/// gives T_NAME_FEMALE_50. n = 0 or n = 51 gives a string that matches nothing here.
	/// </summary>
	public const string T_NAME_FEMALE_01 = "T_NAME_FEMALE_01";

	public const string T_NAME_FEMALE_02 = "T_NAME_FEMALE_02";

	public const string T_NAME_FEMALE_03 = "T_NAME_FEMALE_03";

	public const string T_NAME_FEMALE_04 = "T_NAME_FEMALE_04";

	public const string T_NAME_FEMALE_05 = "T_NAME_FEMALE_05";

	public const string T_NAME_FEMALE_06 = "T_NAME_FEMALE_06";

	public const string T_NAME_FEMALE_07 = "T_NAME_FEMALE_07";

	public const string T_NAME_FEMALE_08 = "T_NAME_FEMALE_08";

	public const string T_NAME_FEMALE_09 = "T_NAME_FEMALE_09";

	public const string T_NAME_FEMALE_10 = "T_NAME_FEMALE_10";

	public const string T_NAME_FEMALE_11 = "T_NAME_FEMALE_11";

	public const string T_NAME_FEMALE_12 = "T_NAME_FEMALE_12";

	public const string T_NAME_FEMALE_13 = "T_NAME_FEMALE_13";

	public const string T_NAME_FEMALE_14 = "T_NAME_FEMALE_14";

	public const string T_NAME_FEMALE_15 = "T_NAME_FEMALE_15";

	public const string T_NAME_FEMALE_16 = "T_NAME_FEMALE_16";

	public const string T_NAME_FEMALE_17 = "T_NAME_FEMALE_17";

	public const string T_NAME_FEMALE_18 = "T_NAME_FEMALE_18";

	public const string T_NAME_FEMALE_19 = "T_NAME_FEMALE_19";

	public const string T_NAME_FEMALE_20 = "T_NAME_FEMALE_20";

	public const string T_NAME_FEMALE_21 = "T_NAME_FEMALE_21";

	public const string T_NAME_FEMALE_22 = "T_NAME_FEMALE_22";

	public const string T_NAME_FEMALE_23 = "T_NAME_FEMALE_23";

	public const string T_NAME_FEMALE_24 = "T_NAME_FEMALE_24";

	public const string T_NAME_FEMALE_25 = "T_NAME_FEMALE_25";

	public const string T_NAME_FEMALE_26 = "T_NAME_FEMALE_26";

	public const string T_NAME_FEMALE_27 = "T_NAME_FEMALE_27";

	public const string T_NAME_FEMALE_28 = "T_NAME_FEMALE_28";

	public const string T_NAME_FEMALE_29 = "T_NAME_FEMALE_29";

	public const string T_NAME_FEMALE_30 = "T_NAME_FEMALE_30";

	public const string T_NAME_FEMALE_31 = "T_NAME_FEMALE_31";

	public const string T_NAME_FEMALE_32 = "T_NAME_FEMALE_32";

	public const string T_NAME_FEMALE_33 = "T_NAME_FEMALE_33";

	public const string T_NAME_FEMALE_34 = "T_NAME_FEMALE_34";

	public const string T_NAME_FEMALE_35 = "T_NAME_FEMALE_35";

	public const string T_NAME_FEMALE_36 = "T_NAME_FEMALE_36";

	public const string T_NAME_FEMALE_37 = "T_NAME_FEMALE_37";

	public const string T_NAME_FEMALE_38 = "T_NAME_FEMALE_38";

	public const string T_NAME_FEMALE_39 = "T_NAME_FEMALE_39";

	public const string T_NAME_FEMALE_40 = "T_NAME_FEMALE_40";

	public const string T_NAME_FEMALE_41 = "T_NAME_FEMALE_41";

	public const string T_NAME_FEMALE_42 = "T_NAME_FEMALE_42";

	public const string T_NAME_FEMALE_43 = "T_NAME_FEMALE_43";

	public const string T_NAME_FEMALE_44 = "T_NAME_FEMALE_44";

	public const string T_NAME_FEMALE_45 = "T_NAME_FEMALE_45";

	public const string T_NAME_FEMALE_46 = "T_NAME_FEMALE_46";

	public const string T_NAME_FEMALE_47 = "T_NAME_FEMALE_47";

	public const string T_NAME_FEMALE_48 = "T_NAME_FEMALE_48";

	public const string T_NAME_FEMALE_49 = "T_NAME_FEMALE_49";

	public const string T_NAME_FEMALE_50 = "T_NAME_FEMALE_50";

	/// <summary>
	/// The male names also run from 01 to 50, the same range as the female names. One index in 1 to
	/// 50 is valid for either list, and only the MALE/FEMALE word differs between the two keys.
	/// </summary>
	public const string T_NAME_MALE_01 = "T_NAME_MALE_01";

	public const string T_NAME_MALE_02 = "T_NAME_MALE_02";

	public const string T_NAME_MALE_03 = "T_NAME_MALE_03";

	public const string T_NAME_MALE_04 = "T_NAME_MALE_04";

	public const string T_NAME_MALE_05 = "T_NAME_MALE_05";

	public const string T_NAME_MALE_06 = "T_NAME_MALE_06";

	public const string T_NAME_MALE_07 = "T_NAME_MALE_07";

	public const string T_NAME_MALE_08 = "T_NAME_MALE_08";

	public const string T_NAME_MALE_09 = "T_NAME_MALE_09";

	public const string T_NAME_MALE_10 = "T_NAME_MALE_10";

	public const string T_NAME_MALE_11 = "T_NAME_MALE_11";

	public const string T_NAME_MALE_12 = "T_NAME_MALE_12";

	public const string T_NAME_MALE_13 = "T_NAME_MALE_13";

	public const string T_NAME_MALE_14 = "T_NAME_MALE_14";

	public const string T_NAME_MALE_15 = "T_NAME_MALE_15";

	public const string T_NAME_MALE_16 = "T_NAME_MALE_16";

	public const string T_NAME_MALE_17 = "T_NAME_MALE_17";

	public const string T_NAME_MALE_18 = "T_NAME_MALE_18";

	public const string T_NAME_MALE_19 = "T_NAME_MALE_19";

	public const string T_NAME_MALE_20 = "T_NAME_MALE_20";

	public const string T_NAME_MALE_21 = "T_NAME_MALE_21";

	public const string T_NAME_MALE_22 = "T_NAME_MALE_22";

	public const string T_NAME_MALE_23 = "T_NAME_MALE_23";

	public const string T_NAME_MALE_24 = "T_NAME_MALE_24";

	public const string T_NAME_MALE_25 = "T_NAME_MALE_25";

	public const string T_NAME_MALE_26 = "T_NAME_MALE_26";

	public const string T_NAME_MALE_27 = "T_NAME_MALE_27";

	public const string T_NAME_MALE_28 = "T_NAME_MALE_28";

	public const string T_NAME_MALE_29 = "T_NAME_MALE_29";

	public const string T_NAME_MALE_30 = "T_NAME_MALE_30";

	public const string T_NAME_MALE_31 = "T_NAME_MALE_31";

	public const string T_NAME_MALE_32 = "T_NAME_MALE_32";

	public const string T_NAME_MALE_33 = "T_NAME_MALE_33";

	public const string T_NAME_MALE_34 = "T_NAME_MALE_34";

	public const string T_NAME_MALE_35 = "T_NAME_MALE_35";

	public const string T_NAME_MALE_36 = "T_NAME_MALE_36";

	public const string T_NAME_MALE_37 = "T_NAME_MALE_37";

	public const string T_NAME_MALE_38 = "T_NAME_MALE_38";

	public const string T_NAME_MALE_39 = "T_NAME_MALE_39";

	public const string T_NAME_MALE_40 = "T_NAME_MALE_40";

	public const string T_NAME_MALE_41 = "T_NAME_MALE_41";

	public const string T_NAME_MALE_42 = "T_NAME_MALE_42";

	public const string T_NAME_MALE_43 = "T_NAME_MALE_43";

	public const string T_NAME_MALE_44 = "T_NAME_MALE_44";

	public const string T_NAME_MALE_45 = "T_NAME_MALE_45";

	public const string T_NAME_MALE_46 = "T_NAME_MALE_46";

	public const string T_NAME_MALE_47 = "T_NAME_MALE_47";

	public const string T_NAME_MALE_48 = "T_NAME_MALE_48";

	public const string T_NAME_MALE_49 = "T_NAME_MALE_49";

	public const string T_NAME_MALE_50 = "T_NAME_MALE_50";

	public const string T_NEWSPAGE_FAILED = "T_NEWSPAGE_FAILED";

	/// <summary>
	/// The four BONUS_QUEST notification keys form a grid of END or START by DESC or TITLE. For
	/// example, T_NOTIFICATION_BONUS_QUEST_START_TITLE is found by choosing START and TITLE.
	/// </summary>
	public const string T_NOTIFICATION_BONUS_QUEST_END_DESC = "T_NOTIFICATION_BONUS_QUEST_END_DESC";

	public const string T_NOTIFICATION_BONUS_QUEST_END_TITLE = "T_NOTIFICATION_BONUS_QUEST_END_TITLE";

	public const string T_NOTIFICATION_BONUS_QUEST_START_DESC = "T_NOTIFICATION_BONUS_QUEST_START_DESC";

	public const string T_NOTIFICATION_BONUS_QUEST_START_TITLE = "T_NOTIFICATION_BONUS_QUEST_START_TITLE";

	/// <summary>
	/// The plain and WINTER daily-reward notifications each run 01 to 03, with WINTER_ inserted
	/// before the number. For example, "T_NOTIFICATION_DAILY_REWARD_" + "WINTER_" + "02" names a
	/// constant, as does the same string without "WINTER_".
	/// </summary>
	public const string T_NOTIFICATION_DAILY_REWARD_01 = "T_NOTIFICATION_DAILY_REWARD_01";

	public const string T_NOTIFICATION_DAILY_REWARD_02 = "T_NOTIFICATION_DAILY_REWARD_02";

	public const string T_NOTIFICATION_DAILY_REWARD_03 = "T_NOTIFICATION_DAILY_REWARD_03";

	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_01 = "T_NOTIFICATION_DAILY_REWARD_WINTER_01";

	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_02 = "T_NOTIFICATION_DAILY_REWARD_WINTER_02";

	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_03 = "T_NOTIFICATION_DAILY_REWARD_WINTER_03";

	/// <summary>
	/// DESC, OFF, ON and TITLE are the general notification keys. They sort after the BONUS_QUEST
	/// and DAILY_REWARD keys because 'E', 'O' and 'T' come after 'B' and 'D' in ordinal order.
	/// </summary>
	public const string T_NOTIFICATION_DESC = "T_NOTIFICATION_DESC";

	public const string T_NOTIFICATION_OFF = "T_NOTIFICATION_OFF";

	public const string T_NOTIFICATION_ON = "T_NOTIFICATION_ON";

	public const string T_NOTIFICATION_TITLE = "T_NOTIFICATION_TITLE";

	public const string T_OFFERWALL_NAME = "T_OFFERWALL_NAME";

	public const string T_OFFERWALL_TEXT = "T_OFFERWALL_TEXT";

	/// <summary>
	/// The T_OVERVIEW_ prefix holds seven status keys (COLD, HUNGRY, INJURED, IN_LOVE, PLAYFUL,
	/// THIRSTY, TIRED) and seven GAMEPAD_ keys. In ordinal order COLD comes first and the GAMEPAD_
	/// keys sit between COLD and HUNGRY, so the status keys are not contiguous.
	/// </summary>
	public const string T_OVERVIEW_COLD = "T_OVERVIEW_COLD";

	public const string T_OVERVIEW_GAMEPAD_CANCEL = "T_OVERVIEW_GAMEPAD_CANCEL";

	public const string T_OVERVIEW_GAMEPAD_CONFIRM = "T_OVERVIEW_GAMEPAD_CONFIRM";

	public const string T_OVERVIEW_GAMEPAD_MOVE_CAMERA = "T_OVERVIEW_GAMEPAD_MOVE_CAMERA";

	public const string T_OVERVIEW_GAMEPAD_MOVE_CURSOR = "T_OVERVIEW_GAMEPAD_MOVE_CURSOR";

	public const string T_OVERVIEW_GAMEPAD_RESOURCES = "T_OVERVIEW_GAMEPAD_RESOURCES";

	public const string T_OVERVIEW_GAMEPAD_SCREENSHOT = "T_OVERVIEW_GAMEPAD_SCREENSHOT";

	public const string T_OVERVIEW_GAMEPAD_TRUNK = "T_OVERVIEW_GAMEPAD_TRUNK";

	public const string T_OVERVIEW_HUNGRY = "T_OVERVIEW_HUNGRY";

	public const string T_OVERVIEW_INJURED = "T_OVERVIEW_INJURED";

	/// <summary>
	/// IN_LOVE sorts after INJURED because 'J' (code 74) comes before '_' (code 95) at the third
	/// character.
	/// </summary>
	public const string T_OVERVIEW_IN_LOVE = "T_OVERVIEW_IN_LOVE";

	public const string T_OVERVIEW_PLAYFUL = "T_OVERVIEW_PLAYFUL";

	public const string T_OVERVIEW_THIRSTY = "T_OVERVIEW_THIRSTY";

	public const string T_OVERVIEW_TIRED = "T_OVERVIEW_TIRED";

	public const string T_PLEASE_WAIT_TEXT = "T_PLEASE_WAIT_TEXT";

	/// <summary>
	/// The T_POPUP_ prefix covers 18 keys. They include singular and plural PAY_WITH_GEM/GEMS, a
	/// three-key FLOCK_SIZE_MAX set, a NOT_ENOUGH_RESOURCES TEXT/TITLE pair, three REBUILD_ keys
	/// and a SKIP_COOLDOWN base with a _MIN variant.
	/// </summary>
	public const string T_POPUP_BUY_INSTANTLY_TEXT = "T_POPUP_BUY_INSTANTLY_TEXT";

	public const string T_POPUP_BUY_INSTANTLY_TITLE = "T_POPUP_BUY_INSTANTLY_TITLE";

	public const string T_POPUP_DELETE_OBJECT = "T_POPUP_DELETE_OBJECT";

	/// <summary>
	/// FLOCK_SIZE_MAX_TEXT is a prefix of FLOCK_SIZE_MAX_TEXT_MORE, so a prefix match on the first
	/// finds both. These keys are separate from T_CHALLENGE_DESC_FLOCK_LIMIT and T_TOO_MANY_SHEEP.
	/// </summary>
	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT = "T_POPUP_FLOCK_SIZE_MAX_TEXT";

	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE = "T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE";

	public const string T_POPUP_FLOCK_SIZE_MAX_TITLE = "T_POPUP_FLOCK_SIZE_MAX_TITLE";

	public const string T_POPUP_INCREASE_PASTURE = "T_POPUP_INCREASE_PASTURE";

	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TEXT = "T_POPUP_NOT_ENOUGH_RESOURCES_TEXT";

	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TITLE = "T_POPUP_NOT_ENOUGH_RESOURCES_TITLE";

	public const string T_POPUP_PAY_WITH_GEM = "T_POPUP_PAY_WITH_GEM";

	public const string T_POPUP_PAY_WITH_GEMS = "T_POPUP_PAY_WITH_GEMS";

	/// <summary>
	/// PILE_UP_STOVE and REBUILD_STOVE, together with REBUILD_CAMPFIRE and REBUILD_OBJECT, are four
	/// separate popup keys. REBUILD_OBJECT is not a fallback for the other two; each one is looked
	/// up by its own string.
	/// </summary>
	public const string T_POPUP_PILE_UP_STOVE = "T_POPUP_PILE_UP_STOVE";

	public const string T_POPUP_PLANT_MORE = "T_POPUP_PLANT_MORE";

	public const string T_POPUP_REBUILD_CAMPFIRE = "T_POPUP_REBUILD_CAMPFIRE";

	public const string T_POPUP_REBUILD_OBJECT = "T_POPUP_REBUILD_OBJECT";

	public const string T_POPUP_REBUILD_STOVE = "T_POPUP_REBUILD_STOVE";

	public const string T_POPUP_SKIP_COOLDOWN = "T_POPUP_SKIP_COOLDOWN";

	public const string T_POPUP_SKIP_COOLDOWN_MIN = "T_POPUP_SKIP_COOLDOWN_MIN";

	/// <summary>
	/// FREE, LOCKED and STORED are the three price keys. T_PRICE_FREE is separate from T_FREE.
	/// </summary>
	public const string T_PRICE_FREE = "T_PRICE_FREE";

	public const string T_PRICE_LOCKED = "T_PRICE_LOCKED";

	public const string T_PRICE_STORED = "T_PRICE_STORED";

	/// <summary>
	/// The T_QUESTS_ prefix covers 40 keys: HEADLINE_NEW, HEADLINE_SOLVED and 19 NAME/TEXT pairs.
	/// Most pairs sit side by side with NAME first, because 'N' sorts before 'T'.
	/// </summary>
	public const string T_QUESTS_BIG_SPENDER_NAME = "T_QUESTS_BIG_SPENDER_NAME";

	public const string T_QUESTS_BIG_SPENDER_TEXT = "T_QUESTS_BIG_SPENDER_TEXT";

	public const string T_QUESTS_BUSY_TIMES_NAME = "T_QUESTS_BUSY_TIMES_NAME";

	public const string T_QUESTS_BUSY_TIMES_TEXT = "T_QUESTS_BUSY_TIMES_TEXT";

	public const string T_QUESTS_DRESS_WARMLY_NAME = "T_QUESTS_DRESS_WARMLY_NAME";

	public const string T_QUESTS_DRESS_WARMLY_TEXT = "T_QUESTS_DRESS_WARMLY_TEXT";

	public const string T_QUESTS_EGG_HUNT_NAME = "T_QUESTS_EGG_HUNT_NAME";

	public const string T_QUESTS_EGG_HUNT_TEXT = "T_QUESTS_EGG_HUNT_TEXT";

	public const string T_QUESTS_FASHION_SHOW_NAME = "T_QUESTS_FASHION_SHOW_NAME";

	public const string T_QUESTS_FASHION_SHOW_TEXT = "T_QUESTS_FASHION_SHOW_TEXT";

	public const string T_QUESTS_FESTIVAL_OF_LOVE_NAME = "T_QUESTS_FESTIVAL_OF_LOVE_NAME";

	public const string T_QUESTS_FESTIVAL_OF_LOVE_TEXT = "T_QUESTS_FESTIVAL_OF_LOVE_TEXT";

	public const string T_QUESTS_FIREWOOD_NAME = "T_QUESTS_FIREWOOD_NAME";

	public const string T_QUESTS_FIREWOOD_TEXT = "T_QUESTS_FIREWOOD_TEXT";

	public const string T_QUESTS_FLOWER_POWER_NAME = "T_QUESTS_FLOWER_POWER_NAME";

	public const string T_QUESTS_FLOWER_POWER_TEXT = "T_QUESTS_FLOWER_POWER_TEXT";

	public const string T_QUESTS_FOLLOW_THE_STAR_NAME = "T_QUESTS_FOLLOW_THE_STAR_NAME";

	public const string T_QUESTS_FOLLOW_THE_STAR_TEXT = "T_QUESTS_FOLLOW_THE_STAR_TEXT";

	public const string T_QUESTS_GREEN_THUMB_NAME = "T_QUESTS_GREEN_THUMB_NAME";

	public const string T_QUESTS_GREEN_THUMB_TEXT = "T_QUESTS_GREEN_THUMB_TEXT";

	/// <summary>
	/// The two quest headlines sort in the middle of the quest list, between GREEN_THUMB and
	/// HOLIDAY_, rather than at its start. They are separate from T_CHALLENGE_HEADLINE_NEW and
	/// T_CHALLENGE_SOLVED.
	/// </summary>
	public const string T_QUESTS_HEADLINE_NEW = "T_QUESTS_HEADLINE_NEW";

	public const string T_QUESTS_HEADLINE_SOLVED = "T_QUESTS_HEADLINE_SOLVED";

	public const string T_QUESTS_HOLIDAY_DECORATIONS_NAME = "T_QUESTS_HOLIDAY_DECORATIONS_NAME";

	public const string T_QUESTS_HOLIDAY_SHOPPING_NAME = "T_QUESTS_HOLIDAY_SHOPPING_NAME";

	public const string T_QUESTS_HOLIDAY_SHOPPING_TEXT = "T_QUESTS_HOLIDAY_SHOPPING_TEXT";

	public const string T_QUESTS_HOLIDA_DECORATIONS_TEXT = "T_QUESTS_HOLIDA_DECORATIONS_TEXT";

	public const string T_QUESTS_LOOTING_LUMBERJACKS_NAME = "T_QUESTS_LOOTING_LUMBERJACKS_NAME";

	public const string T_QUESTS_LOOTING_LUMBERJACKS_TEXT = "T_QUESTS_LOOTING_LUMBERJACKS_TEXT";

	public const string T_QUESTS_LOTS_OF_PRESENTS_NAME = "T_QUESTS_LOTS_OF_PRESENTS_NAME";

	public const string T_QUESTS_LOTS_OF_PRESENTS_TEXT = "T_QUESTS_LOTS_OF_PRESENTS_TEXT";

	public const string T_QUESTS_PRETTY_PASTURES_NAME = "T_QUESTS_PRETTY_PASTURES_NAME";

	public const string T_QUESTS_PRETTY_PASTURES_TEXT = "T_QUESTS_PRETTY_PASTURES_TEXT";

	public const string T_QUESTS_SHEARING_SEASON_NAME = "T_QUESTS_SHEARING_SEASON_NAME";

	public const string T_QUESTS_SHEARING_SEASON_TEXT = "T_QUESTS_SHEARING_SEASON_TEXT";

	public const string T_QUESTS_SHEEP_ENTERTAINER_NAME = "T_QUESTS_SHEEP_ENTERTAINER_NAME";

	public const string T_QUESTS_SHEEP_ENTERTAINER_TEXT = "T_QUESTS_SHEEP_ENTERTAINER_TEXT";

	public const string T_QUESTS_SHOPPING_TIME_NAME = "T_QUESTS_SHOPPING_TIME_NAME";

	public const string T_QUESTS_SHOPPING_TIME_TEXT = "T_QUESTS_SHOPPING_TIME_TEXT";

	public const string T_QUESTS_WINTER_CLOTHING_NAME = "T_QUESTS_WINTER_CLOTHING_NAME";

	public const string T_QUESTS_WINTER_CLOTHING_TEXT = "T_QUESTS_WINTER_CLOTHING_TEXT";

	/// <summary>
	/// The rating keys are HEADER, LATER, TEXT and YES, plus LATER_OLD. LATER is a prefix of
	/// LATER_OLD, so only an exact match tells them apart.
	/// </summary>
	public const string T_RATING_HEADER = "T_RATING_HEADER";

	public const string T_RATING_LATER = "T_RATING_LATER";

	public const string T_RATING_LATER_OLD = "T_RATING_LATER_OLD";

	public const string T_RATING_TEXT = "T_RATING_TEXT";

	public const string T_RATING_YES = "T_RATING_YES";

	public const string T_REDEEM_CODE_FAILED = "T_REDEEM_CODE_FAILED";

	public const string T_REDEEM_CODE_SUCCESS = "T_REDEEM_CODE_SUCCESS";

	/// <summary>
	/// The T_REMOVE_ADS_ prefix covers seven keys. NO and PAY each have a plain form and an
	/// _ANDROID form, so choosing between them is a decision for the caller. The shared FREE,
	/// HEADER, PAY and TEXT suffixes echo the T_FORCED_ADS_ group.
	/// </summary>
	public const string T_REMOVE_ADS_FREE = "T_REMOVE_ADS_FREE";

	public const string T_REMOVE_ADS_HEADER = "T_REMOVE_ADS_HEADER";

	public const string T_REMOVE_ADS_NO = "T_REMOVE_ADS_NO";

	public const string T_REMOVE_ADS_NO_ANDROID = "T_REMOVE_ADS_NO_ANDROID";

	public const string T_REMOVE_ADS_PAY = "T_REMOVE_ADS_PAY";

	public const string T_REMOVE_ADS_PAY_ANDROID = "T_REMOVE_ADS_PAY_ANDROID";

	public const string T_REMOVE_ADS_TEXT = "T_REMOVE_ADS_TEXT";

	/// <summary>
	/// T_REMOVE_OBJECT_FROM_PASTURE_QUESTION is a different string from T_POPUP_DELETE_OBJECT, even
	/// though both names concern removing an object.
	/// </summary>
	public const string T_REMOVE_OBJECT_FROM_PASTURE_QUESTION = "T_REMOVE_OBJECT_FROM_PASTURE_QUESTION";

	/// <summary>
	/// T_RESTORE_TRANSACTIONS is a prefix of T_RESTORE_TRANSACTIONS_BIG. Neither is the same string
	/// as T_IAP_RESTORE_TRANSACTIONS_TEXT.
	/// </summary>
	public const string T_RESTORE_TRANSACTIONS = "T_RESTORE_TRANSACTIONS";

	public const string T_RESTORE_TRANSACTIONS_BIG = "T_RESTORE_TRANSACTIONS_BIG";

	/// <summary>
	/// Rewarded-video TEXT keys cover FAILED, GEM, GEMS and SUCCESS, but TITLE keys cover only
	/// FAILED, GEM and GEMS. "T_REWARDED_VIDEO_TITLE_" + "SUCCESS" therefore names no constant,
	/// while the matching TEXT key exists.
	/// </summary>
	public const string T_REWARDED_VIDEO_TEXT_FAILED = "T_REWARDED_VIDEO_TEXT_FAILED";

	public const string T_REWARDED_VIDEO_TEXT_GEM = "T_REWARDED_VIDEO_TEXT_GEM";

	public const string T_REWARDED_VIDEO_TEXT_GEMS = "T_REWARDED_VIDEO_TEXT_GEMS";

	public const string T_REWARDED_VIDEO_TEXT_SUCCESS = "T_REWARDED_VIDEO_TEXT_SUCCESS";

	public const string T_REWARDED_VIDEO_TITLE_FAILED = "T_REWARDED_VIDEO_TITLE_FAILED";

	public const string T_REWARDED_VIDEO_TITLE_GEM = "T_REWARDED_VIDEO_TITLE_GEM";

	public const string T_REWARDED_VIDEO_TITLE_GEMS = "T_REWARDED_VIDEO_TITLE_GEMS";

	public const string T_SAMSUNG_REWARDS_POPUP_TEXT_02 = "T_SAMSUNG_REWARDS_POPUP_TEXT_02";

	/// <summary>
	/// The nine scenario keys are COWBOY, FARM, PIRATE and WINTER plus LOCKED, NEW, POPUP_QUESTION,
	/// POPUP_QUESTION_DISCOUNT and TITLE. POPUP_QUESTION is a prefix of POPUP_QUESTION_DISCOUNT.
	/// </summary>
	public const string T_SCENARIO_COWBOY = "T_SCENARIO_COWBOY";

	public const string T_SCENARIO_FARM = "T_SCENARIO_FARM";

	public const string T_SCENARIO_LOCKED = "T_SCENARIO_LOCKED";

	public const string T_SCENARIO_NEW = "T_SCENARIO_NEW";

	public const string T_SCENARIO_PIRATE = "T_SCENARIO_PIRATE";

	public const string T_SCENARIO_POPUP_QUESTION = "T_SCENARIO_POPUP_QUESTION";

	public const string T_SCENARIO_POPUP_QUESTION_DISCOUNT = "T_SCENARIO_POPUP_QUESTION_DISCOUNT";

	public const string T_SCENARIO_TITLE = "T_SCENARIO_TITLE";

	public const string T_SCENARIO_WINTER = "T_SCENARIO_WINTER";

	public const string T_SETTINGS_TITLE = "T_SETTINGS_TITLE";

	/// <summary>
	/// Shop and storage titles spell the resources differently. Shop uses HAPPYSTARS and PETALS,
	/// while storage uses STARS and PETAL, so "T_SHOP_PETALS_TITLE" becomes
	/// "T_STORAGE_PETALS_TITLE", which is not among these constants. GEMS, WOOD and WOOL carry over
	/// unchanged. TEASER_1 and TEASER_2 use unpadded digits.
	/// </summary>
	public const string T_SHOP_GEMS_TITLE = "T_SHOP_GEMS_TITLE";

	public const string T_SHOP_HAPPYSTARS_TITLE = "T_SHOP_HAPPYSTARS_TITLE";

	public const string T_SHOP_PETALS_TITLE = "T_SHOP_PETALS_TITLE";

	public const string T_SHOP_TEASER_1 = "T_SHOP_TEASER_1";

	public const string T_SHOP_TEASER_2 = "T_SHOP_TEASER_2";

	public const string T_SHOP_WOOD_TITLE = "T_SHOP_WOOD_TITLE";

	public const string T_SHOP_WOOL_TITLE = "T_SHOP_WOOL_TITLE";

	public const string T_SKIP_CHALLENGE = "T_SKIP_CHALLENGE";

	/// <summary>
	/// The T_STATISTICS_ prefix covers 19 keys. The five COLLECTED_ keys name the resources yet
	/// another way (BALLS_OF_WOOL, FLOWER_PETALS, GEMS, HAPPY_STARS, WOOD), so resource suffixes
	/// cannot be moved between the statistics, shop, storage and challenge groups unchanged.
	/// </summary>
	public const string T_STATISTICS_COLLECTED_BALLS_OF_WOOL = "T_STATISTICS_COLLECTED_BALLS_OF_WOOL";

	public const string T_STATISTICS_COLLECTED_FLOWER_PETALS = "T_STATISTICS_COLLECTED_FLOWER_PETALS";

	public const string T_STATISTICS_COLLECTED_GEMS = "T_STATISTICS_COLLECTED_GEMS";

	public const string T_STATISTICS_COLLECTED_HAPPY_STARS = "T_STATISTICS_COLLECTED_HAPPY_STARS";

	public const string T_STATISTICS_COLLECTED_WOOD = "T_STATISTICS_COLLECTED_WOOD";

	public const string T_STATISTICS_DAYS_PLAYED = "T_STATISTICS_DAYS_PLAYED";

	/// <summary>
	/// The death-related statistics use different word orders: DEATH_BY_LIGHTNING, DEATH_BY_POISON,
	/// DIED_OF_THIRST, FROZEN_TO_DEATH, STARVED_TO_DEATH, plus the total SHEEP_DEATHS. No single
	/// prefix or suffix collects them all.
	/// </summary>
	public const string T_STATISTICS_DEATH_BY_LIGHTNING = "T_STATISTICS_DEATH_BY_LIGHTNING";

	public const string T_STATISTICS_DEATH_BY_POISON = "T_STATISTICS_DEATH_BY_POISON";

	public const string T_STATISTICS_DIED_OF_THIRST = "T_STATISTICS_DIED_OF_THIRST";

	public const string T_STATISTICS_EXPERIENCE = "T_STATISTICS_EXPERIENCE";

	public const string T_STATISTICS_FROZEN_TO_DEATH = "T_STATISTICS_FROZEN_TO_DEATH";

	public const string T_STATISTICS_LONGEST_CHAIN_LIGHTNING = "T_STATISTICS_LONGEST_CHAIN_LIGHTNING";

	/// <summary>
	/// OLDEST_LIVING_SHEEP and OLDEST_SHEEP are two separate keys. The LIVING one sorts first
	/// because 'L' comes before 'S'.
	/// </summary>
	public const string T_STATISTICS_OLDEST_LIVING_SHEEP = "T_STATISTICS_OLDEST_LIVING_SHEEP";

	public const string T_STATISTICS_OLDEST_SHEEP = "T_STATISTICS_OLDEST_SHEEP";

	public const string T_STATISTICS_SHEEP_DEATHS = "T_STATISTICS_SHEEP_DEATHS";

	public const string T_STATISTICS_SOLVED_BONUS_QUESTS = "T_STATISTICS_SOLVED_BONUS_QUESTS";

	public const string T_STATISTICS_SOLVED_QUESTS = "T_STATISTICS_SOLVED_QUESTS";

	public const string T_STATISTICS_STARVED_TO_DEATH = "T_STATISTICS_STARVED_TO_DEATH";

	public const string T_STATISTICS_TITLE = "T_STATISTICS_TITLE";

	/// <summary>
	/// The six storage keys are five resource titles plus UPGRADE. T_STORAGE_UPGRADE is a different
	/// string from T_UPGRADE_STORAGE near the end of the class.
	/// </summary>
	public const string T_STORAGE_GEMS_TITLE = "T_STORAGE_GEMS_TITLE";

	public const string T_STORAGE_PETAL_TITLE = "T_STORAGE_PETAL_TITLE";

	public const string T_STORAGE_STARS_TITLE = "T_STORAGE_STARS_TITLE";

	public const string T_STORAGE_UPGRADE = "T_STORAGE_UPGRADE";

	public const string T_STORAGE_WOOD_TITLE = "T_STORAGE_WOOD_TITLE";

	public const string T_STORAGE_WOOL_TITLE = "T_STORAGE_WOOL_TITLE";

	/// <summary>
	/// The tombstone keys come in parallel FEMALE and MALE sets of three: base, _MULTIPLE and
	/// _SECOND. HEADLINE sorts between the two sets. Replacing FEMALE with MALE in a value gives
	/// its partner, for example T_TOMBSTONE_FEMALE_SECOND and T_TOMBSTONE_MALE_SECOND.
	/// </summary>
	public const string T_TOMBSTONE_FEMALE = "T_TOMBSTONE_FEMALE";

	public const string T_TOMBSTONE_FEMALE_MULTIPLE = "T_TOMBSTONE_FEMALE_MULTIPLE";

	public const string T_TOMBSTONE_FEMALE_SECOND = "T_TOMBSTONE_FEMALE_SECOND";

	public const string T_TOMBSTONE_HEADLINE = "T_TOMBSTONE_HEADLINE";

	public const string T_TOMBSTONE_MALE = "T_TOMBSTONE_MALE";

	public const string T_TOMBSTONE_MALE_MULTIPLE = "T_TOMBSTONE_MALE_MULTIPLE";

	public const string T_TOMBSTONE_MALE_SECOND = "T_TOMBSTONE_MALE_SECOND";

	public const string T_TOO_MANY_SHEEP = "T_TOO_MANY_SHEEP";

	/// <summary>
	/// The T_TUTORIAL_ prefix covers 87 keys. Most are numbered steps with two-digit suffixes, and
	/// some topics, such as BALLOONS, GAMEPAD and WELL, have a single unnumbered key.
	/// </summary>
	public const string T_TUTORIAL_BALLOONS = "T_TUTORIAL_BALLOONS";

	/// <summary>
	/// CAMPFIRE step 01 has two extra variants, _01_NIGHT and _01_WOOD, which sort between _01 and
	/// _02. So "T_TUTORIAL_CAMPFIRE_01" is a prefix of three keys, and steps 02 to 04 have no
	/// variants.
	/// </summary>
	public const string T_TUTORIAL_CAMPFIRE_01 = "T_TUTORIAL_CAMPFIRE_01";

	public const string T_TUTORIAL_CAMPFIRE_01_NIGHT = "T_TUTORIAL_CAMPFIRE_01_NIGHT";

	public const string T_TUTORIAL_CAMPFIRE_01_WOOD = "T_TUTORIAL_CAMPFIRE_01_WOOD";

	public const string T_TUTORIAL_CAMPFIRE_02 = "T_TUTORIAL_CAMPFIRE_02";

	public const string T_TUTORIAL_CAMPFIRE_03 = "T_TUTORIAL_CAMPFIRE_03";

	public const string T_TUTORIAL_CAMPFIRE_04 = "T_TUTORIAL_CAMPFIRE_04";

	public const string T_TUTORIAL_CLOUDS_01 = "T_TUTORIAL_CLOUDS_01";

	public const string T_TUTORIAL_CLOUDS_02 = "T_TUTORIAL_CLOUDS_02";

	public const string T_TUTORIAL_CLOUDS_SPLIT_01 = "T_TUTORIAL_CLOUDS_SPLIT_01";

	public const string T_TUTORIAL_CLOUDS_SPLIT_02 = "T_TUTORIAL_CLOUDS_SPLIT_02";

	public const string T_TUTORIAL_DISRUPT_01 = "T_TUTORIAL_DISRUPT_01";

	public const string T_TUTORIAL_DISRUPT_02 = "T_TUTORIAL_DISRUPT_02";

	public const string T_TUTORIAL_DRINK_WATER = "T_TUTORIAL_DRINK_WATER";

	public const string T_TUTORIAL_EAT_01 = "T_TUTORIAL_EAT_01";

	public const string T_TUTORIAL_EAT_02 = "T_TUTORIAL_EAT_02";

	public const string T_TUTORIAL_EAT_03 = "T_TUTORIAL_EAT_03";

	public const string T_TUTORIAL_EAT_04 = "T_TUTORIAL_EAT_04";

	/// <summary>
	/// FLOWERS_01 to _06 sort before FLOWER_PETALS_01 to _03 because 'S' comes before '_'.
	/// StartsWith("T_TUTORIAL_FLOWER") matches all nine, while StartsWith("T_TUTORIAL_FLOWERS_")
	/// matches only the first six. FLOWERS is the longest tutorial series here, with six steps.
	/// </summary>
	public const string T_TUTORIAL_FLOWERS_01 = "T_TUTORIAL_FLOWERS_01";

	public const string T_TUTORIAL_FLOWERS_02 = "T_TUTORIAL_FLOWERS_02";

	public const string T_TUTORIAL_FLOWERS_03 = "T_TUTORIAL_FLOWERS_03";

	public const string T_TUTORIAL_FLOWERS_04 = "T_TUTORIAL_FLOWERS_04";

	public const string T_TUTORIAL_FLOWERS_05 = "T_TUTORIAL_FLOWERS_05";

	public const string T_TUTORIAL_FLOWERS_06 = "T_TUTORIAL_FLOWERS_06";

	public const string T_TUTORIAL_FLOWER_PETALS_01 = "T_TUTORIAL_FLOWER_PETALS_01";

	public const string T_TUTORIAL_FLOWER_PETALS_02 = "T_TUTORIAL_FLOWER_PETALS_02";

	public const string T_TUTORIAL_FLOWER_PETALS_03 = "T_TUTORIAL_FLOWER_PETALS_03";

	public const string T_TUTORIAL_GAMEPAD = "T_TUTORIAL_GAMEPAD";

	public const string T_TUTORIAL_HAPPY_STARS_01 = "T_TUTORIAL_HAPPY_STARS_01";

	public const string T_TUTORIAL_HAPPY_STARS_02 = "T_TUTORIAL_HAPPY_STARS_02";

	public const string T_TUTORIAL_HAT_01 = "T_TUTORIAL_HAT_01";

	public const string T_TUTORIAL_HAT_02 = "T_TUTORIAL_HAT_02";

	public const string T_TUTORIAL_HEAT_01 = "T_TUTORIAL_HEAT_01";

	public const string T_TUTORIAL_HEAT_02 = "T_TUTORIAL_HEAT_02";

	public const string T_TUTORIAL_INCREASE_STORAGE_01 = "T_TUTORIAL_INCREASE_STORAGE_01";

	public const string T_TUTORIAL_ITEM_01 = "T_TUTORIAL_ITEM_01";

	public const string T_TUTORIAL_LEVELUP_01 = "T_TUTORIAL_LEVELUP_01";

	public const string T_TUTORIAL_LEVELUP_02 = "T_TUTORIAL_LEVELUP_02";

	public const string T_TUTORIAL_LIGHTNING_01 = "T_TUTORIAL_LIGHTNING_01";

	public const string T_TUTORIAL_LIGHTNING_02 = "T_TUTORIAL_LIGHTNING_02";

	/// <summary>
	/// LONGPRESS_01 and _02 are followed by LONGPRESS_SHEEP_01 to _03.
	/// StartsWith("T_TUTORIAL_LONGPRESS_") matches all five, while
	/// StartsWith("T_TUTORIAL_LONGPRESS_0") selects only the two plain steps.
	/// </summary>
	public const string T_TUTORIAL_LONGPRESS_01 = "T_TUTORIAL_LONGPRESS_01";

	public const string T_TUTORIAL_LONGPRESS_02 = "T_TUTORIAL_LONGPRESS_02";

	public const string T_TUTORIAL_LONGPRESS_SHEEP_01 = "T_TUTORIAL_LONGPRESS_SHEEP_01";

	public const string T_TUTORIAL_LONGPRESS_SHEEP_02 = "T_TUTORIAL_LONGPRESS_SHEEP_02";

	public const string T_TUTORIAL_LONGPRESS_SHEEP_03 = "T_TUTORIAL_LONGPRESS_SHEEP_03";

	/// <summary>
	/// MUSHROOM runs from 01 to 05. Formatting n from 1 to 5 with "D2" reaches every step.
	/// </summary>
	public const string T_TUTORIAL_MUSHROOM_01 = "T_TUTORIAL_MUSHROOM_01";

	public const string T_TUTORIAL_MUSHROOM_02 = "T_TUTORIAL_MUSHROOM_02";

	public const string T_TUTORIAL_MUSHROOM_03 = "T_TUTORIAL_MUSHROOM_03";

	public const string T_TUTORIAL_MUSHROOM_04 = "T_TUTORIAL_MUSHROOM_04";

	public const string T_TUTORIAL_MUSHROOM_05 = "T_TUTORIAL_MUSHROOM_05";

	public const string T_TUTORIAL_OVERVIEW = "T_TUTORIAL_OVERVIEW";

	public const string T_TUTORIAL_PASTURE_01 = "T_TUTORIAL_PASTURE_01";

	public const string T_TUTORIAL_PASTURE_02 = "T_TUTORIAL_PASTURE_02";

	public const string T_TUTORIAL_PHOTO_01 = "T_TUTORIAL_PHOTO_01";

	public const string T_TUTORIAL_PHOTO_02 = "T_TUTORIAL_PHOTO_02";

	public const string T_TUTORIAL_PLANT_FLOWERS_01 = "T_TUTORIAL_PLANT_FLOWERS_01";

	public const string T_TUTORIAL_PLANT_FLOWERS_02 = "T_TUTORIAL_PLANT_FLOWERS_02";

	public const string T_TUTORIAL_PLAY_01 = "T_TUTORIAL_PLAY_01";

	public const string T_TUTORIAL_PLAY_02 = "T_TUTORIAL_PLAY_02";

	public const string T_TUTORIAL_POKE_SHEEP_01 = "T_TUTORIAL_POKE_SHEEP_01";

	public const string T_TUTORIAL_POKE_SHEEP_02 = "T_TUTORIAL_POKE_SHEEP_02";

	public const string T_TUTORIAL_POKE_SHEEP_03 = "T_TUTORIAL_POKE_SHEEP_03";

	/// <summary>
	/// PUDDLE_LARGE has steps 01 to 03 and PUDDLE_SMALL has steps 01 to 02. The two series differ
	/// in length, so one step index is not valid for both: step 03 exists only for LARGE.
	/// </summary>
	public const string T_TUTORIAL_PUDDLE_LARGE_01 = "T_TUTORIAL_PUDDLE_LARGE_01";

	public const string T_TUTORIAL_PUDDLE_LARGE_02 = "T_TUTORIAL_PUDDLE_LARGE_02";

	public const string T_TUTORIAL_PUDDLE_LARGE_03 = "T_TUTORIAL_PUDDLE_LARGE_03";

	public const string T_TUTORIAL_PUDDLE_SMALL_01 = "T_TUTORIAL_PUDDLE_SMALL_01";

	public const string T_TUTORIAL_PUDDLE_SMALL_02 = "T_TUTORIAL_PUDDLE_SMALL_02";

	public const string T_TUTORIAL_RATEME_01 = "T_TUTORIAL_RATEME_01";

	public const string T_TUTORIAL_ROLL_01 = "T_TUTORIAL_ROLL_01";

	public const string T_TUTORIAL_ROLL_02 = "T_TUTORIAL_ROLL_02";

	public const string T_TUTORIAL_SEESAW_01 = "T_TUTORIAL_SEESAW_01";

	public const string T_TUTORIAL_SHOP_01 = "T_TUTORIAL_SHOP_01";

	public const string T_TUTORIAL_SHOP_02 = "T_TUTORIAL_SHOP_02";

	public const string T_TUTORIAL_SWING_01 = "T_TUTORIAL_SWING_01";

	public const string T_TUTORIAL_THROW_01 = "T_TUTORIAL_THROW_01";

	public const string T_TUTORIAL_THROW_02 = "T_TUTORIAL_THROW_02";

	/// <summary>
	/// THUNDER runs from 01 to 03 and LIGHTNING, further up, from 01 to 02. They are separate
	/// series with their own prefixes.
	/// </summary>
	public const string T_TUTORIAL_THUNDER_01 = "T_TUTORIAL_THUNDER_01";

	public const string T_TUTORIAL_THUNDER_02 = "T_TUTORIAL_THUNDER_02";

	public const string T_TUTORIAL_THUNDER_03 = "T_TUTORIAL_THUNDER_03";

	public const string T_TUTORIAL_TRAMPOLINE = "T_TUTORIAL_TRAMPOLINE";

	public const string T_TUTORIAL_TREE_01 = "T_TUTORIAL_TREE_01";

	public const string T_TUTORIAL_TREE_02 = "T_TUTORIAL_TREE_02";

	public const string T_TUTORIAL_TREE_03 = "T_TUTORIAL_TREE_03";

	public const string T_TUTORIAL_TURN_01 = "T_TUTORIAL_TURN_01";

	public const string T_TUTORIAL_WELL = "T_TUTORIAL_WELL";

	public const string T_TUTORIAL_WOOL_01 = "T_TUTORIAL_WOOL_01";

	public const string T_TUTORIAL_WOOL_02 = "T_TUTORIAL_WOOL_02";

	public const string T_UPGRADE_STORAGE = "T_UPGRADE_STORAGE";

	/// <summary>
	/// T_VIDEO_TEXT is unnumbered and its follow-up is T_VIDEO_TEXT_2, with no _1. It is also a
	/// prefix of T_VIDEO_TEXT_2.
	/// </summary>
	public const string T_VIDEO_TEXT = "T_VIDEO_TEXT";

	public const string T_VIDEO_TEXT_2 = "T_VIDEO_TEXT_2";

	/// <summary>
	/// The last three keys are one unnumbered popup text and two with two-digit suffixes, 01 and
	/// 02. The unnumbered key is a different string from the _01 key and is a prefix of both
	/// numbered ones.
	/// </summary>
	public const string T_XPERIA_REWARDS_POPUP_TEXT = "T_XPERIA_REWARDS_POPUP_TEXT";

	public const string T_XPERIA_REWARDS_POPUP_TEXT_01 = "T_XPERIA_REWARDS_POPUP_TEXT_01";

	public const string T_XPERIA_REWARDS_POPUP_TEXT_02 = "T_XPERIA_REWARDS_POPUP_TEXT_02";
}
