/*
 * This loader serves assets from three sources in a fixed order: Assets text encoded as UTF-8,
 * then BinaryAssets, then, only when enabled, a file under the test output folder. It returns null
 * when none of them has the asset. Saved files never touch the disk: SaveXMLFile stores the
 * element's text in Files, and GetXMLFile parses it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using GalraLin.XML;

namespace Render.Tests
{
    /// <summary>
    /// IXMLLoader for tests: assets come from the given texts, else (when asked) from the game's
    /// Content folder copied beside the tests; saved files are kept in memory as text.
    /// </summary>
    internal class TestXMLLoader : IXMLLoader
    {
        private readonly bool _useGameContent;

        public Dictionary<string, string> Assets { get; } = new Dictionary<string, string>();
        public Dictionary<string, byte[]> BinaryAssets { get; } = new Dictionary<string, byte[]>();
        public Dictionary<string, string> Files { get; } = new Dictionary<string, string>();

        public TestXMLLoader(bool useGameContent = false)
        {
            _useGameContent = useGameContent;
        }

        public XElement GetXMLAsset(string path)
        {
            using (var stream = GetResourceStream(path))
            {
                return XElement.Load(stream);
            }
        }

        public XElement GetXMLFile(string path)
        {
            // A missing file gives null instead of throwing, so a fresh loader reads as having no
            // save.
            return Files.TryGetValue(path, out var text) ? XElement.Parse(text) : null;
        }

        public void SaveXMLFile(string path, XElement element)
        {
            // A second save to the same path replaces the first.
            Files[path] = element.ToString();
        }

        public Stream GetResourceStream(string resourceName)
        {
            // Text assets are checked first, so a test can replace a game content level by its
            // path, as GroupZeroLoader does with "Content/Levels/00.jig".
            if (Assets.TryGetValue(resourceName, out var text))
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(text));
            }
            if (BinaryAssets.TryGetValue(resourceName, out var bytes))
            {
                return new MemoryStream(bytes);
            }
            // The resource name is taken relative to the test binaries' folder, where the game's
            // Content folder is copied.
            var file = Path.Combine(AppContext.BaseDirectory, resourceName);
            if (_useGameContent && File.Exists(file))
            {
                // The whole file is read into memory.
                return new MemoryStream(File.ReadAllBytes(file));
            }
            return null;
        }
    }
}
