using System;
using System.IO;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// Takes the screenshots the HUD's screenshot button asks for (GlobalGameObjects.ScreenshotManager):
/// renders the camera into a texture of the given size, saves it as a PNG under the app's data
/// folder (Screenshots/MMM_dd/screenshot_HH-mm-ss.png) and reports the result with a banner.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
	public string fileLocation = "Screenshots";

	public string screenshotName = "screenshot";

	/// <summary>The path of the last screenshot saved, empty before the first.</summary>
	public string LastScreenshotPath { get; private set; }

	public void TakeScreenshot(int width, int height, Camera camera)
	{
		string path = null;
		try
		{
			byte[] bytes = Capture(width, height, camera);
			path = GetScreenshotPath();
			File.WriteAllBytes(path, bytes);
			LastScreenshotPath = path;
			Debug.Log("Saved screenshot: " + path);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Screenshot could not be saved: " + e.Message);
			path = null;
		}
		ShowResult(path != null);
	}

	private static byte[] Capture(int width, int height, Camera camera)
	{
		width = Mathf.Max(1, width);
		height = Mathf.Max(1, height);
		RenderTexture renderTexture = new RenderTexture(width, height, 24);
		camera.targetTexture = renderTexture;
		RenderTexture.active = renderTexture;
		camera.Render();
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		// Both are cleared, or the camera would go on rendering off screen.
		RenderTexture.active = null;
		camera.targetTexture = null;
		Object.Destroy(renderTexture);
		byte[] bytes = texture.EncodeToPNG();
		Object.Destroy(texture);
		return bytes;
	}

	private string GetScreenshotPath()
	{
		string root = Application.isEditor ? Application.dataPath : Application.persistentDataPath;
		string folder = Path.Combine(Path.Combine(Path.Combine(root, ".."), fileLocation), DateTime.Now.ToString("MMM_dd"));
		Directory.CreateDirectory(folder);
		// Seconds resolution: a second shot in the same second replaces the first.
		return Path.Combine(folder, screenshotName + "_" + DateTime.Now.ToString("HH-mm-ss") + ".png");
	}

	private static void ShowResult(bool success)
	{
		MessageSystem messageSystem = GlobalGameObjects.MessageSystem;
		if (messageSystem == null)
		{
			return;
		}
		ImportantMessageGemsData data = success ? messageSystem.screenshotSaveSucceededMessageData : messageSystem.screenshotSaveFailedMessageData;
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(success, 0, string.Empty,
			galrerel.Language.Get(success ? "T_GAME_SCREENSHOT_SUCCESS" : "T_GAME_SCREENSHOT_FAILED"), data);
	}
}
