// Stand-in for the photometry library PhotometryExport: a small folder dialog, an exporter that writes
// each article's photometry bytes as they are (no conversion or rotation), and ULDEngine, a plain
// stand-in for the host lighting-design program that receives an article.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Structure;

namespace PhotometryExport
{
    public enum PhotometryType { Eulumdat, Ies }

    public class PhotometricFolderBrowser : Form
    {
        private readonly TextBox _folderBox = new TextBox { Left = 10, Top = 10, Width = 360 };
        private readonly Label _formatLabel = new Label { Left = 10, Top = 42, Width = 120 };
        private readonly ComboBox _typeBox = new ComboBox { Left = 130, Top = 40, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _rotateBox = new CheckBox { Left = 260, Top = 40, Width = 110, Text = "90°" };
        private readonly Button _okButton = new Button { Left = 210, Top = 75, DialogResult = DialogResult.OK };
        private readonly Button _cancelButton = new Button { Left = 295, Top = 75, DialogResult = DialogResult.Cancel };

        public PhotometricFolderBrowser()
        {
            ClientSize = new System.Drawing.Size(380, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            _typeBox.Items.AddRange(Enum.GetNames(typeof(PhotometryType)));
            _typeBox.SelectedIndex = 0;
            Controls.AddRange(new Control[] { _folderBox, _formatLabel, _typeBox, _rotateBox, _okButton, _cancelButton });
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
        }

        /// <summary>With OK, a missing folder is created when this is set.</summary>
        public bool AllowFolderCreation { get; set; }
        /// <summary>The folder the box shows when the dialog opens.</summary>
        public string InitialFolder { get; set; }
        public string FolderPath { get { return _folderBox.Text; } set { _folderBox.Text = value; } }
        public PhotometryType PhotometryType => (PhotometryType)_typeBox.SelectedIndex;
        public bool RotateBy90 => _rotateBox.Checked;
        public string OKText { get { return _okButton.Text; } set { _okButton.Text = value; } }
        public string CancelText { get { return _cancelButton.Text; } set { _cancelButton.Text = value; } }
        public string ExportFormatText { get { return _formatLabel.Text; } set { _formatLabel.Text = value; } }
        public string TitleText { get { return Text; } set { Text = value; } }

        protected override void OnLoad(EventArgs e)
        {
            FolderPath = InitialFolder;
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && AllowFolderCreation && !string.IsNullOrEmpty(FolderPath))
                Directory.CreateDirectory(FolderPath);
            base.OnFormClosing(e);
        }
    }

    public class PhotometryExporter
    {
        /// <summary>The stand-in takes the photometry from the articles it is given, not from the database.</summary>
        public PhotometryExporter(string databasePath)
        {
        }

        /// <summary>Writes each article's photometry as "name.ldt" or "name.ies".</summary>
        public void ExportPhotometries(List<Article> articles, int lcid, string folderPath, string manufacturer, PhotometryType type, bool rotateBy90)
        {
            Export(articles, folderPath, type, a => a.Name);
        }

        /// <summary>
        /// The file name is the pattern with each "_"-separated element "Manufacturer", "Name" or
        /// "NodeId" replaced by that value; other elements stay as they are.
        /// </summary>
        public void ExportPhotometries(List<Article> articles, int lcid, string folderPath, string fileNamePattern, string manufacturer, PhotometryType type, bool rotateBy90)
        {
            Export(articles, folderPath, type, a => string.Join("_", fileNamePattern.Split('_').Select(element =>
                element == "Manufacturer" ? manufacturer : element == "Name" ? a.Name : element == "NodeId" ? a.NodeId.ToString() : element)));
        }

        private static void Export(List<Article> articles, string folderPath, PhotometryType type, Func<Article, string> fileName)
        {
            foreach (var article in articles)
                File.WriteAllBytes(Path.Combine(folderPath, fileName(article) + (type == PhotometryType.Ies ? ".ies" : ".ldt")), article.Photometry);
        }
    }

    /// <summary>Plain stand-in for the host program: a sent article lands in &lt;temp&gt;/SentToProject/&lt;NodeId&gt;.uld.</summary>
    public static class ULDEngine
    {
        public static bool HasArticleInvalidPhotometries(Article article)
        {
            return article?.Photometry == null || article.Photometry.Length == 0;
        }

        public static void CreateULDAndSendToProject(Article article, bool openInHost)
        {
            var folder = Path.Combine(Path.GetTempPath(), "SentToProject");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, article.NodeId + ".uld"), article.Photometry);
        }
    }
}
