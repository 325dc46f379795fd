/// <summary>
/// The header of the snapshot made from the local save games, with the snapshot data itself.
/// </summary>
public class SnapshotDataLocal : SnapshotData
{
	public byte[] data;

	public SnapshotDataLocal(long timestamp, long secondsPlayed, int sheep, int gems, string deviceName, string installationID, byte[] data)
		: base(timestamp, secondsPlayed, sheep, gems, deviceName, installationID)
	{
		this.data = data;
	}
}
