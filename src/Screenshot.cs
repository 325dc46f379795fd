/*
 * Saves a PNG of the main camera's view when F1 or the Menu key is pressed. Awake fixes the
 * capture size, using the screen size when deviceResolution is set and resWidth and resHeight
 * otherwise. LateUpdate renders the main camera into an off-screen texture of that size, copies
 * the pixels to a readable texture, restores the camera and writes the file to a per-day folder
 * named by GetScreenshotName.
 */
using System;
using System.IO;

using UnityEngine;

using Object = UnityEngine.Object;

[AddComponentMenu("CloudsAndSheep/Camera/Screenshot")]
public class Screenshot : MonoBehaviour
{
    public string fileLocation = "Screenshots";

    public string screenshotName = "screenshot";

    public bool deviceResolution = true;

    public int resWidth = 1920;

    public int resHeight = 1080;

    private KeyCode keyToTakeScreenshot = KeyCode.F1;

    private void Awake()
    {
        if (this.deviceResolution)
        {
            this.resWidth = Screen.width;
            this.resHeight = Screen.height;
        }
    }

    /// <summary>
    /// In the editor the base is the project's data folder; elsewhere it is the app's persistent
    /// data folder. GetScreenshotName then climbs one level above it.
    /// </summary>
    private string GetFilepath()
    {
        if (Application.isEditor)
        {
            return Application.dataPath;
        }

        return Application.persistentDataPath;
    }

    /// <summary>
    /// Builds
    /// "&lt;base&gt;/../&lt;fileLocation&gt;/&lt;month&gt;_&lt;day&gt;/&lt;name&gt;_&lt;HH-mm-ss&gt;.png"
    /// and creates the day folder if needed; shots taken within the same second get the same name.
    /// </summary>
    private string GetScreenshotName()
    {
        string text = string.Empty;

        text += this.GetFilepath() + "/../";
        text += this.fileLocation + "/";
        text += DateTime.Now.ToString("MMM_dd") + "/";

        if (!Directory.Exists(text))
        {
            Directory.CreateDirectory(text);
        }

        string str = string.Empty;

        str += this.screenshotName + "_";
        str += DateTime.Now.ToString("HH-mm-ss") + ".png";

        return text + str;
    }

    private void LateUpdate()
    {
        // No capture is taken while the main camera is disabled.
        if (!Camera.main.enabled)
        {
            return;
        }

        if (Input.GetKeyDown(this.keyToTakeScreenshot) || Input.GetKeyDown(KeyCode.Menu))
        {
            RenderTexture renderTexture = new RenderTexture(this.resWidth, this.resHeight, 24);
            Camera.main.targetTexture = renderTexture;
            // ReadPixels copies from the active render texture, so it must be set before rendering
            // and reading, and cleared afterwards.
            RenderTexture.active = renderTexture;

            Camera.main.Render();

            Texture2D texture2D = new Texture2D(this.resWidth, this.resHeight, TextureFormat.RGB24, false);

            texture2D.ReadPixels(new Rect(0.0f, 0.0f, this.resWidth, this.resHeight), 0, 0);

            RenderTexture.active = null;
            // Clearing targetTexture sends the camera's output back to the screen.
            Camera.main.targetTexture = null;

            Object.Destroy(renderTexture);

            byte[] bytes = texture2D.EncodeToPNG();
            string screenShotName = this.GetScreenshotName();

            File.WriteAllBytes(screenShotName, bytes);

            this.Log(false, string.Format("Saved Screenshot: {0}", screenShotName));
        }
    }
}
