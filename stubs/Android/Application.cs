// Stand-in of the Java side: the app's Application class (getInstance, getFilesDir). The app's
// private files folder is "files" under Application.persistentDataPath.
using System.IO;

namespace AndroidSide
{
    public class Application
    {
        private static Application sInstance;

        public static Application getInstance()
        {
            if (sInstance == null) sInstance = new Application();
            return sInstance;
        }

        public File getFilesDir()
        {
            string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "files");
            Directory.CreateDirectory(folder);
            return new File(folder);
        }
    }
}
