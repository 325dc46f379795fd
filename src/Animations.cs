/// <summary>
/// The sheep animations. Init runs while the game loads (SaveGameManager.LoadAnimations); a
/// static constructor makes the data available to any code that runs before that.
/// Frame counts are at 24 frames per second; FullX play on the whole sheep, BodyX on the body and
/// HeadX on the head layer only; BabyX belong to lambs.
/// </summary>
public static class Animations
{
	/// <summary>
	/// Init fills every field below exactly once. The static constructor calls Init before any
	/// field can be read, so outside code never sees one of them null. A reference taken early
	/// stays the same object for the whole run. The Baby entries are the only ones whose fifth
	/// constructor argument is true.
	/// </summary>
	public static AnimationData BabyFullColorize;
	public static AnimationData BabyFullDodgeLightning;
	public static AnimationData BabyFullGrowUp;
	public static AnimationData BabyHeadAngrySnort;
	public static AnimationData BabyHeadBahLong;
	public static AnimationData BabyHeadBahShort;
	public static AnimationData BabyHeadBlinking;
	public static AnimationData BabyHeadCry;
	public static AnimationData BabyHeadDefault;
	public static AnimationData BabyHeadHungryDefault;
	public static AnimationData BabyHeadHungrySmack;
	public static AnimationData BabyHeadNeedBlinking;
	public static AnimationData BabyHeadNeedDefault;
	public static AnimationData BabyHeadPoisoned;
	public static AnimationData BabyHeadPoisonedSniff;
	public static AnimationData BabyHeadThirstyDefault;
	public static AnimationData BabyHeadTiredDefault;
	public static AnimationData BabyHeadTiredYawn;
	/// <summary>
	/// Both entries here are single frames on the body layer; BodyWalk, declared further down, is
	/// the only longer body entry.
	/// </summary>
	public static AnimationData BodyCarry;
	public static AnimationData BodyIdleSeparated;
	/// <summary>
	/// Every head and body entry has its last constructor argument true, but among the Full entries
	/// only FullEatingHeadUp, FullDrinking, FullEating, FullInvestigate and FullTumble do.
	/// </summary>
	public static AnimationData FullBodySize;
	public static AnimationData FullCoffee;
	public static AnimationData FullColorize;
	public static AnimationData FullEatingHeadUp;
	public static AnimationData FullFalling;
	public static AnimationData FullHappyStarGain;
	public static AnimationData FullHat;
	public static AnimationData FullInjectionAngry;
	public static AnimationData FullInjectionSmile;
	public static AnimationData FullMilkbottle;
	public static AnimationData FullSheepGrowUp;
	public static AnimationData FullWaterbottle;
	/// <summary>
	/// The Female and Male head entries below come in pairs that differ only in name.
	/// </summary>
	public static AnimationData HeadBlinking;
	public static AnimationData HeadDefault;
	public static AnimationData HeadFreezingDefault;
	public static AnimationData HeadHungrySmack;
	public static AnimationData HeadInLoveBlinkingFemale;
	public static AnimationData HeadInLoveBlinkingMale;
	public static AnimationData HeadInLoveFemale;
	public static AnimationData HeadInLoveMale;
	public static AnimationData HeadInLoveSnoutFemale;
	public static AnimationData HeadInLoveSnoutMale;
	public static AnimationData HeadInLoveWatchingFemale;
	public static AnimationData HeadInLoveWatchingMale;
	public static AnimationData HeadLoveTalkFemale;
	public static AnimationData HeadLoveTalkMale;
	public static AnimationData HeadNeedDefault;
	public static AnimationData HeadPoisonedDefault;
	public static AnimationData HeadThirstySaliva;
	public static AnimationData HeadThirstyTongue;
	public static AnimationData HeadTiredBlinking;
	public static AnimationData HeadTiredDefault;
	public static AnimationData HeadWatchingAround;
	public static AnimationData HeadWatchingDown;
	/// <summary>
	/// This second block is not alphabetical like the first, and Init assigns it last in the same
	/// order. No assignment reads another field, so neither the order of declaration nor the order
	/// of assignment has any effect.
	/// </summary>
	public static AnimationData BodyWalk;
	public static AnimationData FullCrashed;
	public static AnimationData FullDrinking;
	public static AnimationData FullDying;
	public static AnimationData FullEating;
	public static AnimationData FullInvestigate;
	public static AnimationData FullLanding;
	public static AnimationData FullLandingFlashed;
	public static AnimationData FullRevive;
	public static AnimationData FullSleeping;
	public static AnimationData FullTumble;
	public static AnimationData FullTurnAround;
	public static AnimationData HeadTalk;

