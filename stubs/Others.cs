// Stand-ins for two libraries of which the catalogue names only a type: the text formatter
// interface of the WPF toolkit Xceed.Wpf.Toolkit (not served here) and NewDatabaseSupport.
using System.Windows.Documents;

namespace Xceed.Wpf.Toolkit
{
    public interface ITextFormatter
    {
        string GetText(FlowDocument document);
        void SetText(FlowDocument document, string text);
    }
}

namespace NewDatabaseSupport
{
    public class NewDbSupporter
    {
    }
}
