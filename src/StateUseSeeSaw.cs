/// <summary>
/// The sheep sits on a seat of its target seesaw (SeeSawController.AddRider keeps it on the end of
/// the board) and plays there like on any toy. A tap on the seesaw tips the board and throws the
/// sheep off the seat that goes up, which ends the ride as done; when the play time is over it
/// climbs down from its seat.
/// </summary>
public class StateUseSeeSaw : StateUseToy
{
    private SeeSawController mSeeSaw;
    private SheepMover mMover;

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSeeSaw = target as SeeSawController;
        if (mSeeSaw == null || !mSeeSaw.AddRider(gameObject))
        {
            // Both seats taken or the seesaw broke meanwhile: the state ends on its first Update.
            mSeeSaw = null;
            target = null;
        }
        base.BeginState(previousState);
        mMover = GetComponent<SheepMover>();
        if (mSeeSaw != null)
        {
            // The seat holds the sheep; gravity would pull it off between frames.
            mMover.useGravity = false;
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        mMover.useGravity = true;
        if (mSeeSaw != null)
        {
            // A sheep the seesaw has thrown off is no rider any more: its ride is done.
            mDone |= !mSeeSaw.IsRider(gameObject);
            mSeeSaw.RemoveRider(gameObject);
        }
        base.EndState(nextState);
    }
}
