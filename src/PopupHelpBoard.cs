/*
 * Builds a paged help board that shows one tutorial topic at a time as an animation clip, a
 * description string and a page counter, browsed with left and right arrow buttons. Create fills a
 * static topic table. CreateBackgroundWithText then builds the board and three reusable slides
 * held in a three-node linked list, and GetButtons adds the confirm and arrow buttons. Each arrow
 * press moves the current node, parks the incoming slide off screen, tweens all three slides one
 * 4-unit step, and rewrites the incoming slide's animation, text and page number. All board state
 * is static, so each Create rebuilds it and the live instance reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundles the parts of one carousel slide so they can be rewritten together; the properties are
/// set only in the constructor, and CreateBackgroundWithText makes three of these.
/// </summary>
public class SlideObject
{
    public SlideObject(GameObject go, CCText cct, StretchBox sb, Animator an, CCText num)
    {
        gameobject = go;
        text       = cct;
        background = sb;
        animator   = an;
        page       = num;
    }

    public GameObject gameobject   { get; private set; }
    public CCText     text         { get; private set; }
    public StretchBox background   { get; private set; }
    public Animator   animator     { get; private set; }
    public CCText     page         { get; private set; }
}

public class PopupHelpBoard : Popup
{
    /// <summary>
    /// Used as the fraction of a box's height that fitted text may fill, so a 0.2-tall box leaves
    /// 0.16 for text.
    /// </summary>
    private const  float DEFAULT_CLIPPING_WIDTH  = 0.8f;
    private const  float DEFAULT_CLIPPING_HEIGHT = 0.5f;
    /// <summary>
    /// Length in seconds of one slide step, passed to Move by both arrows.
    /// </summary>
    private        float duration                = 0.75f;
    /// <summary>
    /// Static so Update can read it; its world-to-local matrix goes to the page counter material
    /// each frame.
    /// </summary>
    private static StretchBox mPageBackground    = null;

    private        Material   mAnimationMaterial;
    private        Material   mTextMaterial;
    private        Material   mPageNumberMaterial;

    bool               isMainMenu;
    static GameObject  mFrame;
    static BoxCollider mCollider;
    private static     InputHandler                                       iHandler;
    /// <summary>
    /// Maps each animator state name to the description string shown under it.
    /// </summary>
    static             Dictionary<string, string>                         mTopics;
    /// <summary>
    /// Snapshot of mTopics so topics can be reached by index; page N is entry N-1.
    /// </summary>
    static             KeyValuePair<string, string>[]                     topicArray;
    static             GameObject[]                                       pageNumbers;
    static             SlideObject[]                                      mSlides;
    /// <summary>
    /// Node of the slide currently facing the user; SetDescription, SetAnimation, UpdatePageNumber
    /// and EnableSliders all work relative to it.
    /// </summary>
    static             LinkedListNode<SlideObject>                        mLinkedCurrent;
    static             LinkedList<SlideObject>                            mLinkedList;
    /// <summary>
    /// Zero-based index into topicArray of the topic on the current slide.
    /// </summary>
    static             int                                                current;
    /// <summary>
    /// Number of slide tweens still running; arrows and Move do nothing until it is back to zero.
    /// </summary>
    private            int                                                mCurrentMovementTweens;

    /// <summary>
    /// The topic table must be filled before CreateBackgroundWithText runs, because that method
    /// builds page labels from mTopics.Count and shows topic 0 from topicArray.
    /// </summary>
    public static Popup Create(PopupQueue.PopupHelpBoardParameters parameters)
    {
        if(parameters.ShouldPause)
        {
            StopTimeScale();
        }

        mTopics = new Dictionary<string, string>();

        // The gamepad topic is added ahead of the rest only while a pad is active, so it becomes
        // page 1 and the topic count rises from 25 to 26.
        if(GamePadController.GetActiveGamePads().Count > 0)
        {
            mTopics.Add("tut_gamepad", "T_TUTORIAL_GAMEPAD");
        }

        mTopics.Add("tut_emoticon_overview", "T_TUTORIAL_OVERVIEW");

        mTopics.Add("tut_feed_sheep",              "T_TUTORIAL_EAT_04");
        mTopics.Add("tut_turn_sheep",              "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE");
        mTopics.Add("tut_throw_sheep",             "T_TUTORIAL_THROW_02");
        mTopics.Add("tut_roll_sheep",              "T_TUTORIAL_ROLL_02");
        mTopics.Add("tut_happystar",               "T_TUTORIAL_DISRUPT_02");
        mTopics.Add("new_sheep",                   "T_TUTORIAL_SHOP_02");
        mTopics.Add("tut_longpress_item",          "T_TUTORIAL_ITEM_01");
        mTopics.Add("tut_merge_clouds",            "T_TUTORIAL_CLOUDS_02");
        mTopics.Add("tut_small_waterpuddle",       "T_TUTORIAL_PUDDLE_SMALL_02");
        mTopics.Add("tut_big_waterpuddle",         "T_TUTORIAL_PUDDLE_LARGE_03");
        mTopics.Add("tut_split_clouds",            "T_TUTORIAL_CLOUDS_SPLIT_02");
        mTopics.Add("tut_use_scissor",             "T_TUTORIAL_WOOL_02");
        mTopics.Add("tut_plant_flowers",           "T_TUTORIAL_PLANT_FLOWERS_02");
        mTopics.Add("tut_partner",                 "T_TUTORIAL_FLOWERS_04");
        mTopics.Add("tut_love",                    "T_TUTORIAL_FLOWERS_05");
        mTopics.Add("expand_meadow",               "T_TUTORIAL_PASTURE_02");
        mTopics.Add("move_object",                 "T_TUTORIAL_LONGPRESS_02");
        // start of tut_lightning_cloud
        mTopics.Add("dark_cloud" ,                  "T_TUTORIAL_THUNDER_02");
        mTopics.Add("thundercloud hits mushroom",  "T_TUTORIAL_LIGHTNING_02");
        // end of tut_lightning_cloud
        mTopics.Add("tut_longpress",               "T_TUTORIAL_LONGPRESS_SHEEP_03");
        mTopics.Add("increase storage",            "T_TUTORIAL_INCREASE_STORAGE_01");
        mTopics.Add("tut_trampolin",               "T_TUTORIAL_TRAMPOLINE");
        mTopics.Add("tut_swing",                   "T_TUTORIAL_SWING_01");
        mTopics.Add("tut_seesaw",                  "T_TUTORIAL_SEESAW_01");

        // Copies the entries into an array in enumeration order; that order is the page order used
        // by the arrows.
        int v = 0;
        topicArray = new KeyValuePair<string, string>[mTopics.Count];
        foreach(KeyValuePair<string, string> kvp in mTopics)
        {
            topicArray[v] = kvp;
            ++v;
        }

        // Set up main game object & add controller script.
        int UI_LAYER = LayerMask.NameToLayer("UI");
        GameObject root = CreateBackgroundWithText();
        root.layer = UI_LAYER;
        PopupHelpBoard popupScript = root.AddComponent<PopupHelpBoard>();
        popupScript.mPauseGame = parameters.ShouldPause;
        popupScript.GetButtons(root, parameters.ShouldPause, parameters.CallbackConfirm);
        // Init loads the three materials that Update writes to every frame, so it must run before
        // the first Update.
        popupScript.Init();
        popupScript.isMainMenu = parameters.isMainMenu;
        // The back button runs the same caller callback as the confirm button.
        popupScript.backbuttonCallback += parameters.CallbackConfirm;

        // In game, half the ad height is taken off the vertical center so the board is centered in
        // the space left above the ad; in the main menu the full screen height is used.
        float adHeight = parameters.isMainMenu ? 0.0f : Config.GetAdHeight(true);
        Vector3 screenPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - adHeight) * 0.5f, -3.0f));
        root.transform.position = screenPos;

        float scale = parameters.isMainMenu ? 1.0f : Config.GetAvailableScreenHeight(true);
        root.transform.localScale = Vector3.one * scale;
        // Runs after GetButtons so the buttons it created are moved to the UI layer too.
        foreach(Transform child in root.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = UI_LAYER;
        }

        // Hides the two side slides so only the current one shows until an arrow is pressed.
        EnableSliders(false);

        // Send statistic.
        GoogleAnalyticsHandler.LogView("HELP_POPUP");

        return popupScript;
    }

    public void Init()
    {
        mAnimationMaterial     = PopupConfiguration.TutorialAnimationMaterial();
        mTextMaterial          = PopupConfiguration.TutorialAnimationTextMaterial();
        mPageNumberMaterial    = PopupConfiguration.PageCounterMaterial();
    }

    /// <summary>
    /// Besides returning the root, this sets the static frame, collider, input handler, page
    /// background, slide array, linked list and current index.
    /// </summary>
    protected static GameObject CreateBackgroundWithText()
    {
        // Set up base object.
        GameObject root = new GameObject("Popup_HelpBoard");
        // Get camera height for scaling.
        int UI_LAYER = LayerMask.NameToLayer("UI");
        // The orthographic size is half the camera's visible height in world units; several widths
        // and heights below scale with it.
        float height = GlobalGameObjects.UICamera.orthographicSize;

        GameObject helpBoard = new GameObject("Board");
        helpBoard.layer      = UI_LAYER;
        helpBoard.transform.parent = root.transform;
        helpBoard.transform.localPosition = new Vector3(0.0f, -0.025f, 0.0f);


        // Create board.
        mFrame = new GameObject("Frame");
        mFrame.layer = UI_LAYER;
        mFrame.transform.localScale = Vector3.one * 0.3f;
        mFrame.transform.parent = helpBoard.transform;
        mFrame.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        SpriteRenderer sprite = mFrame.AddComponent<SpriteRenderer>();
        sprite.sprite = PopupConfiguration.TutorialBoard();

        mCollider = mFrame.AddComponent<BoxCollider>();
        // Only the y center and size are changed; x and z keep the values the collider had when it
        // was added.
        mCollider.center = new Vector3(mCollider.center.x, 0.4f, mCollider.center.z);
        mCollider.size   = new Vector3(mCollider.size.x, 6.0f, mCollider.size.z);
        iHandler = mFrame.AddComponent<ModularInputHandler>();
        iHandler.offerToGamepad = false;
        mFrame.AddComponent<SwipeAreaModule>();

        // Create plane as filling.
        GameObject background = GameObject.CreatePrimitive(PrimitiveType.Quad);
        background.name = "Board";
        background.layer = UI_LAYER;
        background.transform.localScale    = new Vector3(1.5f, 1.0f, 1.0f);
        background.transform.parent        = helpBoard.transform;
        background.transform.localPosition = new Vector3(0, 0.0f, 2.0f);
        background.GetComponent<Renderer>().material            = PopupConfiguration.UnlitColorMaterial();
        background.GetComponent<Renderer>().material.color      = new Color(0.21176471f, 0.3019608f, 0.20000000f, 1.0f);

        // Page counter.
        mPageBackground = new StretchBox(0.32f * height, 0.13f, Popup.FONT_SIZE_TEXT, PopupConfiguration.PageCounter(), PopupConfiguration.PopupBackgroundMaterial(), true);
        mPageBackground.gameObject.transform.parent        = helpBoard.transform;
        mPageBackground.gameObject.transform.localPosition = new Vector3(-0.15f * height, 0.49f, -2.0f);
        mPageBackground.gameObject.name = "Background";

        // Slide i is placed at local x = 4i - 4, that is -4, 0 and 4. Move relies on this 4-unit
        // spacing.
        mSlides = new SlideObject[3];
        // Create topic parent.
        GameObject topics = new GameObject("Topics");
        topics.transform.parent = root.transform;
        topics.transform.localPosition = Vector3.zero;

        // Create individual slide objects.
        for(int i = 0; i < 3; ++i)
        {
            // Create slide parent.
            GameObject topic = new GameObject("Topic " + i);
            topic.transform.parent = topics.transform;
            topic.transform.localPosition = new Vector3((i * 4.0f) + (-4.0f), 0.0f, 0.0f);

            // Create text.
            GameObject textObject = new GameObject("Description");
            CCText text = textObject.AddComponent<CCText>();
            text.transform.parent = topic.transform;
            text.transform.localPosition = new Vector3(0.0f, 0.7f, -0.25f);


            // These values decide how great the width and height of the background stretchbox is.
            float boxHeight = 0.2f;
            StretchBox textBackground = new StretchBox(height * 2, boxHeight, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
            textBackground.gameObject.transform.parent = topic.transform;
            textBackground.gameObject.transform.localPosition = new Vector3(0.0f, 0.6f, -0.15f);
            textBackground.gameObject.name = "Background";

            // Animation of topic.
            GameObject animation = PopupConfiguration.TutorialAnimationPrefab();
            GameObject animationInstance = GameObject.Instantiate(animation) as GameObject;
            animationInstance.name = "Animation";
            animationInstance.layer = UI_LAYER;
            animationInstance.transform.localScale = Vector3.one * 0.3f;
            animationInstance.transform.parent = topic.transform;
            animationInstance.transform.localPosition = new Vector3(0.0f, 0.0f, 1.5f);
            Animator animationController = animationInstance.GetComponent<Animator>();

            // Page number.
            string number = i + "/" + mTopics.Count;

            GameObject pageRoot = new GameObject("PageNumbers");
            pageRoot.transform.parent = topic.transform;
            GameObject inner = new GameObject("Description");

            CCText pageNumber = inner.AddComponent<CCText>();
            Popup.SetUpTextBox(pageNumber, number, PopupConfiguration.PageCounterMaterial());
            pageNumber.Font = PopupConfiguration.PageCounterFont();
            pageNumber.LineHeight = 1.0f;
            pageNumber.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;

            Popup.FitTextBoxInSpace(pageNumber, 0.30f * height, 0.096f, Popup.FONT_SIZE_TEXT);
            pageNumber.transform.parent = pageRoot.transform;
            pageNumber.transform.localPosition = new Vector3(0.0075f, 0.075f, -1.05f);
            pageNumber.transform.localScale    = new Vector3(0.09f, 0.09f, 0.09f);

            pageRoot.transform.localPosition = new Vector3(0.0f, 0.5075f, -2.0f);
            // Store values in object array.
            mSlides[i] = new SlideObject(topic, text, textBackground, animationController, pageNumber);

            // Set up script.
            TweenComponent tc  = topic.AddComponent<TweenComponent>();
            // Each slide keeps its own TweenComponent after a run finishes, so Move and
            // ResetPosition can reuse it.
            tc.destroyOnFinish = false;
        }

        // The ring order is slide 0, slide 1, slide 2. Slide 1, the center slide at x 0, is
        // current. The node object itself is added so that mLinkedCurrent stays a member of the
        // list.
        mLinkedCurrent = new LinkedListNode<SlideObject>(mSlides[1]);
        mLinkedList = new LinkedList<SlideObject>();
        mLinkedList.AddLast(mLinkedCurrent);
        mLinkedList.AddFirst(mSlides[0]);
        mLinkedList.AddLast(mSlides[2]);

        // Puts topic 0 on the center slide and sets current to match.
        SetAnimation(0);
        SetDescription(0);
        current = 0;

        return root;
    }

    protected void GetButtons(GameObject root, bool shouldPauseGame, System.Action buttonCallback)
    {
        // Set up lambda function for button.
        ButtonInputHandler.InputEndDelegate closeCallback = () => { ClosePopup(); if(buttonCallback != null) buttonCallback(); };

        // Create confirm button.
        GameObject button = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonBoardConfirm(), closeCallback, root.transform, 13000, true);
        button.transform.parent = root.transform;
        button.transform.localPosition = new Vector3(0.46f, -0.55f, -1.7f);
        button.transform.localScale = Vector3.one * 0.3f;
        // The confirm button becomes the popup's default input handler.
        defaultInputHandler = button.GetComponent<InputHandler>();

        // Create left arrow button.
        GameObject arrowLeft = BasicButton.CreateButton("ButtonLeftArrow", PopupConfiguration.BoardArrowLeft(), ArrowLeft, root.transform, 13000, true);
        arrowLeft.transform.parent = root.transform;
        arrowLeft.transform.localPosition = new Vector3(-1.09f, -0.025f, -1.7f);
        arrowLeft.transform.localScale = Vector3.one * 0.3f;

        // Create right arrow button.
        GameObject arrowRight = BasicButton.CreateButton("ButtonRightArrow", PopupConfiguration.BoardArrowRight(), ArrowRight, root.transform, 13000, true);
        arrowRight.transform.parent = root.transform;
        arrowRight.transform.localPosition = new Vector3(1.09f, -0.025f, -1.7f);
        arrowRight.transform.localScale = Vector3.one * 0.3f;

        // Add shadow.
        GameObject shadow = new GameObject("ButtonShadow");
        shadow.transform.parent = button.transform;
        shadow.transform.localPosition = new Vector3(-1.5f, DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, 0.25f);
        shadow.transform.localScale = Vector3.one;
        SpriteRenderer shadowSprite = shadow.AddComponent<SpriteRenderer>();
        shadowSprite.sprite = PopupConfiguration.ButtonShadowRight();
    }

    /// <summary>
    /// Builds a standalone page label with its own background under the given root, 0.85 below it,
    /// starting at "1/N".
    /// </summary>
    protected static GameObject GetPageNumber(GameObject root)
    {

        // Define constant values.
        const float defaultHeight      = 0.15f;
        float       height             = 0.3f * GlobalGameObjects.UICamera.orthographicSize;
        // Create page number string.
        string      number = 1 + "/" + mTopics.Count;

        GameObject pageRoot = new GameObject("PageNumbers");
        pageRoot.transform.parent = root.transform;
        
        GameObject inner = new GameObject("Description");
        CCText pageNumber = inner.AddComponent<CCText>();
        Popup.SetUpTextBox(pageNumber, number, GlobalGameObjects.PopupProvider.materialTutorialBoard);
        pageNumber.LineHeight = 1.0f;
        pageNumber.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;

        // The label fits in a box 1.7 times the scaled height wide and 0.15 × 0.8 = 0.12 tall.
        Popup.FitTextBoxInSpace(pageNumber, height * 1.7f, defaultHeight * DEFAULT_CLIPPING_WIDTH, Popup.FONT_SIZE_TEXT);
        pageNumber.transform.parent = pageRoot.transform;
        pageNumber.transform.localPosition = new Vector3(0.0f, 0.075f, -0.25f);

        // Create Background board.
        StretchBox numberBackground = new StretchBox(height * 2, defaultHeight, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
        numberBackground.gameObject.transform.parent = pageRoot.transform;
        numberBackground.gameObject.transform.localPosition = new Vector3(-height, -0.05f, -0.15f);
        numberBackground.gameObject.name = "Background";

        pageRoot.transform.localPosition = new Vector3(0.0f, -0.85f, 0.0f);
        return pageRoot;
    }

    /// <summary>
    /// Turns the zero-based index into a one-based label, so index 0 of 25 gives "1/25". It writes
    /// to the current slide, so mLinkedCurrent must already point at the incoming slide.
    /// </summary>
    private static void UpdatePageNumber(int number)
    {
        mLinkedCurrent.Value.page.Text = (number + 1) + "/" + mTopics.Count;
    }

    /// <summary>
    /// Writes the topic's description into the current slide and resizes its background to fit.
    /// </summary>
    private static void SetDescription(int number)
    {
        // Define constant values.
        float        boxHeight   = 0.2f;
        float        height      = GlobalGameObjects.UICamera.orthographicSize;

        // Update background position.
        StretchBox background = mLinkedCurrent.Value.background;
        // Positions scale with the camera size. With orthographic size 1, the box sits at (-1,
        // 0.68) and is 2 wide, and the text sits at y 0.78.
        background.gameObject.transform.localPosition = new Vector3(-1.0f * height, 0.68f * height, 0.0f);
        background.SetSize(2 * height, boxHeight);

        CCText text = mLinkedCurrent.Value.text;
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.transform.localScale = Vector3.one * 0.11f;
        text.transform.localPosition = new Vector3(0.0f, 0.78f * height, -0.25f);
        text.Width = 20.0f;
        Popup.SetUpTextBox(text, topicArray[number].Value, GlobalGameObjects.PopupProvider.materialTutorialBoard);
        text.LineHeight = 1.0f;
        // Text may fill 85% of the box width and 80% of its height: 0.16 of the 0.2 box.
        Popup.FitTextBoxInSpace(text, background.width * 0.85f, background.height * DEFAULT_CLIPPING_WIDTH, Popup.FONT_SIZE_TEXT);

        // Adjust box if text is more than 1 line.
        if(text.LineCount > 1)
        {
            boxHeight *= 1.5f;
            background.SetSize(background.width, boxHeight);
            background.gameObject.transform.localPosition = new Vector3(-1.0f * height, 0.635f * height, 0.0f);
            Popup.FitTextBoxInSpace(text, background.width * 0.85f, background.height * DEFAULT_CLIPPING_WIDTH, Popup.FONT_SIZE_TEXT);
            text.transform.localPosition = new Vector3(0.0f, 0.79f * height, -0.25f);
        }
    }

    private static void SetAnimation(int number)
    {
        // The topic key is the animator state to play. With a gamepad active, TutorialSystem swaps
        // it for its gamepad name.
        string animation = topicArray[number].Key;
        if(GamePadController.GetActiveGamePads().Count > 0)
        {
            animation = TutorialSystem.GetInstance().GetAnimationNameForGamepad(animation);
        }

        mLinkedCurrent.Value.animator.Play(animation);
    }

    private static void EnableSliders(bool enable)
    {
        // Shows or hides the two neighbors of the current slide; the current slide itself is never
        // touched.
        mLinkedCurrent.NextOrFirst().Value.gameobject.SetActive(enable);
        mLinkedCurrent.PreviousOrLast().Value.gameobject.SetActive(enable);
    }

    /// <summary>
    /// Starts one tween on each of the three slides, followed by an action that counts down
    /// mCurrentMovementTweens, so the counter is back at 0 once all three finish.
    /// </summary>
    private void Move(float time, bool left)
    {
        if(mCurrentMovementTweens > 0)
        {
            return;
        }

        if(left)
        {
            // left=true shifts everything one step left: the slide at 4 goes to 0, the slide at 8
            // goes to 4, and any other slide goes to -4.
            for(int i = 0; i < 3; ++i)
            {
                ++mCurrentMovementTweens;
                TweenComponent tc = mSlides[i].gameobject.GetComponent<TweenComponent>();
                // The exact float comparisons expect resting slides to sit on the 4-unit grid,
                // which the tweens and the arrow parking positions provide.
                if(mSlides[i].gameobject.transform.localPosition.x == 4f)
                {
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(4, 0, 0), Vector3.zero, time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
                else if(mSlides[i].gameobject.transform.localPosition.x == 8)
                {
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(8, 0, 0), new Vector3(4, 0, 0), time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
                else
                {
                    // The from-x is read from the slide, so a center slide dragged by
                    // UpdatePosition still starts from where it is.
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(mSlides[i].gameobject.transform.localPosition.x, 0, 0), new Vector3(-4, 0, 0), time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
            }
        }
        else
        {
            // The mirror case: the slide at -4 goes to 0, the slide at -8 goes to -4, and any
            // other slide goes to 4.
            for(int i = 0; i < 3; ++i)
            {
                ++mCurrentMovementTweens;
                TweenComponent tc = mSlides[i].gameobject.GetComponent<TweenComponent>();
                if(mSlides[i].gameobject.transform.localPosition.x == -4f)
                {
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(-4, 0, 0), Vector3.zero, time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
                else if(mSlides[i].gameobject.transform.localPosition.x == -8)
                {
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(-8, 0, 0), new Vector3(-4, 0, 0), time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
                else
                {
                    StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(mSlides[i].gameobject.transform.localPosition.x, 0, 0), new Vector3(4, 0, 0), time, Tween.TweenType.kTweenSineOut), new TweenAction(OnMovementTweenFinished)}));
                }
            }
        }
    }

    private void OnMovementTweenFinished()
    {
        // Clamped so extra finish calls cannot push the counter below zero.
        mCurrentMovementTweens = Mathf.Max(mCurrentMovementTweens - 1, 0);
    }

    /// <summary>
    /// Rewrites the current slide's text and page number and records the new index.
    /// </summary>
    private void UpdatePopup(int number)
    {
        // Update popup based on given tutorial.
        SetDescription(number);
        UpdatePageNumber(number);
        current = number;
    }

    /// <summary>
    /// Trace from the start state: prev is slide 2 and the new current is slide 0. Slide 2 is
    /// parked at -8, then Move(false) sends slide 0 from -4 to 0, slide 2 from -8 to -4, and slide
    /// 1 from 0 to 4. The previous topic slides in from the left.
    /// </summary>
    public void ArrowLeft()
    {
        if(mCurrentMovementTweens == 0)
        {
            // Neighbors are shown first so the slides moving in and out are visible during the
            // tween.
            EnableSliders(true);
            var prev = mLinkedCurrent.NextOrFirst();
            mLinkedCurrent = prev.NextOrFirst();
            prev.Value.gameobject.transform.localPosition = new Vector3(-8, 0, 0);
            // Wraps backwards, so from index 0 with 25 topics the next index is 24. Both index
            // lines give the same value because topicArray has one entry per topic.
            int newIndex_1 = current <= 0 ? mTopics.Count - 1 : current - 1;
            SetAnimation(newIndex_1);
            Move(duration, false);
            int newIndex_2 = current <= 0 ? topicArray.Length - 1 : current - 1;
            UpdatePopup(newIndex_2);
        }
    }

    /// <summary>
    /// Mirror of ArrowLeft: the slide reached by PreviousOrLast is parked at 8, and Move(true)
    /// brings the slide at 4 to the center. The index wraps from the last topic to 0.
    /// </summary>
    public void ArrowRight()
    {
        if(mCurrentMovementTweens == 0)
        {
            EnableSliders(true);
            var next = mLinkedCurrent.PreviousOrLast();
            mLinkedCurrent = next.PreviousOrLast();
            next.Value.gameobject.transform.localPosition = new Vector3(8, 0, 0);
            int newIndex_1 = current >= mTopics.Count - 1 ? 0 : current + 1;
            SetAnimation(newIndex_1);
            Move(duration, true);
            int newIndex_2 = current >= topicArray.Length - 1 ? 0 : current + 1;
            UpdatePopup(newIndex_2);
        }
    }

    /// <summary>
    /// Only the current slide's x follows the movement; its y and z are kept.
    /// </summary>
    public void UpdatePosition(Vector3 movement)
    {
        var go = mLinkedCurrent.Value.gameobject;
        go.transform.localPosition = new Vector3(movement.x, go.transform.localPosition.y, go.transform.localPosition.z);
    }

    /// <summary>
    /// Tweens the current slide back to x 0 over 0.5 s. It has no finish action, so the movement
    /// counter is unaffected and the arrows stay usable during it.
    /// </summary>
    public void ResetPosition()
    {
        float mTweenDuration = 0.5f;
        var go = mLinkedCurrent.Value.gameobject;
        TweenComponent tc = go.GetComponent<TweenComponent>();
        StartCoroutine(tc.Run(new Tween[]{new TweenValueMove(tc.gameObject.transform, new Vector3(go.transform.localPosition.x, 0, 0), Vector3.zero, mTweenDuration, Tween.TweenType.kTweenSineOut)}));
    }

    /// <summary>
    /// Each frame, the board's world-to-local matrix is written into the _Matrix property of the
    /// three materials, so they track the popup's position and fade scale.
    /// </summary>
    private void Update()
    {
        if(mFrame.transform.parent.gameObject != null)
        {
            Matrix4x4 parentTransform = mFrame.transform.parent.worldToLocalMatrix;
            mAnimationMaterial.SetMatrix("_Matrix", parentTransform);
            mTextMaterial.SetMatrix("_Matrix", parentTransform);
            mPageNumberMaterial.SetMatrix("_Matrix", parentTransform);
        }
    
        // The page counter material gets the page background's matrix instead, through a fresh
        // PopupConfiguration lookup.
        PopupConfiguration.PageCounterMaterial().SetMatrix("_Matrix", mPageBackground.gameObject.transform.worldToLocalMatrix);
    }

    protected override void UpdateFadeIn(float percentage)
    {
        // The root scale follows the percentage directly, so at 0.5 the popup is at half size.
        mRoot.transform.localScale = Vector3.one * percentage;
    }

    protected override void UpdateFadeOut(float percentage)
    {
        mRoot.transform.localScale = Vector3.one * (1.0f - percentage);
    }

    public override void ClosePopup()
    {
        // Hides the side slides, reopens the settings menu for the same context, removes the
        // popup, then runs the cancel callback if one is set.
        EnableSliders(false);
        GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);

        Popup.RemovePopup(gameObject);

        if(mCancelCallback != null)
        {
            mCancelCallback();
        }
        
    }
}
