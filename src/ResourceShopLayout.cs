/*
 * Lays out a resource shop popup on a flexible grid. InternalInit can first shrink the grid to a
 * single storage-upgrade row when gifts are disabled. It then sizes the layout, takes the popup,
 * resource type and back button from the layout data, and builds a two-layer stretch-box frame
 * with a corner close button and a scaled title. Each ResourceShopModule gets the shop's resource
 * type through InitModule.
 */
using UnityEngine;
using calrivan.WeatherEngine;
using System;
using System.Linq;
using galrerel;

/**
 * Layout representation of the shop content containing different ResourceProductionModules
 */
public class ResourceShopLayout : FlexGridLayout {
    public Sprite closeStretchBox;
    public Material TitleMaterial;
    public Color textColor;
    public Color outlineColor;
    public float maxTextHeight;
    public Vector2 textOffset;

	private Resource mResourceType; // this defines, which resource this shop is handling
    [SerializeField]
    private string customTitle;

    /// <summary>
    /// Finds the first entry that matches on prefab, X and Y, shifts later entries left, and copies
    /// all but the last into a shorter array. For [a,b,c], removing b gives [a,c,c] and then [a,c].
    /// When nothing matches, Modules is left as it was.
    /// </summary>
    void RemoveModule(ModulePosition module)
    {
        int index = -1;
        for (int i = 0; i < Modules.Length; ++i)
        {
            if (Modules[i].ModulePrefab == module.ModulePrefab &&
               Modules[i].Y == module.Y &&
               Modules[i].X == module.X)
            {
                index = i;
                break;
            }
        }

        if (index == -1)
            return;

        for (int i = index; i < Modules.Length-1; ++i)
        {
            Modules[i] = Modules[i + 1];
        }
        ModulePosition[] newModules = new ModulePosition[Modules.Length - 1];
        for (int i = 0; i < newModules.Length; ++i)
        {
            newModules[i] = Modules[i];
        }
        Modules = newModules;
    }

    // initializes the layout component, calculates the size based on given parameters
    // sets popup transform, creates background, StretchBox and the title text
    protected override void InternalInit(FlexGridLayoutData data)
    {
        if (!RequestManager.GOOGLE_GIFTS)
        {
            // FirstOrDefault returns a default entry when nothing matches, so a null ModulePrefab
            // means no gift module was found.
            ModulePosition giftModule = Modules.FirstOrDefault(m => m.ModulePrefab.name.Equals("Gift"));
            ModulePosition storageModule = Modules.FirstOrDefault(m => m.ModulePrefab.name.Equals("UpgradeResourceStorage"));
            if (giftModule.ModulePrefab != null)
            {
                // With the gift removed, the grid becomes one row of two columns, and the storage
                // upgrade's prefab component is set to span both cells with smaller bars, icon and
                // button.
                Rows = 1;
                Columns = 2;
                MaxWidthPercentage = 0.5f;
                HeightPercentage = 0.5f;
                RemoveModule(giftModule);
                UpgradeResourceStorageModule module = storageModule.ModulePrefab.GetComponent<UpgradeResourceStorageModule>();
                module.GridWidth = 2;
                module.GridHeight = 1;
                module.size = new Vector2(1.8f, 0.75f);
                module.barSize = new Vector2(1.5f, 0.28f);
                module.iconSize = 0.4f;
                module.arrowHeight = 0.175f;
                module.newMaxWidthOffset = 0.8f;
                module.buttonSize = new Vector2(0.6f, 0.25f);
            }
        }
        // Runs after any grid change above, so the computed size reflects the final rows, columns
        // and percentages.
        CalculateSize();
        ResourceShopLayoutData shopData = data as ResourceShopLayoutData;
        if (shopData != null)
        {
            mResourceType = shopData.resourceType;
            popup = shopData.popup;
            // Ties the border to the popup's share of the screen height. A size.y of 6 on a height
            // of 10 gives 6 / 10 / 1.75 × 0.8 ≈ 0.274.
            borderSize = shopData.size.y / Config.GetAvailableScreenHeight (true) / 1.75f * 0.8f;
            // The popup moves to this layout's x and y at z -1.5.
            popup.transform.position = new Vector3(transform.position.x, transform.position.y, -1.5f);
            CreateBackground(shopData.backButton, shopData.resourceType);
            CreateTitle ();
        }
    }

    // initializes a module in the layout
    protected override void InitModule(FlexGridModule module)
    {
        // The resource type assigned here is the one InternalInit stored from the layout data.
        base.InitModule(module);

        if (module != null)
        {
			// make sure, the config is setup correctly
		    if(module is ResourceShopModule)
				(module as ResourceShopModule).ResourceType = mResourceType;
		}
    }
 
