/*
 * Exports catalogue articles either as photometry files into a folder the user picks or as one PDF
 * in a temporary folder, and hands a single article to ULDEngine. Each export opens the DBA
 * connection, loads articles by NodeId through GetLuminaireUsingFileCache and closes the
 * connection afterwards. The folder browser, the photometry exporter and the last chosen folder
 * are kept on the instance, so a later photometry export reopens the dialog at the previous
 * folder. Failures while exporting or deleting files are written to an error-level log file rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using Dial.PlugInComponents.Model;
using PdfStandardDocument;
using PhotometryExport;
using Structure;
using StandardOfflinePlugin.Translations.Repository;
using StandardOfflinePlugin.Translations.Resources;
using Article = Dial.PlugInComponents.Model.Article;

namespace StandardOfflinePlugin.Export
{
	public class Exporter
	{
		/// <summary>
		/// Created on the first photometry export from the database file path and reused by every
		/// later export.
		/// </summary>
		private PhotometryExporter _photometryExporter;

		private PhotometricFolderBrowser _photometricFolderBrowser;

		/// <summary>
		/// Folder confirmed in the last accepted dialog; it takes precedence over the desktop
		/// default on the next export.
		/// </summary>
		private string _lastPhotometryFolder;

		private DBA _dba;
		
		private readonly ILogger _logger;

		public Exporter(DBA dba)
		{
			_dba = dba;
            // The log folder lies under the user's Personal folder and is created here, because
            // the file logger needs an existing directory.
            var logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExampleVendor\\Logs");
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // Messages below LogLevel.Error are dropped by the filter, so only the Error calls in
            // this class reach the file.
            ILoggerFactory loggerFactory = new LogLevelFilterFactory(new SimpleTextLoggerFactory(Path.Combine(logDirectory, "StandardOfflineCatalogue.txt")), LogLevel.Error);

            _logger = loggerFactory.CreateForType<Exporter>();
		}

		/// <summary>
		/// Shows the folder dialog and, only on OK, exports each article separately into the chosen
		/// folder; on cancel nothing is exported and the database is not opened. An empty
		/// fileNamePattern selects the overload without a pattern.
		/// </summary>
		public void ExportPhotometry(List<Article> articles, int lcid, string manufacturer, string fileNamePattern)
		{
			if (_photometricFolderBrowser == null)
			{
				_photometricFolderBrowser = new PhotometricFolderBrowser();
			}
			if (_photometryExporter == null)
			{
				_photometryExporter = new PhotometryExporter(_dba.PathToDatabaseFile);
			}

			_photometricFolderBrowser.AllowFolderCreation = true;
			_photometricFolderBrowser.CancelText = ResourceRepository.Cancel;
			_photometricFolderBrowser.ExportFormatText = ResourceRepository.ExportFormat;
			_photometricFolderBrowser.OKText = ResourceRepository.Ok;
			_photometricFolderBrowser.TitleText = ResourceRepository.PhotometryExportTitle;
            // The desktop is only a first-use default when the browser has no folder yet; the
            // check below then replaces it with the last used folder if one exists.
            if (string.IsNullOrEmpty(_photometricFolderBrowser.FolderPath) && Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)))
		    {
		        _photometricFolderBrowser.InitialFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		    }

		    if (!string.IsNullOrEmpty(_lastPhotometryFolder))
		    {
		        _photometricFolderBrowser.InitialFolder = _lastPhotometryFolder;
		    }

		    if (_photometricFolderBrowser.ShowDialog() == DialogResult.OK)
            {
                // Storing the chosen folder both on the browser and in the field means the next
                // call starts there.
                _photometricFolderBrowser.InitialFolder = _photometricFolderBrowser.FolderPath;
                _lastPhotometryFolder = _photometricFolderBrowser.FolderPath;
				_dba.OpenDBConnection();
			    foreach (var selectedArticle in articles)
			    {
			        try
			        {
			            // Each article is loaded and exported in its own try, so a failure is
			            // logged with that article's name and NodeId and the loop carries on with
			            // the next one.
			            var article = _dba.GetLuminaireUsingFileCache(selectedArticle.NodeId, lcid).Clone() as Structure.Article;
                        var articlesToExport = new List<Structure.Article>() { article };
                        // Without a pattern the dialog's RotateBy90 choice is passed; with a
                        // pattern the pattern overload is used and receives true in the last
                        // argument instead.
                        if (fileNamePattern == string.Empty)
                        {
                            _photometryExporter.ExportPhotometries(articlesToExport, lcid, _photometricFolderBrowser.FolderPath,
                                manufacturer, _photometricFolderBrowser.PhotometryType,
                                _photometricFolderBrowser.RotateBy90);
                        }
                        else
                        {
                            _photometryExporter.ExportPhotometries(articlesToExport, lcid, _photometricFolderBrowser.FolderPath,
                                fileNamePattern, manufacturer, _photometricFolderBrowser.PhotometryType, true);
                        }
			        }
			        catch (Exception e)
			        {
			            _logger.Error(e, string.Format(ErrorMessages.WhileExportingPhotometry, selectedArticle.Name, selectedArticle.NodeId));
			        }
			    }
			    _dba.CloseDBConnection();
            }
		}

        /// <summary>
        /// Joins the elements with underscores, e.g. ["A", "B", "C"] gives "A_B_C". An empty list
        /// gives an empty string, which ExportPhotometry treats as no pattern. Because the
        /// separator is only added once the result is non-empty, leading empty elements vanish:
        /// ["", "B"] gives "B".
        /// </summary>
        public string BuildPhotometryFileNamePattern(List<string> patternElements)
        {
            var fileNamePattern = string.Empty;
            foreach (var patternElement in patternElements)
            {
                if (fileNamePattern != string.Empty)
                {
                    fileNamePattern = fileNamePattern + "_" + patternElement;
                }
                else
                {
                    fileNamePattern = patternElement;
                }
            }
            return fileNamePattern;
        }

		public void ExportPdf(List<Article> articles, int lcid, string manufacturerName, string manufacturerMail, string manufacturerUrl, string manufacturerAdress, string catalogueVersion, byte[] PDFLogo, string font = "Arial")
		{
			// Without a DBA or with no articles the method returns without creating a file or
			// logging.
			if (_dba == null || articles == null || articles.Count <= 0)
			{
				return;
			}

            var manuInfo = GetPdfManuFallbackInfo(manufacturerMail, manufacturerUrl, manufacturerAdress, catalogueVersion, PDFLogo);
            var pdfPath = GetTmpPdfPath(manufacturerName);
            IPdfCreator pdfCreator = new StandardPdf();
            pdfCreator.Translation = GetPdfTranslations();
            pdfCreator.Font = font;

		    var articlesWithResolvedNodeId = new List<Structure.Article>();

			try
			{
			    _dba.OpenDBConnection();
                foreach (var article in articles)
                {
                    // Articles are loaded with lcid 0 here; the requested language reaches the PDF
                    // only through the lcid passed to CreatePdf.
                    articlesWithResolvedNodeId.Add(_dba.GetLuminaireUsingFileCache(article.NodeId, 0));
                }
			    pdfCreator.CreatePdf(articlesWithResolvedNodeId, lcid, _dba, pdfPath, manuInfo);
			}
			catch (Exception e)
			{
				_logger.Error(e, ErrorMessages.WhileExportingPDF);
			}
            finally
			{
				// The connection is closed in finally, so it is released whether loading or PDF
				// creation fails.
				_dba.CloseDBConnection();
			}
		}

		private ManuInfoFallback GetPdfManuFallbackInfo(string manufacturerMail, string manufacturerUrl, string manufacturerInformation, string catalogueVersion, byte[] PDFLogo)
		{
			// Name and Description stay empty; the manufacturer name is used only for the file
			// name, and manufacturerInformation fills Adress.
			var manuInfo = new ManuInfoFallback
			{
				Name = string.Empty,
				Mail = manufacturerMail,
				Url = manufacturerUrl,
				Adress = manufacturerInformation,
				Description = string.Empty,
                DbVersion = catalogueVersion,
				Logo = PDFLogo
            };
			return manuInfo;
		}

		/// <summary>
		/// Returns the first path that does not exist yet. Trace: count 0 gives "Name.pdf", then
		/// count jumps to 1 and is incremented to 2, so the next try is "Name (2).pdf", then "Name
		/// (3).pdf"; "(1)" is never produced.
		/// </summary>
		private string GetTmpPdfPath(string manufacturerName)
		{
		    var path = GetPathToPdfFolder();
		    var count = 0;
		    string pdfName;
		    do
		    {
		        if (count > 0)
		        {
		            pdfName = manufacturerName + " (" + count + ")" + ".pdf";
		        }
		        else
		        {
		            pdfName = manufacturerName + ".pdf";
		        }
		        pdfName = Path.Combine(path, pdfName);
		        if (count == 0)
		        {
		            count = 1;
		        }
		        count++;
		    } while (File.Exists(pdfName));
            return pdfName;
		}

        /// <summary>
        /// Both GetTmpPdfPath and DeleteOldPdfFiles use this folder under the system temp path,
        /// which is created if it is missing.
        /// </summary>
        private static string GetPathToPdfFolder()
        {
            var tmpPath = Path.GetTempPath();
            tmpPath = Path.Combine(tmpPath, "TmpPdfOutput");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            return tmpPath;
        }

        private Translation GetPdfTranslations()
		{
			return new Translation()
			{
                Dimension = ResourceRepository.Dimension,
				ErrorPdfIsOpen = ResourceRepository.PdfIsAlreadyOpen,
				NoticeCreatedByDial = ResourceRepository.PdfExportCreatedByDialuxPlugin,
				NoticeDescription = ResourceRepository.PleaseReferToTheCatalogueForFurtherInfo,
				NoticeDesignSpecification = ResourceRepository.TechnicalAndDesignSpecificationsSubjectToChange,
				NoticeEquipment = ResourceRepository.MultipleEquipmentAvailable,
				NoticeLdcPart = ResourceRepository.PdfExportLdcPartNotice,
				PdfEquipmentSingleHeadline = ResourceRepository.Equipment,
				PdfEquipmentMultiHeadline = ResourceRepository.MultipleEquipmentHeadline
			};
		}

		/// <summary>
		/// Removes files in the temp PDF folder whose full path contains both manufacturerName and
		/// ".pdf" as substrings; a file that cannot be deleted is logged and the loop continues
		/// with the rest.
		/// </summary>
		public void DeleteOldPdfFiles(string manufacturerName)
		{
		    var path = GetPathToPdfFolder();
		    if (!Directory.Exists(path))
		    {
		        return;
		    }
			var filePaths = Directory.GetFiles(path);
			foreach (var filePath in filePaths)
			{
				if (filePath.Contains(manufacturerName) && filePath.Contains(".pdf"))
				{
                    try
                    {
                        File.Delete(filePath);
                    }
					catch (Exception e)
					{
						_logger.Error(e, string.Format(ErrorMessages.CouldNotDeletePdf, filePath));
					}
				}
			}
		}

        /// <summary>
        /// Loads the article with lcid 0; an exception from loading propagates to the caller after
        /// the connection is closed.
        /// </summary>
        public void SendToDialux(int nodeId)
        {
            _dba.OpenDBConnection();
            Structure.Article article;
            try
            {
                article = _dba.GetLuminaireUsingFileCache(nodeId, 0);
            }
            finally
            {
                // The connection is closed before the photometry check, also when loading fails,
                // so the check works only on the already loaded article.
                _dba.CloseDBConnection();
            }
            // An article with invalid photometries is silently not sent.
            if (ULDEngine.HasArticleInvalidPhotometries(article))
            {
                return;
            }
            ULDEngine.CreateULDAndSendToProject(article, false);
        }
    }
}
