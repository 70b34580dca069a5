/*
 * Classifies text as RTF, HTML or plain text by an exact, case-sensitive prefix, checking RTF
 * first, and wraps plain text in an HTML page that uses the configured font.
 */
using System;
using StandardOfflinePlugin.Controller;

namespace StandardOfflinePlugin.Impl.Validation
{
   public class TextValidator
   {
      public enum TextType { Html, Richtext, Plaintext }

      public TextType DetectTextType(string text)
      {
         if (IsTextRtf(text)) return TextType.Richtext;
         if (IsTextHtml(text)) return TextType.Html;
         return TextType.Plaintext;
      }

      internal bool StartsTextWithToken(string text, string token)
      {
         if (text == null || token == null) return false;
         // Null text or a null token gives false; e.g. {\rtf1\ansi starts with {\rtf1, but the
         // same text with a leading space does not.
         return (text.Length >= token.Length) && (text.Substring(0, token.Length) == token);
      }

      public bool IsTextRtf(string text)
      {
         return StartsTextWithToken(text, @"{\rtf1");
      }

      public bool IsTextHtml(string text)
      {
         return StartsTextWithToken(text, @"<html><head>");
      }

      public string ConvertTextToHtml(string text)
      {
         // Only line feeds become <br>; otherwise the text is inserted unchanged, and a null text
         // throws.
         return @"<html> <head>     <meta charset='utf-8'/> </head> <body style='font-family: " + ControllerLocator.ConfigurationController.Font.Name + ";background-color: white;color: black;'>" + text.Replace("\n", "<br>") + " </body></html>";
      }
   }
}
