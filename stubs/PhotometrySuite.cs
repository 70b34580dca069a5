// Stand-in for the photometry renderer Dial.PhotometrySuite (plain): the parser keeps the file's
// bytes and the polar chart draws a blank bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Graphics.Public;

namespace Dial.PhotometrySuite.Core.Public
{
    public enum LorReturnMode { Default }

    public class Photometry
    {
        public byte[] Data { get; set; }
    }
}

namespace Dial.PhotometrySuite.Import
{
    public static class Module
    {
        public static PhotometryParser CreatePhotometryParser(LorReturnMode mode)
        {
            return new PhotometryParser();
        }
    }

    public class PhotometryParser
    {
        public Photometry Parse(Stream stream, bool strict)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new Photometry { Data = memory.ToArray() };
            }
        }
    }
}

namespace Dial.PhotometrySuite.Graphics
{
    public static class Module
    {
        public class ChartSettings
        {
            public bool ShowPlanesLegend { get; set; } = true;
            public bool ShowEfficacy { get; set; } = true;
            public bool ShowEfficiency { get; set; } = true;
            public bool ShowAngles { get; set; } = true;
            public bool ShowIntensities { get; set; } = true;
            public bool ShowLegend { get; set; } = true;
            public bool DrawFrame { get; set; } = true;

            public static ChartSettings CreateForPolarLdc()
            {
                return new ChartSettings();
            }
        }

        public static class Charts
        {
            public static IPolarLdcChart CreatePolarLdcChart(Photometry photometry, ChartSettings settings)
            {
                return new BlankChart();
            }
        }

        private class BlankChart : IPolarLdcChart
        {
            public object Create(GfxFormat format)
            {
                var bitmap = new Bitmap(200, 200);
                using (var canvas = System.Drawing.Graphics.FromImage(bitmap))
                    canvas.Clear(Color.White);
                return bitmap;
            }
        }
    }
}

namespace Dial.PhotometrySuite.Graphics.Public
{
    public interface IPolarLdcChart
    {
        object Create(GfxFormat format);
    }
}

namespace Dial.PhotometrySuite.Gfx.Factory
{
    public enum GfxFormat { Bitmap }

    public static class GfxFactory
    {
        public static byte[] SaveToByteArray(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                return memory.ToArray();
            }
        }
    }
}
