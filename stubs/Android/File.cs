// Stand-in of the Java side: a file path object (getAbsolutePath).
namespace AndroidSide
{
    public class File
    {
        private readonly string mPath;

        public File(string path)
        {
            mPath = path;
        }

        public string getAbsolutePath()
        {
            return System.IO.Path.GetFullPath(mPath);
        }
    }
}
