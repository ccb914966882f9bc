using System;
using System.Threading;
using System.Windows.Forms;

namespace EcoLibrary
{
	/// <summary>
	/// WebBrowser を包み、ページの読み込みが終わるまで待つメソッドを提供します。
	/// </summary>
	internal class DocumentBrowser
	{
		private const int TimeoutMilliseconds = 30000;

		private readonly WebBrowser m_browser;
		private bool m_completed;
		private bool m_cancelled;

		public DocumentBrowser()
		{
			m_browser = new WebBrowser();
			m_browser.ScriptErrorsSuppressed = true;
			// Any DocumentCompleted, including one raised for a frame, ends the wait.
			m_browser.DocumentCompleted += (sender, e) => m_completed = true;
		}

		/// <summary>
		/// 読み込まれたドキュメントを取得します。
		/// </summary>
		public HtmlDocument Document
		{
			get { return m_browser.Document; }
		}

		/// <summary>
		/// 指定された URL を開き、読み込みが終わるまで待ちます。
		/// </summary>
		/// <returns>読み込みが終わったとき true、中止されたか時間切れのとき false を参照します。</returns>
		public bool NavigateSync(string url)
		{
			m_completed = false;
			m_cancelled = false;
			m_browser.Navigate(url);
			return this.WaitCompleted();
		}

		/// <summary>
		/// 指定された要素をクリックし、次のページの読み込みが終わるまで待ちます。
		/// </summary>
		/// <returns>読み込みが終わったとき true、中止されたか時間切れのとき false を参照します。</returns>
		public bool ClickSync(HtmlElement element)
		{
			m_completed = false;
			m_cancelled = false;
			element.InvokeMember("click");
			return this.WaitCompleted();
		}

		/// <summary>
		/// 実行中の読み込みを中止します。
		/// </summary>
		public void Cancel()
		{
			m_cancelled = true;
			m_browser.Stop();
		}

		private bool WaitCompleted()
		{
			DateTime limit = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
			while (! m_completed) {
				if (m_cancelled || DateTime.Now > limit) {
					m_browser.Stop();
					return false;
				}
				// DoEvents lets the WebBrowser on this thread load and raise DocumentCompleted,
				// and lets Cancel run from UI input. Callers must be on the thread that owns the
				// browser.
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// A Cancel that arrives after the page has finished still gives false.
			return (! m_cancelled);
		}
	}
}
