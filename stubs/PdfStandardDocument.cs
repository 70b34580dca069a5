// Stand-in for the datasheet renderer PdfStandardDocument: StandardPdf writes a plain one-page PDF
// with a line for each article's name, the manufacturer's mail and URL and the notices; no layout.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Structure;

namespace PdfStandardDocument
{
    public interface IPdfCreator
    {
        Translation Translation { get; set; }
        string Font { get; set; }
        void CreatePdf(List<Article> articles, int lcid, DBA dba, string path, ManuInfoFallback manuInfo);
    }

    public class Translation
    {
        public string Dimension { get; set; }
        public string ErrorPdfIsOpen { get; set; }
        public string NoticeCreatedByDial { get; set; }
        public string NoticeDescription { get; set; }
        public string NoticeDesignSpecification { get; set; }
        public string NoticeEquipment { get; set; }
        public string NoticeLdcPart { get; set; }
        public string PdfEquipmentSingleHeadline { get; set; }
        public string PdfEquipmentMultiHeadline { get; set; }
    }

    public class ManuInfoFallback
    {
        public string Name { get; set; }
        public string Mail { get; set; }
        public string Url { get; set; }
        public string Adress { get; set; }
        public string Description { get; set; }
        public string DbVersion { get; set; }
        public byte[] Logo { get; set; }
    }

    public class StandardPdf : IPdfCreator
    {
        public Translation Translation { get; set; }
        public string Font { get; set; }

        public void CreatePdf(List<Article> articles, int lcid, DBA dba, string path, ManuInfoFallback manuInfo)
        {
            var lines = articles.Select(a => a.Name).Concat(new[] { manuInfo.Mail, manuInfo.Url,
                Translation.NoticeDesignSpecification, Translation.NoticeDescription, Translation.NoticeCreatedByDial });
            var content = new StringBuilder("BT /F1 11 Tf 14 TL 50 800 Td\n");
            foreach (var line in lines)
                content.Append('(').Append((line ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
            content.Append("ET");

            var fontName = new string((Font ?? "Helvetica").Where(char.IsLetterOrDigit).ToArray());
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /" + fontName + " /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }
    }
}
