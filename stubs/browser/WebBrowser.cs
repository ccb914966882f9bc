// Browser-engine stand-in (stubs/browser): NOT WebKit. Mono's Windows Forms WebBrowser loads it
// as the assembly "mono-webkit" when MONO_BROWSER_ENGINE=webkit and MONO_PATH holds stubs/browser/out.
// It fetches pages with HttpWebRequest (one CookieContainer for the whole process, redirects
// followed), parses them with HtmlAgilityPack, submits a form when its submit input is clicked, and
// raises LoadStarted, LoadCommited and LoadFinished. When ECO_MEMBER_SITE is set (for example
// http://127.0.0.1:8780) every request goes there instead, keeping its path and query. Members that
// Mono's HtmlDocument/HtmlElement never reach on this program's paths throw NotSupportedException.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HtmlAgilityPack;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser
	{
		private static readonly CookieContainer Cookies = new CookieContainer();

		private readonly Navigation m_navigation;
		private Control m_control;
		private Document m_document;
		private int m_generation;

		public WebBrowser()
		{
			// Keeps a form's inputs inside the form element.
			HtmlNode.ElementsFlags.Remove("form");
			m_navigation = new Navigation(this);
		}

		public bool Load(IntPtr handle, int width, int height)
		{
			m_control = Control.FromHandle(handle);
			return true;
		}

		public bool Initialized { get { return true; } }
		public IWindow Window { get { throw new NotSupportedException(); } }
		public IDocument Document { get { return m_document; } }
		public bool Offline { get; set; }
		public INavigation Navigation { get { return m_navigation; } }

		public void Shutdown() { Stop(); }
		public void FocusIn(FocusOption focus) { }
		public void FocusOut() { }
		public void Activate() { }
		public void Deactivate() { }
		public void Resize(int width, int height) { }
		public void Render(byte[] data) { throw new NotSupportedException(); }
		public void Render(string html) { throw new NotSupportedException(); }
		public void Render(string html, string uri, string contentType) { throw new NotSupportedException(); }
		/// <summary>
		/// This stub has no script engine, so ExecuteScript throws instead of running the script.
		/// </summary>
		public void ExecuteScript(string script) { throw new NotSupportedException(); }

#pragma warning disable 0067
		public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
		public event EventHandler Focus;
		public event CreateNewWindowEventHandler CreateNewWindow;
		public event AlertEventHandler Alert;
		public event ProgressChangedEventHandler ProgressChanged;
		public event StatusChangedEventHandler StatusChanged;
		public event SecurityChangedEventHandler SecurityChanged;
		public event ContextMenuEventHandler ContextMenuShown;
		public event NavigationRequestedEventHandler NavigationRequested;
#pragma warning restore 0067
		public event LoadStartedEventHandler LoadStarted;
		public event LoadCommitedEventHandler LoadCommited;
		public event LoadFinishedEventHandler LoadFinished;

		/// <summary>Loads url (with a form body for POST) on a worker thread; the events come on the control's thread.</summary>
		internal void Go(string url, string method, string body)
		{
			int generation = Interlocked.Increment(ref m_generation);
			if (LoadStarted != null)
				LoadStarted(this, new LoadStartedEventArgs(url, ""));
			ThreadPool.QueueUserWorkItem(state => {
				string html;
				try {
					html = Fetch(ref url, method, body);
				} catch (WebException e) {
					html = "<html><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
				}
				Action finish = () => {
					if (generation != m_generation)
						return;
					m_document = new Document(this, url, html);
					if (LoadCommited != null)
						LoadCommited(this, new LoadCommitedEventArgs(url));
					if (LoadFinished != null)
						LoadFinished(this, new LoadFinishedEventArgs(url));
				};
				if (m_control != null && m_control.IsHandleCreated)
					m_control.BeginInvoke(finish);
				else
					finish();
			});
		}

		/// <summary>Drops the page being loaded.</summary>
		internal void Stop()
		{
			Interlocked.Increment(ref m_generation);
		}

		private static string Fetch(ref string url, string method, string body)
		{
			for (int hop = 0; ; hop++) {
				var request = (HttpWebRequest)WebRequest.Create(Redirect(url));
				request.CookieContainer = Cookies;
				request.AllowAutoRedirect = false;
				request.Method = method;
				if (body != null) {
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = bytes.Length;
					using (Stream stream = request.GetRequestStream())
						stream.Write(bytes, 0, bytes.Length);
				}
				HttpWebResponse response;
				try {
					response = (HttpWebResponse)request.GetResponse();
				} catch (WebException e) {
					response = e.Response as HttpWebResponse;
					if (response == null)
						throw;
				}
				using (response) {
					int status = (int)response.StatusCode;
					string location = response.Headers["Location"];
					// Here every redirect becomes a GET without a body and at most 10 are
					// followed, whereas browsers keep the method and body for 307 and 308.
					if (300 <= status && status < 400 && location != null && hop < 10) {
						url = new Uri(new Uri(url), location).ToString();
						method = "GET";
						body = null;
						continue;
					}
					// This stub always reads the body as UTF-8 and ignores the charset the
					// response declares, unlike a browser.
					using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						return reader.ReadToEnd();
				}
			}
		}

		private static string Redirect(string url)
		{
			string site = Environment.GetEnvironmentVariable("ECO_MEMBER_SITE");
			if (string.IsNullOrEmpty(site))
				return url;
			return site.TrimEnd('/') + new Uri(url).PathAndQuery;
		}
	}

	internal class Navigation : INavigation
	{
		private readonly WebBrowser m_browser;

		public Navigation(WebBrowser browser)
		{
			m_browser = browser;
		}

		public void Go(string url) { m_browser.Go(url, "GET", null); }
		public void Go(string url, LoadFlags flags) { m_browser.Go(url, "GET", null); }
		public void Stop() { m_browser.Stop(); }

		/// <summary>
		/// This stub keeps no history, so going back or forward is never possible, unlike a
		/// browser.
		/// </summary>
		public bool CanGoBack { get { return false; } }
		public bool CanGoForward { get { return false; } }
		public int HistoryCount { get { return 0; } }
		public bool Back() { throw new NotSupportedException(); }
		public bool Forward() { throw new NotSupportedException(); }
		public void Home() { throw new NotSupportedException(); }
		public void Reload() { throw new NotSupportedException(); }
		public void Reload(ReloadOption option) { throw new NotSupportedException(); }
		public void Go(int index) { throw new NotSupportedException(); }
		public void Go(int index, bool relative) { throw new NotSupportedException(); }
	}
}
