/*
 * Builds a two-column window of cheat buttons and wires their gamepad neighbours into a grid. Most
 * buttons push the matching key code onto the shared cheat queue, and the rest act directly. The
 * columns split at Count / 2, and that same split drives navigation, layout and window height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenCheatWindow : OnScreenWindow {
    /// <summary>
    /// Static readonly, so the size is read from Screen once when the class is initialised and does
    /// not follow later resolution changes.
    /// </summary>
    static readonly Rect WINDOW_SIZE = new Rect(20, 20, Screen.width / 2.5f, Screen.height * 0.67f);

    List<CheatKey> mCheats = new List<CheatKey>();

    class CheatKey : OnScreenButton {
        public CheatKey(string label, Action callback) {
            this.text = label;
            this.callback = callback;
        }
    }

    /// <summary>
    /// The key goes into a closure, so a click enqueues that key. The key values are read from the
    /// cheats object when Awake runs.
    /// </summary>
    class KeyboardCheat : CheatKey {
        public KeyboardCheat(string label, KeyCode key) : base(label, () => {
            GlobalGameObjects.Cheats.CheatQueue.Enqueue(key);
        }) { }
    }

    public override string windowTitle { get { return "Cheats"; } }
    protected void Awake() {
        this.rect = WINDOW_SIZE;
        mCheats.Add(new KeyboardCheat("Spawn Sheep", GlobalGameObjects.Cheats.keyToSpawnSheep));
        mCheats.Add(new KeyboardCheat("Kill Sheep", GlobalGameObjects.Cheats.keyToKillSheep));
        mCheats.Add(new KeyboardCheat("Spawn Heart", GlobalGameObjects.Cheats.keyToSpawnHeart));
        mCheats.Add(new KeyboardCheat("Spawn Happy Star", GlobalGameObjects.Cheats.keyToSpawnHappyStarsFromSheep));
        mCheats.Add(new KeyboardCheat("Spawn Consumables", GlobalGameObjects.Cheats.keyToSpawnEachConsumable));
        mCheats.Add(new KeyboardCheat("Remove Consumables", GlobalGameObjects.Cheats.keyToRemoveAllConsumables));
        mCheats.Add(new KeyboardCheat("Spawn Thunder Cloud", GlobalGameObjects.Cheats.keyToSpawnThunderCloud));
        mCheats.Add(new KeyboardCheat("Grow Fruits", GlobalGameObjects.Cheats.keyToGrowFruits));
        mCheats.Add(new KeyboardCheat("Start Challenge", GlobalGameObjects.Cheats.keyToStartChallenge));
        mCheats.Add(new KeyboardCheat("Add Level", GlobalGameObjects.Cheats.keyToAddLevel));
        mCheats.Add(new KeyboardCheat("Unlock All Items", GlobalGameObjects.Cheats.keyToUnlockAllItems));
        mCheats.Add(new KeyboardCheat("Increase Pasture", GlobalGameObjects.Cheats.keyToIncreasePasture));
        mCheats.Add(new KeyboardCheat("Make Needs Appear", GlobalGameObjects.Cheats.keyToMakeNeedsAppear));
        mCheats.Add(new KeyboardCheat("Toggle Hud", GlobalGameObjects.Cheats.keyToHideHud));
        mCheats.Add(new KeyboardCheat("Toggle Challenges", GlobalGameObjects.Cheats.keyToHideChallenges));
        // These three act immediately instead of going through the cheat queue.
        mCheats.Add(new CheatKey("Give Gems", () => {
            GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, 1000, false);
        }));
        mCheats.Add(new CheatKey("Toggle Ads", () => {
            Config.ToggleAds();
        }));
        mCheats.Add(new CheatKey("Toogle TV", () => {
            Config.UseTvLayout(!Config.IsTvLayout());
        }));

        // With the 18 cheats here the split is 9: indices 0-8 form the left column and 9-17 the
        // right. So Right from 4 leads to 13, and 13 gets Left back to 4. The top and bottom of
        // each column get no Up or Down link, so focus stops there.
        for(int i = 0; i < mCheats.Count / 2; i++) {
            if(i != 0) {
                mCheats[i].gamepadNeighbours.Add(GamePadDirection.Up, mCheats[i - 1]);
            }
            if(i < mCheats.Count / 2 - 1) {
                mCheats[i].gamepadNeighbours.Add(GamePadDirection.Down, mCheats[i + 1]);
            }
            if(i + mCheats.Count / 2 < mCheats.Count) {
                mCheats[i].gamepadNeighbours.Add(GamePadDirection.Right, mCheats[i + mCheats.Count / 2]);
                mCheats[i + mCheats.Count / 2].gamepadNeighbours.Add(GamePadDirection.Left, mCheats[i]);
            }
        }

        // The right column gets only vertical links here, since its Left links were added above.
        // With an odd count the right column is one longer, and its last button has no Left
        // neighbour.
        for(int i = mCheats.Count / 2; i < mCheats.Count; i++) {
            if(i != mCheats.Count / 2) {
                mCheats[i].gamepadNeighbours.Add(GamePadDirection.Up, mCheats[i - 1]);
            }
            if(i < mCheats.Count - 1) {
                mCheats[i].gamepadNeighbours.Add(GamePadDirection.Down, mCheats[i + 1]);
            }
        }

        this.firstSelected = mCheats[0];
    }
    protected override void DrawWindow() {
        GUILayout.BeginVertical();
        
        // One row of BUTTON_HEIGHT + 12 per left-column button plus one extra row, so 18 cheats
        // give ten rows.
        this.rect.height = (OnScreenWindowManager.BUTTON_HEIGHT + 12f) * (mCheats.Count / 2) + OnScreenWindowManager.BUTTON_HEIGHT + 12f;
        
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        for(int i = 0; i < mCheats.Count / 2; i++) {
            mCheats[i].Draw();
        }
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        for(int i = mCheats.Count / 2; i < mCheats.Count; i++) {
            mCheats[i].Draw();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Draws a plain button outside the gamepad grid that enqueues the key on a mouse click.
    /// </summary>
    void DrawCheatKey(string name, KeyCode cheatKey) {
        if(GUILayout.Button(name)) {
            GlobalGameObjects.Cheats.CheatQueue.Enqueue(cheatKey);
        }
    }
}
