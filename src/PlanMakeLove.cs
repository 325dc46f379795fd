/// <summary>
/// Two sheep in love (of different gender) meet, flirt and have a lamb (MakeLoveConnector).
/// </summary>
public class PlanMakeLove : PlanInteraction
{
}
