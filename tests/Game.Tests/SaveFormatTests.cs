/*
 * Sends each kind of value through the save pipeline and back. SaveFormatHolder is a component
 * with one SaveGameValue property per kind, and each test sets one of them on mHolder. SaveAndLoad
 * then writes the file, destroys the holder, builds a fresh one with the same name and components,
 * and loads the file into it. Each test asserts on the fresh holder's value. Tests that save plain
 * (encrypt false) also check the raw XML text. The holder sits under a "kOther" element, keyed by
 * its object's name, as the plain-file test shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>A saved object with a property of each kind that SaveGameValueSerializer handles.</summary>
public class SaveFormatHolder : MonoBehaviour, ISavegameSerializeable
{
	[SaveGameValue] public Vector3 Vector3Value { get; set; }
	[SaveGameValue] public Color ColorValue { get; set; }
	[SaveGameValue] public Vector2 Vector2Value { get; set; }
	[SaveGameValue] public Resource EnumValue { get; set; }
	[SaveGameValue] public SheepValue SheepValueValue { get; set; }
	[SaveGameValue] public float FloatValue { get; set; }
	[SaveGameValue] public int IntValue { get; set; }
	[SaveGameValue] public long LongValue { get; set; }
	[SaveGameValue] public Dictionary<Resource, int> ResourcesValue { get; set; }
	[SaveGameValue] public List<int> IntListValue { get; set; }
	[SaveGameValue] public Stack<Type> TypeStackValue { get; set; }
	[SaveGameValue] public List<Type> TypeListValue { get; set; }
	[SaveGameValue] public Type TypeValue { get; set; }
	[SaveGameValue] public bool BoolValue { get; set; }
	[SaveGameValue] public DateTime DateValue { get; set; }
	[SaveGameValue] public int[] IntArrayValue { get; set; }
	[SaveGameValue] public DateTime[] DateArrayValue { get; set; }
	[SaveGameValue] public List<AchievementManager.Achievement> AchievementsValue { get; set; }
	[SaveGameValue] public List<StatisticsManager.StatisticsToken> TokensValue { get; set; }
	[SaveGameValue] public Dictionary<Environments, PastureLimitter.ActiveLimit> LimitsValue { get; set; }
	[SaveGameValue] public SheepSaveData SheepValue { get; set; }
	[SaveGameValue] public Queue<ItemEnum> ItemQueueValue { get; set; }
	[SaveGameValue] public Queue<DateTime> DateQueueValue { get; set; }
	[SaveGameValue] public string StringValue { get; set; }

	/// <summary>
	/// Filled only by OnLoad, so it stays null unless the deserializer calls back; the encrypted
	/// test expects exactly the attribute type handed to CreateSaveFile.
	/// </summary>
	public List<Type> LoadedAttributes;

	/// <summary>
	/// Called by the deserializer with the list of attribute types; the holder just keeps it for
	/// the assertion.
	/// </summary>
	public void OnLoad(List<Type> attributes) { LoadedAttributes = attributes; }
}

/// <summary>
/// The save format: a value of each kind written by SaveGameSerializer into a file as
/// SaveGameManager writes it (encrypted or plain) and read back by SaveGameDeserializer into a
/// fresh object.
/// </summary>
public class SaveFormatTests : GameTest
{
	/// <summary>
	/// Replaced on every SaveAndLoad, so a reference taken before the save points at a destroyed
	/// object; read loaded values from the returned holder.
	/// </summary>
	private SaveFormatHolder mHolder;

	/// <summary>
	/// xUnit builds a new instance per test, so each test starts with its own holder whose
	/// properties are all at their defaults.
	/// </summary>
	public SaveFormatTests() { mHolder = NewHolder(); }

	/// <summary>
	/// DataDir is the test's own folder, so files from different tests never meet.
	/// </summary>
	private string File_ { get { return Path.Combine(DataDir, "format.xml"); } }

	/// <summary>
	/// The SaveGameObjectOther component is what the type list at save time selects, so without it
	/// the holder would not be written at all.
	/// </summary>
	private static SaveFormatHolder NewHolder()
	{
		GameObject go = new GameObject("SaveFormatHolder");
		go.AddComponent<SaveGameObjectOther>();
		return go.AddComponent<SaveFormatHolder>();
	}

	/// <summary>Saves the holder, replaces it by a fresh one and loads the file into that.</summary>
	private SaveFormatHolder SaveAndLoad(bool encrypt = true)
	{
		// Arguments: the writer, the path, the marker component types whose objects get saved,
		// whether to encrypt, and the attribute marking which properties to write.
		SaveGameManager.CreateSaveFile(new SaveGameSerializer(), File_, new[] { typeof(SaveGameObjectOther) }, encrypt, typeof(SaveGameValue));
		// DestroyImmediate rather than Destroy, so the old holder is gone before loading and every
		// value on the new one can only have come from the file.
		UnityEngine.Object.DestroyImmediate(mHolder.gameObject);
		mHolder = NewHolder();
		// Loads into whatever holder exists now, which is the fresh one built just above.
		new SaveGameDeserializer().LoadGame(File_);
		return mHolder;
	}

	/// <summary>
	/// A fixed date that varies only in its seconds, with no milliseconds, so it survives the
	/// save's truncation unchanged.
	/// </summary>
	private static DateTime Date(int second) { return new DateTime(2020, 3, 5, 14, 7, second); }

	// ---- the file: encrypted or plain (an int in each) ----

	[Fact]
	public void An_encrypted_file_hides_the_text_and_loads_back_without_a_warning()
	{
		mHolder.IntValue = 42;
		SaveFormatHolder loaded = SaveAndLoad(true);
		// The property name never shows up in the raw bytes, so the XML is not stored readable.
		Assert.DoesNotContain("IntValue", File.ReadAllText(File_));
		Assert.Equal(42, loaded.IntValue);
		Assert.Equal(new List<Type> { typeof(SaveGameValue) }, loaded.LoadedAttributes);
		// A warning here would mean the encrypted read failed and the plain fallback was used
		// instead.
		Assert.False(Logged(LogType.Warning, "Couldn't load encrypted"));
	}

	[Fact]
	public void A_plain_file_holds_the_xml_and_loads_back_after_the_encrypted_read_fails()
	{
		mHolder.IntValue = 42;
		// Saved plain; the loader still tries the encrypted read first, which fails and logs the
		// warning checked below, then it reads the XML.
		SaveFormatHolder loaded = SaveAndLoad(false);
		Assert.NotNull(XDocument.Parse(File.ReadAllText(File_)).Root.Element("kOther").Element("SaveFormatHolder_GameObject"));
		Assert.Contains("<IntValue>42</IntValue>", File.ReadAllText(File_));
		Assert.Equal(42, loaded.IntValue);
		Assert.True(Logged(LogType.Warning, "Couldn't load encrypted"));
	}

	// ---- vectors, colours and numbers ----

	[Fact]
	public void A_Vector3_keeps_four_decimals()
	{
		mHolder.Vector3Value = new Vector3(1.23456f, -2f, 3.5f);
		// 1.23456 rounds to 1.2346 at four decimals; -2 and 3.5 have no fifth decimal and come
		// back exact.
		Assert.Equal(new Vector3(1.2346f, -2f, 3.5f), SaveAndLoad().Vector3Value);
	}

	[Fact]
	public void A_Color_reads_back()
	{
		mHolder.ColorValue = new Color(0.3f, 0.2f, 1f, 0f);
		// Alpha 0 is included, so a zero channel must not be dropped or defaulted.
		Assert.Equal(new Color(0.3f, 0.2f, 1f, 0f), SaveAndLoad().ColorValue);
	}

	[Fact]
	public void A_Vector2_reads_back()
	{
		mHolder.Vector2Value = new Vector2(-0.5f, 7.25f);
		Assert.Equal(new Vector2(-0.5f, 7.25f), SaveAndLoad().Vector2Value);
	}

	[Fact]
	public void A_float_keeps_four_decimals()
	{
		mHolder.FloatValue = 98.123456f;
		// 98.123456 rounds to 98.1235; the comparison uses four-decimal precision because the
		// float cannot hold that value exactly.
		Assert.Equal(98.1235f, SaveAndLoad().FloatValue, 4);
	}

	[Fact]
	public void A_long_beyond_the_int_range_reads_back()
	{
		// Five billion is above int.MaxValue (2,147,483,647), so any pass through int would break
		// it.
		mHolder.LongValue = 5000000000L;
		Assert.Equal(5000000000L, SaveAndLoad().LongValue);
	}

	[Fact]
	public void A_bool_reads_back()
	{
		mHolder.BoolValue = true;
		Assert.True(SaveAndLoad().BoolValue);
	}

	// ---- names ----

	[Fact]
	public void An_enum_is_saved_by_name()
	{
		mHolder.EnumValue = Resource.Wood;
		Assert.Equal(Resource.Wood, SaveAndLoad(false).EnumValue);
		// The element holds the enum's name, not its number.
		Assert.Contains("<EnumValue>Wood</EnumValue>", File.ReadAllText(File_));
	}

	/// <summary>
	/// A type's own class is the runtime's type class, not Type, so the writer's branch for types
	/// (which would save an interaction plan as the plan that guesses the intention) is not taken:
	/// the type is written by its name and read back by it.
	/// </summary>
	[Fact]
	public void A_type_is_saved_by_its_name_an_interaction_plan_too()
	{
		mHolder.TypeValue = typeof(PlanTalkToSheep);
		Assert.Equal(typeof(PlanTalkToSheep), SaveAndLoad(false).TypeValue);
		// Only the bare class name is written, with no namespace or assembly.
		Assert.Contains("<TypeValue>PlanTalkToSheep</TypeValue>", File.ReadAllText(File_));
	}

	[Fact]
	public void A_list_of_types_keeps_its_order()
	{
		mHolder.TypeListValue = new List<Type> { typeof(PlanGuessIntention), typeof(FlockSheep) };
		Assert.Equal(new List<Type> { typeof(PlanGuessIntention), typeof(FlockSheep) }, SaveAndLoad().TypeListValue);
	}

	[Fact]
	public void A_stack_of_types_is_left_as_it_was_and_reads_back_in_its_order()
	{
		// The Stack constructor pushes in array order, so FlockSheep ends up on top.
		Stack<Type> stack = new Stack<Type>(new[] { typeof(PlanGuessIntention), typeof(FlockSheep) });
		mHolder.TypeStackValue = stack;
		Stack<Type> loaded = SaveAndLoad().TypeStackValue;
		// Checks that writing did not pop the original stack empty.
		Assert.Equal(new[] { typeof(FlockSheep), typeof(PlanGuessIntention) }, stack.ToArray()); // the top first
		Assert.Equal(stack.ToArray(), loaded.ToArray());
	}

	[Fact]
	public void A_string_reads_back_as_it_is()
	{
		mHolder.StringValue = "Dolly the 2nd";
		Assert.Equal("Dolly the 2nd", SaveAndLoad().StringValue);
	}

	[Fact]
	public void A_null_value_is_written_empty()
	{
		mHolder.StringValue = null;
		// A null string is written as an empty element and comes back as an empty string, not as
		// null.
		Assert.Equal(string.Empty, SaveAndLoad(false).StringValue);
		Assert.Contains("<StringValue></StringValue>", File.ReadAllText(File_));
	}

	// ---- dates ----

	[Fact]
	public void A_date_drops_its_milliseconds()
	{
		mHolder.DateValue = Date(9).AddMilliseconds(250);
		// The 250 ms are lost; only whole seconds are kept.
		Assert.Equal(Date(9), SaveAndLoad().DateValue);
	}

	[Fact]
	public void An_array_of_dates_reads_back()
	{
		mHolder.DateArrayValue = new[] { Date(1), Date(2) };
		Assert.Equal(new[] { Date(1), Date(2) }, SaveAndLoad().DateArrayValue);
	}

	[Fact]
	public void A_queue_of_dates_is_left_as_it_was_and_keeps_its_order()
	{
		Queue<DateTime> queue = new Queue<DateTime>(new[] { Date(1), Date(2) });
		mHolder.DateQueueValue = queue;
		Queue<DateTime> loaded = SaveAndLoad().DateQueueValue;
		// Writing did not dequeue the original queue.
		Assert.Equal(new[] { Date(1), Date(2) }, queue.ToArray());
		Assert.Equal(new[] { Date(1), Date(2) }, loaded.ToArray());
	}

	// ---- collections of numbers and items ----

	[Fact]
	public void Resource_amounts_read_back()
	{
		mHolder.ResourcesValue = new Dictionary<Resource, int> { { Resource.Gem, 3 }, { Resource.Wool, 250 } };
		Assert.Equal(new Dictionary<Resource, int> { { Resource.Gem, 3 }, { Resource.Wool, 250 } }, SaveAndLoad().ResourcesValue);
	}

	[Fact]
	public void A_list_of_ints_reads_back()
	{
		mHolder.IntListValue = new List<int> { 4, -7, 0 };
		Assert.Equal(new List<int> { 4, -7, 0 }, SaveAndLoad().IntListValue);
	}

	[Fact]
	public void An_int_array_is_written_after_its_length()
	{
		mHolder.IntArrayValue = new[] { 4, 7 };
		Assert.Equal(new[] { 4, 7 }, SaveAndLoad(false).IntArrayValue);
		// The element holds the count (2) followed by each element, every one trailed by a comma.
		Assert.Contains("<IntArrayValue>2,4,7,</IntArrayValue>", File.ReadAllText(File_));
	}

	[Fact]
	public void A_queue_of_items_is_saved_in_its_order_and_left_as_it_was()
	{
		Queue<ItemEnum> queue = new Queue<ItemEnum>(new[] { ItemEnum.ItemHatBasecap, ItemEnum.ItemApple });
		mHolder.ItemQueueValue = queue;
		Queue<ItemEnum> loaded = SaveAndLoad().ItemQueueValue;
		Assert.Equal(new[] { ItemEnum.ItemHatBasecap, ItemEnum.ItemApple }, queue.ToArray());
		Assert.Equal(queue.ToArray(), loaded.ToArray());
	}

	// ---- the game's own records ----

	[Fact]
	public void Achievements_read_back()
	{
		// Constructor arguments are identifier, progress and steps, in the order read back below.
		mHolder.AchievementsValue = new List<AchievementManager.Achievement> { new AchievementManager.Achievement("first_sheep", 2, 5) };
		AchievementManager.Achievement loaded = Assert.Single(SaveAndLoad().AchievementsValue);
		Assert.Equal(("first_sheep", 2, 5), (loaded.identifier, loaded.progress, loaded.steps));
	}

	[Fact]
	public void Statistics_tokens_read_back_and_a_null_value_becomes_empty()
	{
		mHolder.TokensValue = new List<StatisticsManager.StatisticsToken> {
			new StatisticsManager.StatisticsToken(StatisticsManager.StatisticsTokenIdentifier.Experience, "xp", "1200"),
			new StatisticsManager.StatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, "deaths", null) };
		List<StatisticsManager.StatisticsToken> loaded = SaveAndLoad().TokensValue;
		Assert.Equal(new[] { StatisticsManager.StatisticsTokenIdentifier.Experience, StatisticsManager.StatisticsTokenIdentifier.SheepDeaths },
			loaded.ConvertAll(t => t.identifier));
		// The null value of the second token comes back empty, the same as a null string property.
		Assert.Equal(new[] { "1200", string.Empty }, loaded.ConvertAll(t => t.value));
	}

	[Fact]
	public void Pasture_limits_per_environment_read_back()
	{
		mHolder.LimitsValue = new Dictionary<Environments, PastureLimitter.ActiveLimit> {
			{ Environments.kFarm, new PastureLimitter.ActiveLimit(2, 1) }, { Environments.kWinter, new PastureLimitter.ActiveLimit(-1, 0) } };
		Dictionary<Environments, PastureLimitter.ActiveLimit> loaded = SaveAndLoad().LimitsValue;
		Assert.Equal((2, 1), (loaded[Environments.kFarm].left, loaded[Environments.kFarm].right));
		Assert.Equal((-1, 0), (loaded[Environments.kWinter].left, loaded[Environments.kWinter].right));
	}

	[Fact]
	public void A_sheep_value_reads_back_its_six_numbers()
	{
		// Six different values, so a swap between two of the fields would show.
		mHolder.SheepValueValue = new SheepValue { value = 40f, valueChangeOverTime = -1.5f, valueChangeOverTimeTarget = 2f, moodChange = 0.25f, woolChange = 3f, healthChange = -4f };
		SheepValue loaded = SaveAndLoad().SheepValueValue;
		Assert.Equal(new[] { 40f, -1.5f, 2f, 0.25f, 3f, -4f },
			new[] { loaded.value, loaded.valueChangeOverTime, loaded.valueChangeOverTimeTarget, loaded.moodChange, loaded.woolChange, loaded.healthChange });
	}

	[Fact]
	public void A_sheep_reads_back_field_by_field()
	{
		mHolder.SheepValue = Sheep("Dolly");
		SheepSaveData s = SaveAndLoad().SheepValue;
		Assert.Equal(("Dolly", 3.5f, FlockSheep.SheepGender.Female, true, WoolSizeController.WoolSize.kSize2, SheepColor.kBlack, 0.75f),
			(s.name, s.sheepAge, s.gender, s.isBaby, s.woolSize, s.woolColor, s.wool));
		Assert.Equal((HatSpriteProvider.Hat.kHatCowboy, AnimatedSprite.HatType.kCoverEars, -20f, 2), (s.currentHat, s.currentHatType, s.mood, s.reviveCount));
		Assert.Equal(new[] { 11f, 12f, 13f, 14f, 15f, 16f, 17f, 18f }, new[] { s.foodValue.value, s.waterValue.value, s.healthValue.value,
			s.loveValue.value, s.heatValue.value, s.sleepValue.value, s.poisonValue.value, s.playValue.value });
	}

	[Fact]
	public void A_sheep_with_an_empty_name_keeps_every_other_field_in_its_place()
	{
		// The empty name must not shift any later field, so the age, gender, revive count and the
		// last need value are checked.
		mHolder.SheepValue = Sheep(string.Empty);
		SheepSaveData s = SaveAndLoad().SheepValue;
		Assert.Equal((string.Empty, 3.5f, FlockSheep.SheepGender.Female, 2, 18f), (s.name, s.sheepAge, s.gender, s.reviveCount, s.playValue.value));
	}

	private static SheepSaveData Sheep(string name)
	{
		// Builds a sheep whose eight need values are 11 to 18 in order, each of its own value
		// type, so any mix-up between them shows in the assertion.
		return new SheepSaveData {
			name = name, sheepAge = 3.5f, gender = FlockSheep.SheepGender.Female, isBaby = true, woolSize = WoolSizeController.WoolSize.kSize2,
			woolColor = SheepColor.kBlack, wool = 0.75f, currentHat = HatSpriteProvider.Hat.kHatCowboy, currentHatType = AnimatedSprite.HatType.kCoverEars,
			mood = -20f, foodValue = new CriticalSheepValue { value = 11f }, waterValue = new CriticalSheepValue { value = 12f },
			healthValue = new SheepValue { value = 13f }, loveValue = new SheepValue { value = 14f }, heatValue = new HeatSheepValue { value = 15f },
			sleepValue = new EnergySheepValue { value = 16f }, poisonValue = new PoisonSheepValue { value = 17f }, playValue = new PlaySheepValue { value = 18f },
			reviveCount = 2 };
	}
}
