/*
 * Converts a FlowDocument's whole content to and from RTF text, for use as an Xceed RichTextBox
 * text formatter. GetText saves the full content range as RTF into a memory stream and decodes the
 * bytes as UTF-8. SetText does the reverse: it encodes the string as UTF-8 and loads it as RTF
 * over the full range, replacing what was there.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using Xceed.Wpf.Toolkit;

namespace StandardOfflinePlugin.Behavior
{
    /// <summary>
    /// <see cref="ITextFormatter" /> to provide UTF8 encoding when using <see cref="RichTextBox" /> in Rtf format
    /// </summary>
    class Utf8XamlFormatter : ITextFormatter
    {
        public string GetText(FlowDocument document)
        {
            var contents = new TextRange(document.ContentStart, document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                contents.Save(stream, DataFormats.Rtf);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void SetText(FlowDocument document, string text)
        {
            try
            {
                // A null or empty string empties the document instead of being loaded as RTF.
                if (string.IsNullOrEmpty(text))
                {
                    document.Blocks.Clear();
                }
                else
                {
                    var contents = new TextRange(document.ContentStart, document.ContentEnd);

                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                        contents.Load(stream, DataFormats.Rtf);
                }
            }
            catch
            {
                // Any failure, whether clearing or loading, surfaces as this InvalidDataException
                // and the original exception is discarded.
                throw new InvalidDataException("Data provided is not in the correct Xaml format.");
            }
        }
    }
}
