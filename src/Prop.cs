/// <summary>
/// Root component of a prop placed on the pasture (toys, deco objects, trees, ...). Its
/// poolType tells which prop it is; the interactive parts sit on its children
/// (InteractiveProp, BounceOnTap, RollTarget).
/// </summary>
public class Prop : Item
{
}
