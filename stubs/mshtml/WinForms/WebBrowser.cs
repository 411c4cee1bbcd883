// Stand-in for WinForms' WebBrowser (Internet Explorer's control; Mono's has no browser engine here, its ReadyState stays
// Uninitialized), compiled into 012's assembly, where it takes the place of Mono's (CS0436), as 012 TScormDocConverter
// calls it: Navigate(path), ReadyState, Document.DomDocument, Dispose. Navigate reads the file in the code page its
// <meta charset> names (as IE does) into the mshtml stand-in's HTMLDocument, with the file's address as the document's url.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Windows.Forms
{
  /// <summary>Браузер: документ загружается сразу, ReadyState - Complete.</summary>
  internal class WebBrowser : IDisposable
  {
    public WebBrowserReadyState ReadyState { get; private set; }
    public HtmlDocument Document { get; private set; }

    public void Navigate(string urlString)
    {
      Uri uri;
      if (!Uri.TryCreate(urlString, UriKind.Absolute, out uri))
        uri = new Uri(Path.GetFullPath(urlString));
      byte[] bytes = File.ReadAllBytes(uri.LocalPath);
      // кодировка из <meta ... charset=...>, иначе по BOM, иначе UTF-8
      Match charset = Regex.Match(Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096)), @"<meta[^>]+charset=[""']?([\w-]+)", RegexOptions.IgnoreCase);
      Encoding encoding = charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8;
      var dom = new mshtml.HTMLDocument { url = uri.AbsoluteUri };
      using (var reader = new StreamReader(new MemoryStream(bytes), encoding, true))
        dom.write(reader.ReadToEnd());
      Document = new HtmlDocument(dom);
      ReadyState = WebBrowserReadyState.Complete;
    }

    public void Dispose()
    {
      Document = null;
    }
  }

  /// <summary>Документ браузера: DomDocument - документ MSHTML.</summary>
  internal class HtmlDocument
  {
    internal HtmlDocument(object domDocument)
    {
      DomDocument = domDocument;
    }

    public object DomDocument { get; private set; }
  }
}