    // creates the background StretchBoxes in the correct size (outside and inside)
    // also, places the backButton into the correct corner
    void CreateBackground(GameObject backButton, Resource resourceType)
    {
        // One copy of the background material is shared by all three stretch boxes built below.
        Material material = new Material (BackgroundMaterial);
        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType);
        StretchBox stretchBox = new StretchBox (mLayoutSize.x,mLayoutSize.y,borderSize,StretchBoxBackground,material);
        stretchBox.gameObject.transform.parent = this.transform;
        // Shifting by half the size centers each box on the layout. The inner, colored box sits
        // 0.05 nearer in z so that it draws over the outer one.
        stretchBox.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, 0);
        stretchBox.gameObject.layer = this.gameObject.layer;

        StretchBox stretchBox2 = new StretchBox (mLayoutSize.x,mLayoutSize.y,borderSize,StretchBox,material);
        stretchBox2.gameObject.transform.parent = this.transform;
        stretchBox2.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, -0.05f);
        stretchBox2.gameObject.layer = this.gameObject.layer;
        stretchBox2.SetColor(graphics.popupColor);

        // The close box is a square a third of the border wide, placed so that it reaches the
        // layout's top-right corner.
        StretchBox stretchBackButton = new StretchBox (borderSize / 3,borderSize / 3, borderSize / 3,closeStretchBox,material);
        stretchBackButton.gameObject.transform.parent = this.transform;
        stretchBackButton.gameObject.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 3, mLayoutSize.y / 2 - borderSize / 3 , -0.05f);
        stretchBackButton.gameObject.layer = this.gameObject.layer;
        stretchBackButton.SetColor(graphics.buttonColor);

        // CLOSE BUTTON
        backButton.transform.parent = this.transform;
        // Offsetting by a sixth of the border, half the close box's width, centers the back button
        // in that square at z -0.1.
        backButton.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 6, mLayoutSize.y / 2 - borderSize / 6, -0.1f);
        backButton.transform.localScale = Vector3.one * borderSize * 0.275f;
    }

    // creates the graphical title object, containing a centered but clamped textmesh with desired translation above the given position
    void CreateTitle()
    {
        string textBoxText;
        // The title comes from the resource's graphics unless customTitle is set. Either key goes
        // through Language.Get.
        if (string.Empty == customTitle)
            textBoxText = Language.Get(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType).popupTitle);
        else
            textBoxText = Language.Get (customTitle);

        GameObject textBox = new GameObject ("Title");
        textBox.transform.parent = this.transform;
        textBox.layer = LayerMask.NameToLayer ("UI");
        CCText text = textBox.AddComponent<CCText> ();
        text.Text = textBoxText;
        text.Alignment = CCText.AlignmentMode.Center;
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.GetComponent<Renderer>().sharedMaterial = TitleMaterial;
        text.Color = textColor;
        text.Font = BitmapManager.GetFont(TitleMaterial);
        text.WordWrap = true;
        text.mesh.RecalculateBounds ();
        // The title fits both 60% of the layout width and maxTextHeight. With a width of 5 against
        // text 4 wide, and 0.5 against text 0.8 tall, the ratios are 0.75 and 0.625, so 0.625 is
        // used.
        float scale = Mathf.Min(mLayoutSize.x * 0.6f / text.mesh.bounds.size.x, maxTextHeight / text.mesh.bounds.size.y) ;
        textBox.transform.localScale = Vector3.one * scale;
        // Centers the title's band of maxTextHeight just above the layout's top padding edge,
        // shifted by textOffset.y.
        textBox.transform.localPosition = new Vector3 (0, mLayoutSize.y * 0.5f - padding.top + maxTextHeight * 0.5f + textOffset.y, -0.1f);

        GameObject shadow = Helper.CreateTextShadow (textBox, TextBackgroundBig, new Vector2 (0f, -0.01f), 0f, new Color (0.133f, 0.314f, 0.455f, 1.0f));
        GameObject framing = Helper.CreateTextShadow(textBox, TextShadowBig, new Vector2 (0f, -0.02f), -0.1f);
        // Pushes the framing shadow 0.01 further back in z than it was created.
        framing.transform.Translate (0.0f, 0.0f, 0.01f);
    }

    /// <summary>
    /// Holds the values InternalInit reads. They are set only by the constructor.
    /// </summary>
    public class ResourceShopLayoutData : FlexGridLayoutData
    {
        public ResourceShopLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType) :
        base(_center, _size)
        {
            popup = _popup;
            backButton = _backButton;
            resourceType = _resourceType;
        }

        public Popup popup
        {
            get;
            private set;
        }

        public GameObject backButton
        {
            get;
            private set;
        }

        public Resource resourceType
        {
            get;
            private set;
        }
    }
}
