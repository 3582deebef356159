/*
 * Covers helper pieces outside the check cycle. These are the test pop-up, bitmap sharpening on an
 * edge and on an image it cannot sharpen, the fade, the timing wrapper and the list shuffle. Each
 * test builds its own inputs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FormFader;
using Xunit;

namespace MSPANotify.Tests
{
    [Collection("Program")]
    public class HelperTests
    {
        [Fact]
        public void TaskbarNotifyTestShowsItsPopup()
        {
            ProgramFixture.Run(TaskbarNotifyTest.Notify);

            // There must be exactly one pop-up, and it is closed again so later tests start with
            // none.
            Assert.Single(ProgramFixture.OpenForms("MacroForm"));
            ProgramFixture.CloseMacroForms();
        }

        /// <summary>A 10x10 image, black on the left half and white on the right.</summary>
        private static Bitmap Edge()
        {
            var image = new Bitmap(10, 10);
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // Columns 0 to 4 are grey 60 and columns 5 to 9 are grey 200, so the edge lies
                    // between x 4 and x 5.
                    image.SetPixel(x, y, x < 5 ? Color.FromArgb(60, 60, 60) : Color.FromArgb(200, 200, 200));
                }
            }
            return image;
        }

        [Fact]
        public void SharpenKeepsAnImageAtStrengthZeroAndChangesAnEdgeAtOne()
        {
            // At strength 0 the pixels on both sides of the edge keep their values. At strength 1
            // the dark side drops below 60 and the light side rises above 200.
            using (Bitmap kept = SharpenBitmap.Sharpen(Edge(), 0))
            using (Bitmap sharpened = SharpenBitmap.Sharpen(Edge(), 1))
            {
                Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), kept.GetPixel(4, 5).ToArgb());
                Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), kept.GetPixel(5, 5).ToArgb());
                Assert.True(sharpened.GetPixel(4, 5).R < 60);
                Assert.True(sharpened.GetPixel(5, 5).R > 200);
            }

            // The smallest placeable Windows metafile: header, metafile header and end record.
            var wmf = new byte[]
            {
                0xD7, 0xCD, 0xC6, 0x9A, 0, 0, 0, 0, 0, 0, 10, 0, 10, 0, 0xA0, 0x05, 0, 0, 0, 0, 0, 0,
                1, 0, 9, 0, 0, 3, 12, 0, 0, 0, 0, 0, 3, 0, 0, 0, 0, 0,
                3, 0, 0, 0, 0, 0,
            };
            // The ten 16-bit words before offset 20 are XORed together, and the result is written
            // at offset 20.
            ushort checksum = 0;
            for (int i = 0; i < 20; i += 2)
            {
                checksum ^= BitConverter.ToUInt16(wmf, i);
            }
            BitConverter.GetBytes(checksum).CopyTo(wmf, 20);
            // For this metafile image, Sharpen returns null instead of a bitmap.
            Assert.Null(SharpenBitmap.Sharpen(Image.FromStream(new MemoryStream(wmf)), 1));
        }

        [Fact]
        public void FadeFormStopsOneStepAboveZero()
        {
            double opacity = ProgramFixture.Run(() =>
            {
                using (var form = new Form())
                {
                    // With four steps of 1/4, the fade stops at 0.25 instead of reaching zero; the
                    // check allows three decimal places.
                    FadeEffect.FadeForm(form, 4);
                    return form.Opacity;
                }
            });

            Assert.Equal(0.25, opacity, 3);
        }

        [Fact]
        public void PerformanceTesterReportsTheTimeOnDispose()
        {
            TimeSpan reported = TimeSpan.Zero;
            // The callback runs only when the returned object is disposed, so the value stays zero
            // inside the using block.
            using (PerformanceTester.Start(time => reported = time))
            {
                Thread.Sleep(20);
                Assert.Equal(TimeSpan.Zero, reported);
            }

            Assert.True(reported >= TimeSpan.FromMilliseconds(20));
        }

        [Fact]
        public void ShuffleKeepsEveryElement()
        {
            var list = Enumerable.Range(0, 50).ToList();

            list.Shuffle();

            // Sorting the shuffled list must give back exactly 0 to 49, so no element was lost or
            // doubled.
            Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
        }
    }
}
