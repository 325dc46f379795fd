/*
 * Converts property values to and from the text stored in save files, choosing a format by the
 * exact type through a chain of checks. ToSaveGameValue and FromSaveGameValue must stay paired:
 * every writer branch has a reader branch that splits on the same separators and parses the parts
 * in the same order. Most container branches call back into these methods for their elements.
 * Floats are formatted and parsed with en-US rules, so the decimal point is a dot whatever the
 * device culture. TryGetValue and TrySetValue let the reader accept text with fewer parts than
 * expected.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.Text;

public static class SaveGameValueSerializer
{
  /// <summary>
  /// Dispatches on variable.GetType(), not on T, because the serializer calls it with T as object.
  /// A type that matches no branch falls back to ToString(), and for such types FromSaveGameValue
  /// returns the text unchanged.
  /// </summary>
  public static string ToSaveGameValue<T>(this T variable)
  {
    var NumberFormatInfoProvider = new CultureInfo("en-US").NumberFormat;

    // Null gives an empty string before any type check, whatever the declared type.
    if (variable == null)
    {
      return string.Empty;
    }

    Type propertytype = variable.GetType();

    if (propertytype == typeof(Vector3))
    {
      Vector3 vec3 = (Vector3)(object)variable;
      // Uses four fixed decimals with the parts split by '|'. For example, (1, 2.5, -3) is written
      // as "Vector3(1.0000|2.5000|-3.0000)".
      return string.Format(NumberFormatInfoProvider, "Vector3({0:0.0000}|{1:0.0000}|{2:0.0000})", vec3.x, vec3.y, vec3.z);
    }
    else if (propertytype == typeof(Color))
    {
      Color col = (Color)(object)variable;
      // Color parts are separated by ", " instead of '|', which matches the comma split in the
      // reader.
      return string.Format(NumberFormatInfoProvider, "Color({0:0.0000}, {1:0.0000}, {2:0.0000}, {3:0.0000})", col.r, col.g, col.b, col.a);
    }
    else if (propertytype == typeof(Vector2))
    {
      Vector2 vec2 = (Vector2)(object)variable;
      return string.Format(NumberFormatInfoProvider, "Vector2({0:0.0000}|{1:0.0000})", vec2.x, vec2.y);
    }
    else if (RuntimeExtensions.IsEnum(propertytype))
    {
      // Enums are written by member name. Enum.GetName returns null for a value with no named
      // member, and that formats as an empty string.
      return string.Format(NumberFormatInfoProvider, "{0}", Enum.GetName(propertytype, variable));
    }
    else if (propertytype == typeof(SheepValue) || propertytype.IsSubclassOf(typeof(SheepValue)))
    {
      SheepValue sv = (SheepValue)(object)variable;
      // Uses default number formatting under en-US rules, not the fixed four decimals used for a
      // single float. The reader takes the six fields back in this same order.
      return string.Format(NumberFormatInfoProvider,
        "SheepValue({0}, {1}, {2}, {3}, {4}, {5})",
        sv.value,
        sv.valueChangeOverTime,
        sv.valueChangeOverTimeTarget,
        sv.moodChange,
        sv.woolChange,
        sv.healthChange
      );
    }
    else if (propertytype == typeof(float))
    {
      float f = (float)(object)variable;
      // Rounded to four decimals: 0.123456 is written as "0.1235", so the remaining digits are
      // lost on reading.
      return string.Format(NumberFormatInfoProvider, "{0:0.0000}", f);
    }
    else if (propertytype == typeof(int))
    {
      int i = (int)(object)variable;
      return i.ToString();
    }
    else if (propertytype == typeof(long))
    {
      long l = (long)(object)variable;
      return l.ToString();
    }
    else if (propertytype == typeof(Dictionary<Resource, int>))
    {
      string str = string.Empty;
      var dict = (Dictionary<Resource, int>)(object)variable;
      foreach (var key in dict.Keys)
      {
        // Each entry is "key count," with a space between the two. The reader splits on the commas
        // first and then on the space.
        str += string.Format(NumberFormatInfoProvider, "{0} {1},", key.ToSaveGameValue(), dict[key].ToSaveGameValue());
      }
      return str;
    }
    else if (propertytype == typeof(List<int>))
    {
      string str = string.Empty;
      var dict = (List<int>)(object)variable;
      for (int k = 0; k < dict.Count; k++)
      {
        // Example: [3, 5] becomes "3,5,". RemoveEmptyEntries drops the trailing empty part again
        // when reading.
        str += string.Format(NumberFormatInfoProvider, "{0},", dict[k].ToSaveGameValue());
      }
      return str;
    }
    else if (propertytype == typeof(Stack<Type>))
    {
      string str = string.Empty;
      var stack = (Stack<Type>)(object)variable;
      // Read from the top down; the live stack is left as it is.
      foreach (Type item in stack)
      {
        str += string.Format(NumberFormatInfoProvider, "{0},", item.ToSaveGameValue());
      }
      return str;
    }
    else if (propertytype == typeof(List<Type>))
    {
      string str = string.Empty;
      var stack = (List<Type>)(object)variable;
      for (int i = 0; i < stack.Count; i++)
      {
        str += string.Format(NumberFormatInfoProvider, "{0},", stack[i].ToSaveGameValue());
      }
      return str;
    }
    else if (propertytype == typeof(Type))
    {
      Type type = (Type)(object)variable;
      // Any subclass of PlanInteraction is saved under the name of PlanGuessIntention, so all of
      // them are read back from that one name.
      if (type.IsSubclassOf(typeof(PlanInteraction)))
      {
        return typeof(PlanGuessIntention).Name;
      }
      // Only the short name is written, with no namespace or assembly, and the reader passes it to
      // Type.GetType unchanged.
      return type.Name;
    }
    else if (propertytype == typeof(bool))
    {
      // Gives "True" or "False", which the reader compares against bool.TrueString.
      return variable.ToString();
    }
    else if (propertytype == typeof(DateTime))
    {
      string str = string.Empty;
      // Writes six comma-terminated fields, from year down to second; milliseconds and
      // DateTimeKind are not kept.
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Year);
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Month);
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Day);
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Hour);
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Minute);
      str += string.Format(NumberFormatInfoProvider, "{0},", ((DateTime)(object)variable).Second);
      return str;
    }
    else if (propertytype == typeof(int[]))
    {
      string str = string.Empty;
      var array = (int[])(object)variable;
      // The length comes first: [4, 7] becomes "2,4,7,", and the reader sizes the array from that
      // first field.
      str += string.Format(NumberFormatInfoProvider, "{0},", array.Length.ToString());
      for (int i = 0; i < array.Length; i++)
      {
        str += string.Format(NumberFormatInfoProvider, "{0},", array[i].ToString());
      }
      return str;
    }
    else if (propertytype == typeof(DateTime[]))
    {
      string str = string.Empty;
      var array = (DateTime[])(object)variable;
      foreach (var dat in array)
      {
        // Each date already contains commas, so entries are closed by "||" instead, which is what
        // the reader splits on.
        str += dat.ToSaveGameValue();
        str += "||";
      }
      return str;
    }
    else if (propertytype == typeof(List<AchievementManager.Achievement>))
    {
      string str = string.Empty;
      var list = (List<AchievementManager.Achievement>)(object)variable;
      for (int i = 0; i < list.Count; i++)
      {
        // One achievement per line: identifier, progress and steps. Unlike most branches, these
        // fields are formatted directly rather than through ToSaveGameValue.
        str += string.Format(NumberFormatInfoProvider, "{0},{1},{2}\n", list[i].identifier, list[i].progress, list[i].steps);
      }
      return str;
    }
    else if (propertytype == typeof(List<StatisticsManager.StatisticsToken>))
    {
      string output = string.Empty;
      var list = (List<StatisticsManager.StatisticsToken>)(object)variable;
      for (int i = 0; i < list.Count; i++)
      {
        // One token per line as identifier and value. An empty value leaves "identifier,", which
        // the reader still accepts.
        output += string.Format(NumberFormatInfoProvider, "{0},{1}\n", list[i].identifier, list[i].value);
      }
      return output;
    }
    else if (propertytype == typeof(Dictionary<Environments, PastureLimitter.ActiveLimit>))
    {
      string output = string.Empty;
      var dict = (Dictionary<Environments, PastureLimitter.ActiveLimit>)(object)variable;
      foreach (var kvp in dict)
      {
        string env = kvp.Key.ToSaveGameValue();
        string l = kvp.Value.left.ToSaveGameValue();
        string r = kvp.Value.right.ToSaveGameValue();
        // One line per environment, in the form "environment,left||right", with both sides
        // converted through ToSaveGameValue.
        output += string.Format(NumberFormatInfoProvider, "{0},{1}||{2}\n", env, l, r);
      }
      return output;
    }
    else if (propertytype == typeof(SheepSaveData))
    {
      SheepSaveData data = (SheepSaveData)(object)variable;
      StringBuilder output = new StringBuilder();

      // Writes nineteen fields, one per line, in a fixed order starting with the raw name. The
      // reader takes them back by position, so a new field must go at the same position in both
      // methods.
      output.Append(data.name).Append("\n");
      output.Append(data.sheepAge.ToSaveGameValue()).Append("\n");
      output.Append(data.gender.ToSaveGameValue()).Append("\n");
      output.Append(data.isBaby.ToSaveGameValue()).Append("\n");
      output.Append(data.woolSize.ToSaveGameValue()).Append("\n");
      output.Append(data.woolColor.ToSaveGameValue()).Append("\n");
      output.Append(data.wool.ToSaveGameValue()).Append("\n");
      output.Append(data.currentHat.ToSaveGameValue()).Append("\n");
      output.Append(data.currentHatType.ToSaveGameValue()).Append("\n");
      output.Append(data.mood.ToSaveGameValue()).Append("\n");
      output.Append(data.foodValue.ToSaveGameValue()).Append("\n");
      output.Append(data.waterValue.ToSaveGameValue()).Append("\n");
      output.Append(data.healthValue.ToSaveGameValue()).Append("\n");
      output.Append(data.loveValue.ToSaveGameValue()).Append("\n");
      output.Append(data.heatValue.ToSaveGameValue()).Append("\n");
      output.Append(data.sleepValue.ToSaveGameValue()).Append("\n");
      output.Append(data.poisonValue.ToSaveGameValue()).Append("\n");
      output.Append(data.playValue.ToSaveGameValue()).Append("\n");
      // No newline follows the last field, so a name without line breaks makes the text split into
      // exactly nineteen parts.
      output.Append(data.reviveCount.ToSaveGameValue());

      return output.ToString();
    }
    else if (propertytype == typeof(Queue<ItemEnum>))
    {
      string output = string.Empty;
      var list = (Queue<ItemEnum>)(object)variable;
      // Read in order; the live queue is left as it is.
      foreach (ItemEnum item in list)
      {
        // One item per line. The reader enqueues the items in the same order, so the front item
        // stays at the front.
        output += item.ToSaveGameValue() + "\n";
      }
      return output;
    }
    else if (propertytype == typeof(Queue<DateTime>))
    {
      string output = string.Empty;
      var list = (Queue<DateTime>)(object)variable;
      // Read in order; the live queue is left as it is.
      foreach (DateTime date in list)
      {
        // Same layout as the item queue, one date per line; the commas inside each date do not
        // clash with the line breaks.
        output += date.ToSaveGameValue() + "\n";
      }
      return output;
    }

    return variable.ToString();
  }

  /// <summary>
  /// Converts the save game value representation to the corresponding value.
  /// </summary>
  /// <param name="inputString">The value as written by ToSaveGameValue. Ex: Color with r=0.3, g=0.2, b=1, a=0 should be "Color(0.3000, 0.2000, 1.0000, 0.0000)".</param>
  /// <param name="propertytype">The property type we want to convert the value to.</param>
  /// <returns>A value readable by PropertyInfo.setValue().</returns>
  public static object FromSaveGameValue(string inputString, Type propertytype)
  {
    var NumberFormatInfoProvider = new CultureInfo("en-US").NumberFormat;

    if (propertytype == typeof(Vector3))
    { //inputString is "Vector3(x|y|z)"
      // Strips the prefix and the closing bracket, leaving "1.0000|2.5000|-3.0000" ready to split.
      inputString = inputString.Replace("Vector3(", string.Empty).Replace(")", string.Empty);
      string[] param = inputString.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

      float x = float.Parse(param[0], NumberFormatInfoProvider);
      float y = float.Parse(param[1], NumberFormatInfoProvider);
      float z = float.Parse(param[2], NumberFormatInfoProvider);

      return new Vector3(x, y, z);
    }
    else if (propertytype == typeof(Color))
    { //inputString is "Color(r, g, b, a)"
      inputString = inputString.Replace("Color(", string.Empty).Replace(")", string.Empty);
      // The spaces after the commas stay in the parts; float.Parse with a format provider accepts
      // leading white space.
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

      float r = float.Parse(param[0], NumberFormatInfoProvider);
      float g = float.Parse(param[1], NumberFormatInfoProvider);
      float b = float.Parse(param[2], NumberFormatInfoProvider);
      float a = float.Parse(param[3], NumberFormatInfoProvider);

      return new Color(r, g, b, a);
    }
    else if (propertytype == typeof(Vector2))
    {	//inputString is "Vector2(x|y)"
      inputString = inputString.Replace("Vector2(", string.Empty).Replace(")", string.Empty);
      string[] param = inputString.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

      float x = float.Parse(param[0], NumberFormatInfoProvider);
      float y = float.Parse(param[1], NumberFormatInfoProvider);

      return new Vector2(x, y);
    }
    else if (propertytype == typeof(SheepValue) || propertytype.IsSubclassOf(typeof(SheepValue)))
    {
      inputString = inputString.Replace("SheepValue(", string.Empty).Replace(")", string.Empty);
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

      float value = float.Parse(param[0], NumberFormatInfoProvider);
      float valueChangeOverTime = float.Parse(param[1], NumberFormatInfoProvider);
      float valueChangeOverTimeTarget = float.Parse(param[2], NumberFormatInfoProvider);
      float moodChange = float.Parse(param[3], NumberFormatInfoProvider);
      float woolChange = float.Parse(param[4], NumberFormatInfoProvider);
      float healthChange = float.Parse(param[5], NumberFormatInfoProvider);

      // Creates the exact saved subclass, so propertytype needs a public parameterless
      // constructor. The six parsed fields are then set on that instance.
      var sheepValue = Activator.CreateInstance(propertytype);
      SheepValue sv = sheepValue as SheepValue;
      sv.value = value;
      sv.valueChangeOverTime = valueChangeOverTime;
      sv.valueChangeOverTimeTarget = valueChangeOverTimeTarget;
      sv.moodChange = moodChange;
      sv.woolChange = woolChange;
      sv.healthChange = healthChange;

      return sv;
    }
    else if (propertytype == typeof(float))
    {
      // en-US rules make "0.1235" parse the same way on every device culture.
      float f = float.Parse(inputString, NumberFormatInfoProvider);
      return f;
    }
    else if (propertytype == typeof(int))
    {
      int i = int.Parse(inputString);
      return i;
    }
    else if (propertytype == typeof(long))
    {
      long i = long.Parse(inputString);
      return i;
    }
    else if (propertytype == typeof(Dictionary<Resource, int>))
    {
      // A text like "X 3,Y 5," splits into "X 3" and "Y 5", and each of those then splits on the
      // space into key and count.
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      var dict = new Dictionary<Resource, int>();
      for (int i = 0; i < param.Length; i++)
      {
        string[] key = param[i].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        Resource r = (Resource)FromSaveGameValue(key[0], typeof(Resource));
        int value = (int)FromSaveGameValue(key[1], typeof(int));
        // Add throws on a repeated key; text written by the dictionary branch never repeats one.
        dict.Add(r, value);
      }
      return dict;
    }
    else if (propertytype == typeof(List<int>))
    {
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      var list = new List<int>();
      for (int i = 0; i < param.Length; i++)
      {
        list.Add((int)FromSaveGameValue(param[i], typeof(int)));
      }
      return list;
    }
    else if (propertytype == typeof(Stack<Type>))
    {
      // Example: a stack where B was pushed after A is written as "B,A,".
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      var stack = new Stack<Type>();

      // The saved text runs from the top of the stack down, so it is pushed from its end to keep
      // the old top item on top.
      for (int i = param.Length - 1; i >= 0; i--)
      {
        stack.Push((Type)FromSaveGameValue(param[i], typeof(Type)));
      }
      return stack;
    }
    else if (propertytype == typeof(List<Type>))
    {
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      var stack = new List<Type>();

      for (int i = 0; i < param.Length; i++)
      {
        stack.Add((Type)FromSaveGameValue(param[i], typeof(Type)));
      }
      return stack;
    }
    else if (propertytype == typeof(Type))
    {
      // Type.GetType returns null for a name it cannot find rather than throwing.
      return Type.GetType(inputString);
    }
    else if (RuntimeExtensions.IsEnum(propertytype))
    {
      // Parses the member name that the writer produced. Enum.Parse is case-sensitive here and
      // throws on an unknown name.
      return Enum.Parse(propertytype, inputString);
    }
    else if (propertytype == typeof(bool))
    {
      // Only the exact text "True" gives true; anything else, including an empty string, gives
      // false.
      return inputString == bool.TrueString ? true : false;
    }
    else if (propertytype == typeof(DateTime))
    {
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      // Takes the fields in the writer's order, from year to second. The result has
      // DateTimeKind.Unspecified.
      return new DateTime(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]), int.Parse(param[3]), int.Parse(param[4]), int.Parse(param[5]));
    }
    else if (propertytype == typeof(int[]))
    {
      string[] param = inputString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
      // "2,4,7" gives a count of 2 and the array [4, 7]; any parts beyond count + 1 are ignored.
      int count = int.Parse(param[0]);
      int[] array = new int[count];
      for (int i = 0; i < count; i++)
      {
        array[i] = int.Parse(param[i + 1]);
      }
      return array;
    }
    else if (propertytype == typeof(DateTime[]))
    {
      // Each "||"-separated piece is a full six-field date, handed back to the DateTime branch.
      string[] param = inputString.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
      var list = new List<DateTime>();
      foreach (var no in param)
      {
        list.Add((DateTime)FromSaveGameValue(no, typeof(DateTime)));
      }
      return list.ToArray();
    }
    else if (propertytype == typeof(List<AchievementManager.Achievement>))
    {
      var list = new List<AchievementManager.Achievement>();
      string[] lines = inputString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < lines.Length; i++)
      {
        string[] param = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        // Expects at least three comma fields per line, with the identifier passed as text.
        list.Add(new AchievementManager.Achievement(param[0], int.Parse(param[1]), int.Parse(param[2])));
      }
      return list;
    }
    else if (propertytype == typeof(List<StatisticsManager.StatisticsToken>))
    {
      var list = new List<StatisticsManager.StatisticsToken>();
      string[] lines = inputString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < lines.Length; i++)
      {
        string[] param = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        // A token saved with an empty value leaves "identifier,", which splits into a single part,
        // so the value falls back to an empty string. The first part must name a
        // StatisticsTokenIdentifier member, and the second constructor argument is always empty.
        var value = param.Length > 1 ? param[1] : string.Empty;
        list.Add(new StatisticsManager.StatisticsToken((StatisticsManager.StatisticsTokenIdentifier)Enum.Parse(typeof(StatisticsManager.StatisticsTokenIdentifier), param[0]), string.Empty, value));
      }
      return list;
    }
    else if (propertytype == typeof(Dictionary<Environments, PastureLimitter.ActiveLimit>))
    {
      var dict = new Dictionary<Environments, PastureLimitter.ActiveLimit>();
      string[] lines = inputString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < lines.Length; i++)
      {
        string[] param = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        // "0||5" gives left 0 and right 5; a missing side defaults to 0 through TryGetValue.
        string[] lr = param[1].Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
        Environments environment = (Environments)FromSaveGameValue(param[0], typeof(Environments));
        int l = TryGetValue<int>(lr, 0, 0);
        int r = TryGetValue<int>(lr, 1, 0);
        dict.Add(environment, new PastureLimitter.ActiveLimit(l, r));
      }
      return dict;
    }
    else if (propertytype == typeof(SheepSaveData))
    {
      // Empty lines are kept, such as an empty name, so every field stays at its position.
      string[] param = inputString.Split(new string[] { "\n" }, StringSplitOptions.None);
      // param[0] always exists, because Split returns at least one element. With a shorter text,
      // TrySetValue leaves the remaining fields at the values a new SheepSaveData starts with.
      SheepSaveData data = new SheepSaveData();
      data.name = param[0];
      TrySetValue(param, 1, ref data.sheepAge);
      TrySetValue(param, 2, ref data.gender);
      TrySetValue(param, 3, ref data.isBaby);
      TrySetValue(param, 4, ref data.woolSize);
      TrySetValue(param, 5, ref data.woolColor);
      TrySetValue(param, 6, ref data.wool);
      TrySetValue(param, 7, ref data.currentHat);
      TrySetValue(param, 8, ref data.currentHatType);
      TrySetValue(param, 9, ref data.mood);
      TrySetValue(param, 10, ref data.foodValue);
      TrySetValue(param, 11, ref data.waterValue);
      TrySetValue(param, 12, ref data.healthValue);
      TrySetValue(param, 13, ref data.loveValue);
      TrySetValue(param, 14, ref data.heatValue);
      TrySetValue(param, 15, ref data.sleepValue);
      TrySetValue(param, 16, ref data.poisonValue);
      TrySetValue(param, 17, ref data.playValue);
      TrySetValue(param, 18, ref data.reviveCount);
      return data;
    }
    else if (propertytype == typeof(Queue<ItemEnum>))
    {
      string[] param = inputString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
      // Enqueued in saved order, so the first line becomes the front of the queue.
      var list = new Queue<ItemEnum>(param.Length);
      for (int i = 0; i < param.Length; i++)
      {
        list.Enqueue((ItemEnum)FromSaveGameValue(param[i], typeof(ItemEnum)));
      }
      return list;
    }
    else if (propertytype == typeof(Queue<DateTime>))
    {
      string[] param = inputString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
      var list = new Queue<DateTime>(param.Length);
      for (int i = 0; i < param.Length; i++)
      {
        list.Enqueue((DateTime)FromSaveGameValue(param[i], typeof(DateTime)));
      }
      return list;
    }

    // Unmatched types, string among them, get the text back unchanged.
    return inputString;
  }

  /// <summary>
  /// Returns defaultValue when index falls outside input instead of throwing. A part that is
  /// present but badly formed still throws from its parse.
  /// </summary>
  public static T TryGetValue<T>(IList<string> input, int index, T defaultValue)
  {
    if (index >= 0 && index < input.Count)
    {
      return (T)FromSaveGameValue(input[index], typeof(T));
    }
    return defaultValue;
  }

  /// <summary>
  /// Works like TryGetValue, but leaves output untouched when the index is missing, so the field
  /// keeps its earlier value.
  /// </summary>
  public static void TrySetValue<T>(IList<string> input, int index, ref T output)
  {
    if (index >= 0 && index < input.Count)
    {
      output = (T)FromSaveGameValue(input[index], typeof(T));
    }
  }
}