	/// <summary>
	/// Guard that lets only the first Init call do any work; its initializer runs before the static
	/// constructor body, so that first call sees false.
	/// </summary>
	private static bool sInitialized = false;

	/// <summary>
	/// C# runs this once, before the first access to any static member of Animations, including a
	/// call to Init itself. So the explicit call made during loading first triggers this
	/// constructor, which builds the data, and then returns at the guard without building anything.
	/// </summary>
	static Animations()
	{
		Init();
	}

	/// <summary>
	/// Builds every AnimationData from name, layer, frame count and four flags; any later call
	/// returns at the guard, so the same objects stay in place.
	/// </summary>
	public static void Init()
	{
		if (sInitialized)
		{
			return;
		}
		// Set before any object is built, so every later call, whatever happens below, stops at
		// the guard above.
		sInitialized = true;

		// Arguments are the name (always equal to the field name), the layer, the length in frames
		// and then four flags. At 24 frames per second, 72 frames last 3 s, 30 frames last 1.25 s
		// and 60 frames last 2.5 s.
		BabyFullColorize = new AnimationData("BabyFullColorize", AnimationData.Layer.kFull, 72, false, true, false, false);
		BabyFullDodgeLightning = new AnimationData("BabyFullDodgeLightning", AnimationData.Layer.kFull, 30, false, true, false, false);
		BabyFullGrowUp = new AnimationData("BabyFullGrowUp", AnimationData.Layer.kFull, 60, false, true, false, false);
		BabyHeadAngrySnort = new AnimationData("BabyHeadAngrySnort", AnimationData.Layer.kHead, 24, false, true, false, true);
		// The third flag is true here and for BahShort, Cry and TiredYawn among the lambs. Among
		// adults it is true for FullCoffee, FullHappyStarGain, FullHat, both FullInjection
		// entries, FullMilkbottle, FullWaterbottle, and the InLove, InLoveBlinking and InLoveSnout
		// heads.
		BabyHeadBahLong = new AnimationData("BabyHeadBahLong", AnimationData.Layer.kHead, 36, false, true, true, true);
		BabyHeadBahShort = new AnimationData("BabyHeadBahShort", AnimationData.Layer.kHead, 18, false, true, true, true);
		BabyHeadBlinking = new AnimationData("BabyHeadBlinking", AnimationData.Layer.kHead, 12, false, true, false, true);
		BabyHeadCry = new AnimationData("BabyHeadCry", AnimationData.Layer.kHead, 48, false, true, true, true);
		// A length of 1 is a single frame. Every one-frame entry has the first flag true, and so
		// do longer entries such as the Hungry, Poisoned, Thirsty and Tired head defaults,
		// BodyWalk, FullFalling, FullDrinking, FullEating, FullSleeping and HeadTalk.
		BabyHeadDefault = new AnimationData("BabyHeadDefault", AnimationData.Layer.kHead, 1, true, true, false, true);
		BabyHeadHungryDefault = new AnimationData("BabyHeadHungryDefault", AnimationData.Layer.kHead, 24, true, true, false, true);
		BabyHeadHungrySmack = new AnimationData("BabyHeadHungrySmack", AnimationData.Layer.kHead, 24, false, true, false, true);
		BabyHeadNeedBlinking = new AnimationData("BabyHeadNeedBlinking", AnimationData.Layer.kHead, 12, false, true, false, true);
		BabyHeadNeedDefault = new AnimationData("BabyHeadNeedDefault", AnimationData.Layer.kHead, 1, true, true, false, true);
		BabyHeadPoisoned = new AnimationData("BabyHeadPoisoned", AnimationData.Layer.kHead, 24, true, true, false, true);
		BabyHeadPoisonedSniff = new AnimationData("BabyHeadPoisonedSniff", AnimationData.Layer.kHead, 24, false, true, false, true);
		BabyHeadThirstyDefault = new AnimationData("BabyHeadThirstyDefault", AnimationData.Layer.kHead, 24, true, true, false, true);
		BabyHeadTiredDefault = new AnimationData("BabyHeadTiredDefault", AnimationData.Layer.kHead, 24, true, true, false, true);
		BabyHeadTiredYawn = new AnimationData("BabyHeadTiredYawn", AnimationData.Layer.kHead, 36, false, true, true, true);
		BodyCarry = new AnimationData("BodyCarry", AnimationData.Layer.kBody, 1, true, false, false, true);
		BodyIdleSeparated = new AnimationData("BodyIdleSeparated", AnimationData.Layer.kBody, 1, true, false, false, true);
		// Adult entries start here, and from this line on the second flag is always false;
		// FullBodySize's 48 frames take 2 s.
		FullBodySize = new AnimationData("FullBodySize", AnimationData.Layer.kFull, 48, false, false, false, false);
		FullCoffee = new AnimationData("FullCoffee", AnimationData.Layer.kFull, 72, false, false, true, false);
		FullColorize = new AnimationData("FullColorize", AnimationData.Layer.kFull, 72, false, false, false, false);
		FullEatingHeadUp = new AnimationData("FullEatingHeadUp", AnimationData.Layer.kFull, 24, false, false, false, true);
		// 12 frames is half a second; of the three 12-frame Full entries only FullFalling has the
		// first flag true.
		FullFalling = new AnimationData("FullFalling", AnimationData.Layer.kFull, 12, true, false, false, false);
		FullHappyStarGain = new AnimationData("FullHappyStarGain", AnimationData.Layer.kFull, 36, false, false, true, false);
		FullHat = new AnimationData("FullHat", AnimationData.Layer.kFull, 36, false, false, true, false);
		FullInjectionAngry = new AnimationData("FullInjectionAngry", AnimationData.Layer.kFull, 48, false, false, true, false);
		FullInjectionSmile = new AnimationData("FullInjectionSmile", AnimationData.Layer.kFull, 48, false, false, true, false);
		FullMilkbottle = new AnimationData("FullMilkbottle", AnimationData.Layer.kFull, 72, false, false, true, false);
		FullSheepGrowUp = new AnimationData("FullSheepGrowUp", AnimationData.Layer.kFull, 48, false, false, false, false);
		FullWaterbottle = new AnimationData("FullWaterbottle", AnimationData.Layer.kFull, 72, false, false, true, false);
		HeadBlinking = new AnimationData("HeadBlinking", AnimationData.Layer.kHead, 12, false, false, false, true);
		HeadDefault = new AnimationData("HeadDefault", AnimationData.Layer.kHead, 1, true, false, false, true);
		HeadFreezingDefault = new AnimationData("HeadFreezingDefault", AnimationData.Layer.kHead, 24, true, false, false, true);
		HeadHungrySmack = new AnimationData("HeadHungrySmack", AnimationData.Layer.kHead, 24, false, false, false, true);
		// Each Female and Male pair here and below has the same length and flags: 12 frames for
		// blinking, 24 for InLove, Snout and Watching, and 48 for LoveTalk.
		HeadInLoveBlinkingFemale = new AnimationData("HeadInLoveBlinkingFemale", AnimationData.Layer.kHead, 12, false, false, true, true);
		HeadInLoveBlinkingMale = new AnimationData("HeadInLoveBlinkingMale", AnimationData.Layer.kHead, 12, false, false, true, true);
		HeadInLoveFemale = new AnimationData("HeadInLoveFemale", AnimationData.Layer.kHead, 24, true, false, true, true);
		HeadInLoveMale = new AnimationData("HeadInLoveMale", AnimationData.Layer.kHead, 24, true, false, true, true);
		HeadInLoveSnoutFemale = new AnimationData("HeadInLoveSnoutFemale", AnimationData.Layer.kHead, 24, false, false, true, true);
		HeadInLoveSnoutMale = new AnimationData("HeadInLoveSnoutMale", AnimationData.Layer.kHead, 24, false, false, true, true);
		HeadInLoveWatchingFemale = new AnimationData("HeadInLoveWatchingFemale", AnimationData.Layer.kHead, 24, false, false, false, true);
		HeadInLoveWatchingMale = new AnimationData("HeadInLoveWatchingMale", AnimationData.Layer.kHead, 24, false, false, false, true);
		HeadLoveTalkFemale = new AnimationData("HeadLoveTalkFemale", AnimationData.Layer.kHead, 48, false, false, false, true);
		HeadLoveTalkMale = new AnimationData("HeadLoveTalkMale", AnimationData.Layer.kHead, 48, false, false, false, true);
		HeadNeedDefault = new AnimationData("HeadNeedDefault", AnimationData.Layer.kHead, 1, true, false, false, true);
		HeadPoisonedDefault = new AnimationData("HeadPoisonedDefault", AnimationData.Layer.kHead, 24, true, false, false, true);
		HeadThirstySaliva = new AnimationData("HeadThirstySaliva", AnimationData.Layer.kHead, 24, false, false, false, true);
		HeadThirstyTongue = new AnimationData("HeadThirstyTongue", AnimationData.Layer.kHead, 24, false, false, false, true);
		HeadTiredBlinking = new AnimationData("HeadTiredBlinking", AnimationData.Layer.kHead, 12, false, false, false, true);
		HeadTiredDefault = new AnimationData("HeadTiredDefault", AnimationData.Layer.kHead, 24, true, false, false, true);
		HeadWatchingAround = new AnimationData("HeadWatchingAround", AnimationData.Layer.kHead, 36, false, false, false, true);
		HeadWatchingDown = new AnimationData("HeadWatchingDown", AnimationData.Layer.kHead, 24, false, false, false, true);
		// BodyWalk's 24 frames make exactly one second; it is the only body entry longer than one
		// frame.
		BodyWalk = new AnimationData("BodyWalk", AnimationData.Layer.kBody, 24, true, false, false, true);
		FullCrashed = new AnimationData("FullCrashed", AnimationData.Layer.kFull, 36, false, false, false, false);
		FullDrinking = new AnimationData("FullDrinking", AnimationData.Layer.kFull, 48, true, false, false, true);
		// 72 frames, or 3 s, is the longest length in the list, shared with the Colorize, Coffee,
		// Milkbottle and Waterbottle entries.
		FullDying = new AnimationData("FullDying", AnimationData.Layer.kFull, 72, false, false, false, false);
		FullEating = new AnimationData("FullEating", AnimationData.Layer.kFull, 48, true, false, false, true);
		FullInvestigate = new AnimationData("FullInvestigate", AnimationData.Layer.kFull, 48, false, false, false, true);
		FullLanding = new AnimationData("FullLanding", AnimationData.Layer.kFull, 12, false, false, false, false);
		FullLandingFlashed = new AnimationData("FullLandingFlashed", AnimationData.Layer.kFull, 36, false, false, false, false);
		FullRevive = new AnimationData("FullRevive", AnimationData.Layer.kFull, 48, false, false, false, false);
		FullSleeping = new AnimationData("FullSleeping", AnimationData.Layer.kFull, 48, true, false, false, false);
		FullTumble = new AnimationData("FullTumble", AnimationData.Layer.kFull, 48, false, false, false, true);
		FullTurnAround = new AnimationData("FullTurnAround", AnimationData.Layer.kFull, 12, false, false, false, false);
		HeadTalk = new AnimationData("HeadTalk", AnimationData.Layer.kHead, 24, true, false, false, true);
	}
}
