using System.IO;

namespace SysaBex
{
    /// <summary>
    /// Opens the app's packaged assets by path.
    /// </summary>
    public interface IAssetManager
    {
        Stream GetStream(string filePath);
    }
}
