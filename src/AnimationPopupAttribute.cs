/// <summary>
/// Show an animation popup in the inspector
/// </summary>
/// <seealso cref="AnimationPopupDrawer"/>
public class AnimationPopupAttribute : UnityEngine.PropertyAttribute{}
