/*
 * Turns files stored as database nodes into WPF images. GetProductImage decodes the stored bytes
 * directly, while GetProductLdc parses them as photometry and first renders a polar light
 * distribution chart. Both use the shared Dba, confirm the node exists with DoesFileExistInDb
 * before fetching it, and log failures and return null instead of throwing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;

namespace StandardOfflinePlugin.DataAccess
{
    public partial class DatabaseAccess
    {
        /// <summary>
        /// True only when the Node table has a row with this Id; a null result or a null row
        /// collection counts as absent.
        /// </summary>
        public bool DoesFileExistInDb(int fileId)
        {
            var result = Dba.ExecuteDBQuery(string.Format("SELECT Id FROM Node WHERE Id = {0}", fileId), null, false);
            if (result == null || result.Rows == null)
                return false;

            return result.Rows.Count > 0;
        }

        public ImageSource GetProductImage(int fileId)
        {
            try
            {
                if (!DoesFileExistInDb(fileId))
                {
                    _logger.Error(string.Format(Translations.Resources.ErrorMessages.FileDoesNotExist, fileId));
                    return null;
                }

                // ImageSourceConverter picks the decoder from the byte content, so bytes it cannot
                // decode throw and end in a logged null.
                var file = Dba.GetFile(fileId, true, false);
                var converter = new ImageSourceConverter();
                return (ImageSource)converter.ConvertFrom(file.BinaryContent);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return null;
        }
        
        public ImageSource GetProductLdc(int fileId)
        {
            try
            {
                if (!DoesFileExistInDb(fileId))
                {
                    _logger.Error(string.Format(Translations.Resources.ErrorMessages.FileDoesNotExist, fileId));
                    return null;
                }

                Dial.PhotometrySuite.Graphics.Public.IPolarLdcChart chart;
                byte[] imageData;

                using (var stream = new MemoryStream(Dba.GetFile(fileId, true, false).BinaryContent))
                {
                    var parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.Default);
                    // Legends, angles, intensities, efficiency values and the frame are all
                    // switched off, leaving only the plotted curves.
                    var settings = Dial.PhotometrySuite.Graphics.Module.ChartSettings.CreateForPolarLdc();
                    settings.ShowPlanesLegend = false;
                    settings.ShowEfficacy = false;
                    settings.ShowEfficiency = false;
                    settings.ShowAngles = false;
                    settings.ShowIntensities = false;
                    settings.ShowLegend = false;
                    settings.DrawFrame = false;
                    chart = Dial.PhotometrySuite.Graphics.Module.Charts.CreatePolarLdcChart(parser.Parse(stream, false), settings);
                }

                // The chart is rendered to a GDI+ Bitmap, saved to bytes and decoded again by
                // ImageSourceConverter to obtain a WPF ImageSource.
                imageData = Dial.PhotometrySuite.Gfx.Factory.GfxFactory.SaveToByteArray((Bitmap)chart.Create(Dial.PhotometrySuite.Gfx.Factory.GfxFormat.Bitmap));
                var converter = new ImageSourceConverter();
                return (ImageSource)converter.ConvertFrom(imageData);
            }
            catch (OverflowException ex)
            {
                _logger.Error(ex, string.Format(Translations.Resources.ErrorMessages.FileIstNotAValidPhotometry, fileId));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return null;
        }
    }
}
