/*
 * Shows a URL or an HTML string in a WebView2 window, modal or not. ShowFromUrl or ShowFromHtml
 * stores the content and shows the window, and OnContentRendered then creates the browser
 * environment and loads it.
 */
using Microsoft.Web.WebView2.Core;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System.Reflection;
using System.Windows;

namespace WinClient
{
  /// <summary>
  /// Interaction logic for HTMLViewer.xaml
  /// </summary>
  public partial class HTMLViewer : Window
  {
    private readonly static LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public HTMLViewer()
    {
      InitializeComponent();
    }

    protected override async void OnContentRendered(EventArgs e)
    {
      base.OnContentRendered(e);

      try
      {
        // The browser data folder sits under the local app data path, kept apart by the HTMLViewer
        // subfolder.
        CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, Constants.AppDataLocalPath + "WebView2\\HTMLViewer");
        await webView.EnsureCoreWebView2Async(environment);

        // If both were set, the URL is used and the HTML ignored.
        if (!string.IsNullOrEmpty(_url))
        {
          webView.Source = new Uri(_url);
        }
        else if (!string.IsNullOrEmpty(_html))
        {
          webView.NavigateToString(_html);
        }
      }
      catch (Exception ex)
      {
        log.Error("Unable rendering content in HTML-Viewer", ex);
      }
    }

    string? _url = null;
    /// <summary>
    /// The field is set before showing, because OnContentRendered reads it only once the window
    /// renders.
    /// </summary>
    public void ShowFromUrl(string url, bool modalWindow = true)
    {
      _url = url;
      if (modalWindow)
      {
        ShowDialog();
      }
      else
      {
        Show();
      }
    }

    string? _html = null;
    public void ShowFromHtml(string html, bool modalWindow = true)
    {
      _html= html;
      if (modalWindow)
      {
        ShowDialog();
      }
      else
      {
        Show();
      }
    }
  }
}
