/*
 * Contract for loading XML as an XElement from an asset path or a file path, saving an XElement to
 * a file, and opening a named resource stream.
 */
using System.IO;
using System.Xml.Linq;

namespace GalraLin.XML
{
    public interface IXMLLoader
    {
        XElement GetXMLAsset(string path);

        XElement GetXMLFile(string path);

        void SaveXMLFile(string path, XElement element);

        Stream GetResourceStream(string resourceName);
    }
}
