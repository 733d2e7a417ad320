/*
 * Loads a one-sprite content pack entirely from memory. The XML definition and an 8×8 PNG are
 * stored in TestXMLLoader under the pack path, ContentLoader reads them as pack "Tiny", and a
 * PaintablePresenter then finds the visual by name. Frame 7 is 4×8 at (2, 0) on the sheet, so the
 * presenter takes its size and its source takes that position.
 */
using System.IO;
using GalraLin;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;
using VisualCore.Definitions;
using Xunit;

namespace Render.Tests
{
    [Collection("Render")]
    public class ContentTests
    {
        private const string PackPath = "Content/Tiny/Exports/HD/Tiny/";

        private const string Definition =
            "<Project><Frames><Sheet><F ID='7' X='2' Y='0' Width='4' Height='8'/></Sheet></Frames>" +
            "<GameObjects><Actors><O Name='Thing'>" +
            "<Animations><A GameEvent='Idle' Behavior='Repeat'><F ID='7' Duration='100'/></A></Animations>" +
            "<Events><E EventName='Pushed'><EventResponses><R Name='Dust' EventResponseKind='Particle'/></EventResponses></E></Events>" +
            "</O></Actors></GameObjects></Project>";

        private static byte[] SheetPng()
        {
            using var texture = new Texture2D(RenderUtilities.GraphicsDevice, 8, 8);
            // A new Color[64] fills all 64 pixels of the 8×8 sheet with zero-valued colours.
            texture.SetData(new Color[64]);
            using var stream = new MemoryStream();
            texture.SaveAsPng(stream, 8, 8);
            return stream.ToArray();
        }

        [Fact]
        public void APackIsReadWithItsFramesVisualsAndEvents()
        {
            var loader = new TestXMLLoader();
            loader.Assets[PackPath + "Definition.xml"] = Definition;
            loader.BinaryAssets[PackPath + "Sheet.png"] = SheetPng();
            using var contentLoader = new ContentLoader(loader);
            contentLoader.Load("Tiny", false);

            var thing = contentLoader.ContentLibrary.GetResource<VisualDefinition>("Thing");
            // The event Pushed has no direction in the XML, so it is keyed as Cue(Pushed,
            // Direction.None).
            Assert.True(thing.Events.EventResponses.ContainsKey(new Cue(GameEvent.Pushed, Direction.None)));

            // A presenter asks the loaded pack for its visual by name and takes the frame's size.
            using var presenter = new PaintablePresenter("Thing");
            presenter.Measure();
            // The destination sits at the origin with the frame's 4×8 size, while the source keeps
            // the frame's (2, 0) offset on the sheet.
            Assert.Equal(new Rectangle(0, 0, 4, 8), presenter.DestinationRectangle);
            Assert.Equal(new Rectangle(2, 0, 4, 8), presenter.Paintable.VisualManager.VisualSource.SourceRectangle);
        }
    }
}
