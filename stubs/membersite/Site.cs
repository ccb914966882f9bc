// Member-site stand-in (stubs/membersite): NOT the real member site. A small HTTP server on
// 127.0.0.1 that serves the pages LoginManager and ShopPointCache read (../shared/member-site.md),
// computed from its account data file (accounts.txt): the login form, the attraction-ID table,
// shop points with their expiry months, the purchase page, a fresh one-time password per request
// (each one logged), and econew.ver. Usage: mono membersite.exe ACCOUNTS_FILE PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace MemberSite
{
	public class Site : IDisposable
	{
		private const string SessionCookie = "ASP.NET_SessionId";
		private const string LoginPath = "/front/guest/login.aspx";

		private class Attraction
		{
			public string Account, ID, Name, Key;
			public List<KeyValuePair<int, DateTime>> Lots = new List<KeyValuePair<int, DateTime>>();
		}

		private readonly Dictionary<string, string[]> m_accounts = new Dictionary<string, string[]>();
		private readonly List<Attraction> m_attractions = new List<Attraction>();
		private readonly Dictionary<string, string> m_sessions = new Dictionary<string, string>();
		private readonly HttpListener m_listener = new HttpListener();
		private readonly TextWriter m_log;
		private string m_version = "";

		public Site(string accountsFile, int port, TextWriter log)
		{
			m_log = log;
			foreach (string line in File.ReadAllLines(accountsFile)) {
				string[] f = line.Split('\t');
				if (line.StartsWith("#") || f.Length < 2)
					continue;
				if (f[0] == "version")
					m_version = f[1];
				else if (f[0] == "account")
					m_accounts[f[1]] = f;
				else if (f[0] == "attraction")
					m_attractions.Add(new Attraction { Account = f[1], ID = f[2], Name = f[3], Key = Guid.NewGuid().ToString("N").Substring(0, 16) });
				else if (f[0] == "lot")
					m_attractions.First(a => a.ID == f[1]).Lots.Add(new KeyValuePair<int, DateTime>(
						int.Parse(f[2]), DateTime.ParseExact(f[3], "yyyy-MM", CultureInfo.InvariantCulture)));
			}
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			m_listener.Start();
			var thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Dispose()
		{
			m_listener.Close();
		}

		public static void Main(string[] args)
		{
			using (var site = new Site(args[0], int.Parse(args[1]), Console.Out)) {
				site.Start();
				Console.WriteLine("member-site stand-in on http://127.0.0.1:" + args[1] + "/");
				Thread.Sleep(Timeout.Infinite);
			}
		}

		private void Serve()
		{
			while (m_listener.IsListening) {
				HttpListenerContext context;
				try {
					context = m_listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Handle(context.Request, context.Response);
				} catch (Exception e) {
					Log(e.ToString());
					context.Response.StatusCode = 500;
				} finally {
					context.Response.Close();
				}
			}
		}

		private void Log(string text)
		{
			lock (m_log) {
				m_log.WriteLine(text);
				m_log.Flush();
			}
		}

		private void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			Cookie cookie = request.Cookies[SessionCookie];
			string account;
			lock (m_sessions) {
				if (cookie == null || ! m_sessions.TryGetValue(cookie.Value, out account))
					account = null;
			}

			if (path.EndsWith("/econew.ver")) {
				Send(response, m_version + "\r\n", "text/plain");
				return;
			}
			if (path == LoginPath) {
				if (request.HttpMethod == "POST")
					Login(ReadForm(request), response);
				else
					Send(response, LoginPage(""));
				return;
			}
			if (! path.StartsWith("/front/member/")) {
				response.StatusCode = 404;
				return;
			}
			if (account == null) {
				Redirect(response, LoginPath);
				return;
			}
			if (path == "/front/member/center.aspx") {
				Send(response, CenterPage(account));
				return;
			}

			// The pages of one attraction ID answer only for the session's own keys.
			Attraction attraction = m_attractions.FirstOrDefault(a => a.Account == account && a.Key == request.QueryString["aid"]);
			if (attraction == null) {
				response.StatusCode = 403;
				Send(response, Page("エラー", "<p>このアトラクションIDは表示できません。</p>"));
				return;
			}
			if (path == "/front/member/attraction/leftpoint.aspx")
				Send(response, ShopPointPage(attraction));
			else if (path == "/front/member/payment/select.aspx")
				Send(response, Page("ショップポイント購入", "<p>" + Html(attraction.ID) + " のショップポイントを購入します。</p>"));
			else if (path == "/front/member/onetimepassword.aspx")
				Send(response, OneTimePasswordPage(attraction));
			else
				response.StatusCode = 404;
		}

		private void Login(Dictionary<string, string> form, HttpListenerResponse response)
		{
			string id, password;
			form.TryGetValue("txtID", out id);
			form.TryGetValue("txtPassword", out password);
			string[] account;
			if (id == null || ! m_accounts.TryGetValue(id, out account)) {
				Send(response, LoginPage("<span id=\"MainContent_labError\">ガンホーIDまたはパスワードが違います。</span>"));
				return;
			}
			if (account.Length > 3 && account[3] == "locked") {
				Send(response, Page("IDロック", "<span id=\"MainContent_labLock\">このガンホーIDはロックされています。</span>"));
				return;
			}
			if (account[2] != password) {
				Send(response, LoginPage("<span id=\"MainContent_labError\">ガンホーIDまたはパスワードが違います。</span>"));
				return;
			}
			string session = Guid.NewGuid().ToString("N");
			lock (m_sessions)
				m_sessions[session] = id;
			response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; path=/; HttpOnly");
			Redirect(response, "/front/member/center.aspx");
		}

		private static string LoginPage(string error)
		{
			return Page("ログイン",
				"<form method=\"post\" action=\"login.aspx\" id=\"form1\">" + error +
				"<input type=\"text\" id=\"MainContent_txtID\" name=\"txtID\" value=\"\">" +
				"<input type=\"password\" id=\"MainContent_txtPassword\" name=\"txtPassword\" value=\"\">" +
				"<input type=\"submit\" id=\"MainContent_btnLogin\" name=\"btnLogin\" value=\"ログイン\">" +
				"</form>");
		}

		private string CenterPage(string account)
		{
			var rows = new StringBuilder("<tr><th>アトラクションID</th><th>名前</th><th>ショップポイント</th></tr>");
			foreach (Attraction a in m_attractions.Where(a => a.Account == account))
				rows.Append("<tr><td>" + Html(a.ID) + "</td><td>" + Html(a.Name) +
					"</td><td><a href=\"attraction/leftpoint.aspx?aid=" + a.Key + "\">確認</a></td></tr>");
			return Page("アトラクションセンター", "<table id=\"MainContent_TopContent_AttractionGrid\">" + rows + "</table>");
		}

		private static string ShopPointPage(Attraction attraction)
		{
			var rows = new StringBuilder("<tr><th>ポイント</th><th>有効期限</th></tr>");
			foreach (var lot in attraction.Lots.OrderBy(l => l.Value))
				rows.Append("<tr><td>" + lot.Key.ToString("#,0", CultureInfo.InvariantCulture) + "</td><td>" +
					lot.Value.Year + "年" + lot.Value.Month + "月末日</td></tr>");
			int points = attraction.Lots.Sum(l => l.Key);
			return Page("ショップポイント",
				"<span id=\"MainContent_TopContent_labShopPoint\">" + points.ToString("#,0", CultureInfo.InvariantCulture) + " ポイント</span>" +
				"<table id=\"MainContent_TopContent_ShopPointDataGrid\">" + rows + "</table>");
		}

		private string OneTimePasswordPage(Attraction attraction)
		{
			var bytes = new byte[8];
			using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
				random.GetBytes(bytes);
			string token = BitConverter.ToString(bytes).Replace("-", "");
			Log("one-time password " + attraction.ID + " " + token);
			return Page("ワンタイムパスワード", "<span id=\"MainContent_labOneTimePassword\">" + token + "</span>");
		}

		private static string Page(string title, string body)
		{
			return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>" + body + "</body></html>";
		}

		private static string Html(string text)
		{
			return WebUtility.HtmlEncode(text);
		}

		private static void Send(HttpListenerResponse response, string text, string type = "text/html")
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			response.ContentType = type + "; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private static void Redirect(HttpListenerResponse response, string location)
		{
			response.StatusCode = 302;
			response.AppendHeader("Location", location);
		}

		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&')) {
				string[] kv = pair.Split(new[] { '=' }, 2);
				if (kv.Length == 2)
					form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
			}
			return form;
		}
	}
}
