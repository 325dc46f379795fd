/*
 * Maps each SheepColor value to a Unity Color, building the lookup table lazily on the first
 * GetColor call and reusing it for every later call.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class CustomColor{


    private static Dictionary<SheepColor, Color> mColors = null;

    /// <summary>
    /// Converts 0–255 channel values to Unity's 0–1 floats, with alpha left at 1; for example, 112
    /// becomes 112 / 255 ≈ 0.439.
    /// </summary>
    private static Color MakeColor(int r, int g, int b) {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    public static Color GetColor(SheepColor color) {
        // The table is filled only once. A SheepColor value not added here makes the indexer below
        // throw KeyNotFoundException.
        if (mColors == null){
            mColors = new Dictionary<SheepColor, Color>();
            mColors.Add(SheepColor.kDarkBrown, MakeColor(112, 75, 50));
            mColors.Add(SheepColor.kBlack, MakeColor(70, 70, 70));
            mColors.Add(SheepColor.kBrightGrey, MakeColor(187, 187, 187));
            mColors.Add(SheepColor.kPink, MakeColor(255, 225, 255));
            mColors.Add(SheepColor.kBrightBlue, MakeColor(200, 240, 255));
            mColors.Add(SheepColor.kBrightGreen, MakeColor(180, 225, 110));
            mColors.Add(SheepColor.kBeige, MakeColor(220, 220, 175));
            mColors.Add(SheepColor.kBlue, MakeColor(115, 180, 220));
            mColors.Add(SheepColor.kGrey, MakeColor(100, 100, 100));
            mColors.Add(SheepColor.kBrightOrange, MakeColor(255, 220, 135));
            mColors.Add(SheepColor.kWhite, MakeColor(255, 255, 255));
            mColors.Add(SheepColor.kBrightBrown, MakeColor(173, 110, 69));
            mColors.Add(SheepColor.kPurple, MakeColor(180, 131, 211));
        }

		return mColors[color];
    }
}
