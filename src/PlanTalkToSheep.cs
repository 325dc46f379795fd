/// <summary>
/// Two sheep meet and talk, turn by turn (TalkToSheepConnector).
/// </summary>
public class PlanTalkToSheep : PlanInteraction
{
}
