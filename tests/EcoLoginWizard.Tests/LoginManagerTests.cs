/*
 * Runs LoginManager against a local member site started on a free loopback port, whose URL reaches
 * the program through ECO_MEMBER_SITE. The tests list attraction IDs, check refused and cancelled
 * logins and a cancelled refresh from the form, and check launches that hand over a one-time
 * password or are refused before anything starts. xUnit builds a new instance for each test, so
 * the constructor and Dispose give each test its own site, site log and install folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using EcoLibrary;
using Xunit;

namespace EcoLoginWizard.Tests
{
	/// <summary>
	/// LoginManager as LoginForm calls it, through Mono's WebBrowser on the browser-engine stand-in
	/// (MONO_BROWSER_ENGINE and MONO_PATH come from the test command) and the member-site stand-in.
	/// </summary>
	public class LoginManagerTests : IDisposable
	{
		private readonly int m_port;
		/// <summary>
		/// Collects the site's log; the launch test reads the one-time password from it.
		/// </summary>
		private readonly StringWriter m_siteLog = new StringWriter();
		private readonly MemberSite.Site m_site;
		private readonly TestFolder m_installDir = new TestFolder();

		public LoginManagerTests()
		{
			// Any install folder, so that LaunchData's first use opens no folder dialog.
			m_installDir.UseAsInstallDir();
			// Port 0 lets the OS choose a free port; the listener is stopped at once so the site
			// can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			m_port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_site = new MemberSite.Site(Path.Combine(TestFolder.RepositoryRoot(), "stubs", "membersite", "accounts.txt"), m_port, m_siteLog);
			m_site.Start();
			// Points LoginManager's requests at this test's site.
			Environment.SetEnvironmentVariable("ECO_MEMBER_SITE", "http://127.0.0.1:" + m_port);
		}

		public void Dispose()
		{
			// Unset first so nothing after this test talks to the stopped site.
			Environment.SetEnvironmentVariable("ECO_MEMBER_SITE", null);
			m_site.Dispose();
			m_installDir.Dispose();
		}

		[Fact]
		public void EnumAttractionIDsListsNamesPointsAndNearestExpiry()
		{
			AttractionIdData[] ids = LoginManager.Instance.EnumAttractionIDs("alice", "alice-pass", true);

			Assert.Equal(new[] { "alice01", "alice02" }, ids.Select(id => id.ID));
			Assert.Equal(new[] { "アリス", "アリスの二人目" }, ids.Select(id => id.Name));
			Assert.Equal("1,234", ids[0].ShopPoint);
			Assert.Equal(new DateTime(2027, 1, 31), ids[0].NearestShopPointExpiration);
			Assert.Equal("0", ids[1].ShopPoint);
			// An ID with "0" points reports DateTime.MaxValue as its nearest expiry.
			Assert.Equal(DateTime.MaxValue, ids[1].NearestShopPointExpiration);
			// IsRequesting is back to false once the call returns.
			Assert.False(LoginManager.Instance.IsRequesting);
		}

		[Fact]
		public void RefusedLoginsThrow()
		{
			Assert.Throws<LoginFailureException>(() => LoginManager.Instance.EnumAttractionIDs("alice", "wrong", true));
			// A wrong password and an unknown ID both throw the same LoginFailureException.
			Assert.Throws<LoginFailureException>(() => LoginManager.Instance.EnumAttractionIDs("nobody", "alice-pass", true));
			// For the search a locked ID is a refused login; LoginForm catches only LoginFailureException there.
			Assert.Throws<LoginFailureException>(() => LoginManager.Instance.EnumAttractionIDs("carol", "carol-pass", true));
		}

		[Fact]
		public void CancelStopsTheWaitingRequest()
		{
			bool requesting = false;
			using (var timer = new System.Windows.Forms.Timer()) {
				// Ticks while LoginManager pumps messages waiting for the login page, as the 中止 button would.
				timer.Interval = 1;
				timer.Tick += (sender, e) => {
					timer.Stop();
					requesting = LoginManager.Instance.IsRequesting;
					LoginManager.Instance.Cancel();
				};
				timer.Start();
				Assert.Throws<LoginAbortedException>(() => LoginManager.Instance.EnumAttractionIDs("alice", "alice-pass", true));
			}
			// True shows Cancel came in the middle of the request; false afterwards shows the
			// request state was cleared.
			Assert.True(requesting);
			Assert.False(LoginManager.Instance.IsRequesting);
		}

		[Fact]
		public void AbortedRefreshFromTheListMenuLeavesTheFormFree()
		{
			using (new FormHost()) {
				var form = FormHost.Open();
				var account = new GungHoAccount("alice");
				account.Password = "alice-pass";
				var combo = FormHost.Get<System.Windows.Forms.ComboBox>(form, "cmbGungHoID");
				// Items.Add returns the new index, so the account is added and selected in one
				// step.
				combo.SelectedIndex = combo.Items.Add(account);
				using (var timer = new System.Windows.Forms.Timer()) {
					// 中止 while the refresh waits for the site.
					timer.Interval = 1;
					timer.Tick += (sender, e) => {
						timer.Stop();
						// Pressed during the refresh, 終了 is expected to stop the request rather
						// than close the form, as the second click below shows.
						FormHost.Call(form, "btnExit_Click", null, EventArgs.Empty);
					};
					timer.Start();
					FormHost.Call(form, "menuRefreshPoints_Click", null, EventArgs.Empty);
				}

				// No longer busy: 終了 closes the window.
				FormHost.Call(form, "btnExit_Click", null, EventArgs.Empty);
				// The second exit click closes the form, which shows the aborted refresh cleared
				// the busy state.
				Assert.False(form.Visible);
				FormHost.Close(form);
			}
		}

		[Fact]
		public void LaunchHandsTheClientTheOneTimePassword()
		{
			using (var folder = new TestFolder()) {
				// true turns on single sign-on in the install, so Launch gets a one-time password
				// from the site instead of passing the account password.
				folder.MakeInstall(m_port, true);
				folder.UseAsInstallDir();
				// Initialized again after the install folder changed, so LaunchData reads this
				// folder's launch.dat.
				LaunchData.Initialize();
				try {
					LoginManager.Instance.Launch("alice", "alice-pass", "alice01", LaunchingMode.DirectForced);
				} finally {
					// Kills any client Launch started, even when it throws, so no process outlives
					// the test.
					EcoProcess client = EcoProcess.FindRunning();
					if (client != null)
						client.Kill();
				}

				// The token is taken from the site's log and must be exactly the -p: value in the
				// client's command line.
				string token = Regex.Match(m_siteLog.ToString(), @"one-time password alice01 (\w+)").Groups[1].Value;
				Assert.NotEqual("", token);
				Assert.Equal("eco.exe /launch -u:alice01 -p:" + token + "\n", File.ReadAllText(Path.Combine(folder.Path, "stub.log")));
			}
		}

		[Fact]
		public void RefusedLaunchesThrowAndStartNothing()
		{
			using (var folder = new TestFolder()) {
				folder.MakeInstall(m_port, false);
				folder.UseAsInstallDir();
				LaunchData.Initialize();

				// An attraction ID the account doesn't own and a locked ID throw different
				// exceptions.
				Assert.Throws<AttrancionIDNotFoundException>(() =>
					LoginManager.Instance.Launch("alice", "alice-pass", "bob01", LaunchingMode.LauncherExecute));
				Assert.Throws<IDLockException>(() =>
					LoginManager.Instance.Launch("carol", "carol-pass", "carol01", LaunchingMode.LauncherExecute));
				// No stub.log shows that neither refused launch started a process.
				Assert.False(File.Exists(Path.Combine(folder.Path, "stub.log")));
			}
		}
	}
}
