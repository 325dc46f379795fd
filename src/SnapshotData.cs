using System;
using System.Globalization;

/// <summary>
/// The header of a cloud snapshot: when it was made, the play time, the number of sheep and gems,
/// and the device and installation that made it. A snapshot without a header has all of them
/// zero or empty.
/// </summary>
public class SnapshotData
{
	public long timestamp;        // DateTime ticks
	public long secondsPlayed;
	public int sheep;
	public int gems;
	public string deviceName;
	public string installationID;

	public SnapshotData(long timestamp, long secondsPlayed, int sheep, int gems, string deviceName, string installationID)
	{
		this.timestamp = timestamp;
		this.secondsPlayed = secondsPlayed;
		this.sheep = sheep;
		this.gems = gems;
		this.deviceName = deviceName;
		this.installationID = installationID;
	}

	/// <summary>
	/// The values as shown in the snapshot boxes: date and time of the snapshot, play time, sheep,
	/// gems and device. All are empty for a snapshot without a header.
	/// </summary>
	public void GetString(out string date, out string time, out string sheep, out string gem, out string device)
	{
		if (timestamp <= 0)
		{
			date = string.Empty;
			time = string.Empty;
			sheep = string.Empty;
			gem = string.Empty;
			device = string.Empty;
			return;
		}

		DateTime saved = new DateTime(Math.Min(timestamp, DateTime.MaxValue.Ticks));
		date = saved.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		TimeSpan played = TimeSpan.FromSeconds(Math.Max(0, secondsPlayed));
		time = string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}h", (long)played.TotalHours, played.Minutes);
		sheep = this.sheep.ToString(CultureInfo.InvariantCulture);
		gem = gems.ToString(CultureInfo.InvariantCulture);
		device = deviceName ?? string.Empty;
	}
}
