using UnityEngine;
using calrivan.WeatherEngine;

/// <summary>
/// One module of a FlexGridLayout. It covers GridWidth x GridHeight cells from its cell (X, Y);
/// its origin is the upper left corner of that area and one unit of its own space is one cell,
/// so a module builds its content between (0, 0) and (GridWidth, -GridHeight).
/// </summary>
public class FlexGridModule : MonoBehaviour
{
    [SerializeField]
    private int gridWidth = 1;
    [SerializeField]
    private int gridHeight = 1;

    [HideInInspector]
    public int X;
    [HideInInspector]
    public int Y;

    /// <summary>The layout this module was placed in.</summary>
    protected FlexGridLayout mParent;

    public int GridWidth
    {
        get { return gridWidth; }
        set { gridWidth = value; }
    }

    public int GridHeight
    {
        get { return gridHeight; }
        set { gridHeight = value; }
    }

    /// <summary>
    /// Called by the layout once the module is placed in its cell and set up.
    /// </summary>
    public void Init(FlexGridLayout parent)
    {
        mParent = parent;
        InitModule();
    }

    /// <summary>
    /// Builds the module's content.
    /// </summary>
    protected virtual void InitModule()
    {
    }

    /// <summary>
    /// Rebuilds the content after what it shows has changed (FlexGridLayout.TriggerModuleUpdate).
    /// </summary>
    public virtual void UpdateModule()
    {
    }

    /// <summary>
    /// Makes target a button of the popup: a ModularInputHandler above the popup's modal plane
    /// and a ButtonInputHandler that calls onClicked on a tap. The target needs a collider.
    /// </summary>
    protected void AddButtonComponents(GameObject target, ButtonInputHandler.InputEndDelegate onClicked)
    {
        ModularInputHandler inputHandler = target.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(BasicButton.DEFAULT_PRIORITY);
        ButtonInputHandler buttonHandler = target.AddComponent<ButtonInputHandler>();
        if (onClicked != null)
        {
            buttonHandler.OnInputEnd += onClicked;
        }
    }

    /// <summary>
    /// The cell of the module in its layout (column, row).
    /// </summary>
    protected void GetPositionInGrid(out int x, out int y)
    {
        x = X;
        y = Y;
    }

    /// <summary>
    /// Uniform scale that fits the text's mesh into maxWidth x maxHeight, on its tighter side.
    /// </summary>
    protected Vector3 GetTextScale(CCText text, float maxWidth, float maxHeight)
    {
        text.mesh.RecalculateBounds();
        Vector3 textSize = text.mesh.bounds.size;

        float scale = float.MaxValue;
        if (textSize.x > 0f)
        {
            scale = Mathf.Min(scale, maxWidth / textSize.x);
        }
        if (textSize.y > 0f)
        {
            scale = Mathf.Min(scale, maxHeight / textSize.y);
        }
        if (scale == float.MaxValue)
        {
            scale = 1f;
        }
        return Vector3.one * scale;
    }
}
