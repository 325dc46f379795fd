/// <summary>
/// Registered with CloudStorageManager to hear whether a cloud save operation succeeded.
/// </summary>
public interface ICloudStorageObserver
{
	void OnCloudStorageSuccess();

	void OnCloudStorageFailure();
}
