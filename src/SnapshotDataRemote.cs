using galrerel;

/// <summary>
/// The header of the opened cloud snapshot, with the snapshot it belongs to.
/// </summary>
public class SnapshotDataRemote : SnapshotData
{
	public CloudStorageSnapshot snapshot;

	public SnapshotDataRemote(long timestamp, long secondsPlayed, int sheep, int gems, string deviceName, string installationID, CloudStorageSnapshot snapshot)
		: base(timestamp, secondsPlayed, sheep, gems, deviceName, installationID)
	{
		this.snapshot = snapshot;
	}

	/// <summary>
	/// Replaces header and data of the snapshot, ready to be saved to the cloud.
	/// </summary>
	public void Update(long timestamp, long secondsPlayed, int sheep, int gems, string deviceName, string installationID, byte[] data)
	{
		this.timestamp = timestamp;
		this.secondsPlayed = secondsPlayed;
		this.sheep = sheep;
		this.gems = gems;
		this.deviceName = deviceName;
		this.installationID = installationID;
		if (snapshot != null)
		{
			snapshot.Data = data;
		}
	}
}
