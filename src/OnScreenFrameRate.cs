/*
 * Lets the user switch the frame rate between uncapped and one of several fixed caps. Button
 * clicks only change the mTmp fields and button colors. Update compares those with the applied
 * fields and writes Application.targetFrameRate, so changes take effect on the next Update. Green
 * marks the active choice and red the others.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class OnScreenFrameRate : OnScreenWindow {
    static readonly Rect WINDOW_SIZE_SMALL = new Rect(20, 20, Screen.width / 5, Screen.height / 5f);
    static readonly Rect WINDOW_SIZE_LARGE = new Rect(20, 20, Screen.width / 2, Screen.height / 3.5f);

    static readonly int DEFAULT_TARGET_FPS = 60;

    public override string windowTitle { get { return "Frame Rate"; } }

    OnScreenButton mBtnUnlimitedFps;

    List<PresetButton> mPresetButtons;

    public bool mUnlimitedFps = true;
    public bool mTmpUnlimitedFps = true;

    public int mTargetFps = DEFAULT_TARGET_FPS;
    public int mTmpTargetFps = DEFAULT_TARGET_FPS;

    protected void Awake() {

        this.rect = WINDOW_SIZE_SMALL;
        // -1 lets the platform use its default rate, matching the unlimited state the fields start
        // in.
        Application.targetFrameRate = -1;
        mBtnUnlimitedFps = new OnScreenButton() {
            text = "Unlimited FPS",
            callback = BtnUnlimitedFps_Clicked,
            color = Color.green
        };

        mPresetButtons = new List<PresetButton>();
        mPresetButtons.Add(new PresetButton(1, PresetButton_Clicked));
        mPresetButtons.Add(new PresetButton(2, PresetButton_Clicked));
        mPresetButtons.Add(new PresetButton(5, PresetButton_Clicked));
        mPresetButtons.Add(new PresetButton(10, PresetButton_Clicked));
        mPresetButtons.Add(new PresetButton(30, PresetButton_Clicked));
        mPresetButtons.Add(new PresetButton(60, PresetButton_Clicked));

        for(int i = 0; i < mPresetButtons.Count; i++) {
            if(i != 0) {
                mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Left, mPresetButtons[i - 1]);
            }
            if(i < mPresetButtons.Count - 1) {
                mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Right, mPresetButtons[i + 1]);
            }
            // Every preset links Up to the toggle, while the toggle's Down always leads to the
            // first preset.
            mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Up, mBtnUnlimitedFps);
        }
        mBtnUnlimitedFps.gamepadNeighbours.Add(GamePadDirection.Down, mPresetButtons[0]);

        this.firstSelected = mBtnUnlimitedFps;
    }

    void BtnUnlimitedFps_Clicked() {
        mTmpUnlimitedFps = !mTmpUnlimitedFps;
        mBtnUnlimitedFps.color = mTmpUnlimitedFps ? Color.green : Color.red;
        foreach(PresetButton button in mPresetButtons) {
            // Any mode switch makes Update reset the target to 60, so no preset stays marked.
            button.color = Color.red;
        }
    }

    void PresetButton_Clicked(PresetButton button) {
        foreach(PresetButton presetButton in mPresetButtons) {
            if(presetButton == button) {
                presetButton.color = Color.green;
            }
            else {
                presetButton.color = Color.red;
            }

            // Only the pending value changes here; Update applies it while capped.
            mTmpTargetFps = button.mFps;
        }
    }

    internal class PresetButton : OnScreenButton {
        public PresetButton(int fps, Action<PresetButton> handler) {
            text = string.Empty + fps;
            mFps = fps;
            color = Color.red;
            // The closure passes this button to the shared handler, so one method serves all
            // presets and can tell which one was clicked.
            callback = () => {
                handler(this);
            };
        }
        public int mFps { get; private set; }
    }

    protected void Update() {
        // A mode switch resets both targets to 60. Every earlier switch did so too, so turning the
        // cap on always applies 60 until a preset is picked. Capped mode also uses the larger
        // window size.
        if(mTmpUnlimitedFps != mUnlimitedFps) {
            Application.targetFrameRate = mTmpUnlimitedFps ? -1 : mTargetFps;
            rect.width = mTmpUnlimitedFps ? WINDOW_SIZE_SMALL.width : WINDOW_SIZE_LARGE.width;
            rect.height = mTmpUnlimitedFps ? WINDOW_SIZE_SMALL.height : WINDOW_SIZE_LARGE.height;
            mTargetFps = DEFAULT_TARGET_FPS;
            mTmpTargetFps = DEFAULT_TARGET_FPS;
            mUnlimitedFps = mTmpUnlimitedFps;
        }

        // After a switch both targets equal 60, so nothing more is written that frame. Picking 30
        // later makes this apply 30.
        if(!mUnlimitedFps && mTmpTargetFps != mTargetFps) {
            Application.targetFrameRate = mTmpTargetFps;
            mTargetFps = mTmpTargetFps;
        }
    }

    protected override void DrawWindow() {
        GUILayout.BeginVertical();
        mBtnUnlimitedFps.Draw();

        if(!mUnlimitedFps) {
            GUILayout.BeginHorizontal();
            foreach(PresetButton button in mPresetButtons) {
                button.Draw();
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();
    }
}
