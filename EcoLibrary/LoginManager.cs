using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace EcoLibrary
{
	/// <summary>
	/// 会員サイトへログインし、アトラクションID の取得や ECO の起動を行うクラスです。
	/// </summary>
	public class LoginManager
	{
		private static LoginManager _instance = null;
		/// <summary>
		/// 唯一のインスタンスを取得します。
		/// </summary>
		public static LoginManager Instance {
			// Created on first access without locking. The WebBrowser inside must be used on the
			// thread that created it.
			get {
				if (_instance == null) {
					_instance = new LoginManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Every request drives this single browser and blocks until its pages load.
		/// </summary>
		private readonly DocumentBrowser m_browser = new DocumentBrowser();
		private bool m_cancelled;

		private LoginManager()
		{
			;
		}

		/// <summary>
		/// ページを要求している間 true を参照します。
		/// </summary>
		public bool IsRequesting { get; private set; }

		/// <summary>
		/// 実行中の要求を中止します。待っていた呼び出しは LoginAbortedException をスローします。
		/// </summary>
		public void Cancel()
		{
			m_cancelled = true;
			// The flag is set before stopping the browser, so the waiting call sees it and throws
			// LoginAbortedException.
			m_browser.Cancel();
		}

		/// <summary>
		/// ログインしてアトラクションID の一覧とショップポイントを取得します。
		/// ロック中の GungHoID はログインの失敗 (LoginFailureException) として扱います。
		/// </summary>
		public AttractionIdData[] EnumAttractionIDs(string gunghoId, string password, bool forceRefreshShopPoints)
		{
			return this.Request(() => {
				AttractionIdData[] ids;
				try {
					ids = this.Login(gunghoId, password);
				} catch (IDLockException) {
					throw new LoginFailureException();
				}
				ShopPointCache.Instance.SetShopPoints(ids, forceRefreshShopPoints);
				// Checked after the shop points are set, so a Cancel during that step still
				// aborts.
				this.ThrowIfCancelled();
				return ids;
			});
		}

		/// <summary>
		/// ログインし、指定されたアトラクションID で ECO を起動します。
		/// </summary>
		public void Launch(string gunghoId, string password, string attrId, LaunchingMode mode)
		{
			// The process returned by the request is discarded.
			this.Request(() => {
				AttractionIdData id = FindAttractionID(this.Login(gunghoId, password), attrId);
				string pass = password;
				// Throws ClientNotFoundException when launch.dat could not be read, after the
				// login has already been made.
				if (LaunchData.SingleSignOnEnabled) {
					pass = this.ReadOneTimePassword(id);
				}

				EcoProcess process;
				try {
					if (mode == LaunchingMode.LauncherExecute
						|| (mode == LaunchingMode.DirectWithUpdate && Client.HasLaterVersion == true)) {
						process = Client.ExecLauncher(attrId, pass);
					} else {
						process = Client.ExecClient(attrId, pass);
					}
				} catch (ClientNotFoundException) {
					// Rethrown unchanged so callers can tell a missing installation from other
					// launch failures.
					throw;
				} catch (Exception) {
					throw new LaunchingException();
				}
				if (process == null) {
					throw new LaunchingException();
				}
				return process;
			});
		}

		/// <summary>
		/// ログインし、指定されたアトラクションID のショップポイント購入ページをブラウザで開きます。
		/// </summary>
		public void OpenBuyShopPoint(string gunghoId, string password, string attrId)
		{
			AttractionIdData id = this.Request(() => FindAttractionID(this.Login(gunghoId, password), attrId));
			Process.Start(LaunchData.ChargeShopPointUrl + "?" + id.Query);
		}

		private T Request<T>(Func<T> request)
		{
			// Cleared at the start, so a Cancel made while no request runs has no effect.
			m_cancelled = false;
			this.IsRequesting = true;
			try {
				return request();
			} finally {
				this.IsRequesting = false;
			}
		}

		private static AttractionIdData FindAttractionID(AttractionIdData[] ids, string attrId)
		{
			AttractionIdData id = Array.Find(ids, data => data.ID == attrId);
			if (id == null) {
				throw new AttrancionIDNotFoundException();
			}
			return id;
		}

		private AttractionIdData[] Login(string gunghoId, string password)
		{
			this.Navigate(LaunchData.LoginUrl);
			// A lock notice already on the login page throws before the form is filled.
			this.ThrowIfLocked();
			HtmlElement txtId = m_browser.Document.GetElementById("MainContent_txtID");
			HtmlElement txtPassword = m_browser.Document.GetElementById("MainContent_txtPassword");
			HtmlElement btnLogin = m_browser.Document.GetElementById("MainContent_btnLogin");
			if (txtId == null || txtPassword == null || btnLogin == null) {
				throw new LoginFailureException();
			}
			txtId.SetAttribute("value", gunghoId);
			txtPassword.SetAttribute("value", password);
			this.Check(m_browser.ClickSync(btnLogin));

			// The lock notice or the login form shown again means the login was refused.
			this.ThrowIfLocked();
			if (m_browser.Document.GetElementById("MainContent_btnLogin") != null) {
				throw new LoginFailureException();
			}

			this.Navigate(LaunchData.AttractionCenterUrl);
			HtmlElement grid = m_browser.Document.GetElementById("MainContent_TopContent_AttractionGrid");
			if (grid == null) {
				throw new LoginFailureException();
			}

			List<AttractionIdData> ids = new List<AttractionIdData>();
			foreach (HtmlElement row in DomAPI.GetRows(grid)) {
				// Rows without three cells and a shop-point link, such as the header, are skipped.
				HtmlElement[] cells = DomAPI.FindAll(row, tag => (tag.TagName.ToLower() == "td")).ToArray();
				if (cells.Length < 3) {
					continue;
				}
				HtmlElement link = DomAPI.FindAll(cells[2], tag => (tag.TagName.ToLower() == "a")).FirstOrDefault();
				string href = (link != null) ? link.GetAttribute("href") : null;
				if (href == null || href.IndexOf('?') < 0) {
					continue;
				}
				AttractionIdData id = new AttractionIdData();
				id.ID = cells[0].InnerText.Trim();
				id.Name = cells[1].InnerText.Trim();
				// Example: an href ending in "leftpoint.aspx?aid=12" gives Query "aid=12", which
				// is later appended after '?' to other pages.
				id.Query = href.Substring(href.IndexOf('?') + 1);
				ids.Add(id);
			}
			return ids.ToArray();
		}

		private string ReadOneTimePassword(AttractionIdData id)
		{
			this.Navigate(LaunchData.SingleSignOnUrl + "?" + id.Query);
			HtmlElement label = m_browser.Document.GetElementById("MainContent_labOneTimePassword");
			if (label == null || string.IsNullOrEmpty(label.InnerText)) {
				throw new LaunchingException();
			}
			return label.InnerText.Trim();
		}

		private void ThrowIfLocked()
		{
			if (m_browser.Document.GetElementById("MainContent_labLock") != null) {
				throw new IDLockException();
			}
		}

		private void Navigate(string url)
		{
			this.Check(m_browser.NavigateSync(url));
		}

		private void Check(bool completed)
		{
			this.ThrowIfCancelled();
			// Cancellation is checked first, so a cancelled wait throws LoginAbortedException
			// rather than LoginFailureException.
			if (! completed || m_browser.Document == null) {
				throw new LoginFailureException();
			}
		}

		private void ThrowIfCancelled()
		{
			if (m_cancelled) {
				throw new LoginAbortedException();
			}
		}
	}
}
