/*
 * Checks that Client starts the game client directly or through the launcher, raises its started
 * and terminated events, and leaves the expected command lines in stub.log in the install folder.
 * It also checks that a LauncherInitializing handler which cancels stops both starts. Each test
 * hooks Client's static events and unhooks them in finally, because static handlers outlive the
 * test and would otherwise answer later tests' launches.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using EcoLibrary;
using Xunit;

namespace EcoLoginWizard.Tests
{
	public class ClientTests
	{
		/// <summary>
		/// Returns an empty string while the log does not exist yet, so callers can poll its length
		/// without handling a missing file.
		/// </summary>
		private static string ReadLog(TestFolder folder)
		{
			string path = Path.Combine(folder.Path, "stub.log");
			return File.Exists(path) ? File.ReadAllText(path) : "";
		}

		/// <summary>
		/// Polls up to 500 times at 20 ms, about ten seconds in all, and returns quietly on
		/// timeout; the assertion after each wait is what fails if the condition never came true.
		/// </summary>
		private static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 500 && ! condition(); i++) {
				Thread.Sleep(20);
			}
		}

		[Fact]
		public void ExecClientStartsTheClientAndReportsItsEnd()
		{
			using (var folder = new TestFolder()) {
				folder.MakeInstall(8780, false);
				folder.UseAsInstallDir();
				int started = 0;
				// The end of the client comes after ExecClient has returned, so it is signalled
				// through an event the test can wait on with a timeout.
				var terminated = new ManualResetEvent(false);
				EventHandler onStarted = (sender, e) => started++;
				EventHandler onTerminated = (sender, e) => terminated.Set();
				Client.ClientStarted += onStarted;
				Client.ClientTerminated += onTerminated;
				try {
					EcoProcess client = Client.ExecClient("atr1", "secret");
					// ClientStarted must already have fired exactly once when ExecClient returns.
					Assert.Equal(1, started);
					// The log is written by the started process, so it may still be empty right
					// after ExecClient returns.
					WaitFor(() => ReadLog(folder).Length > 0);
					Assert.Equal("eco.exe /launch -u:atr1 -p:secret\n", ReadLog(folder));

					EcoProcess running = EcoProcess.FindRunning();
					Assert.Equal(EcoProcessType.Client, running.Type);
					// FindRunning must find the very process ExecClient returned, compared by
					// process ID.
					Assert.Equal(client.Process.Id, running.Process.Id);

					// Killing the client must raise ClientTerminated within five seconds, after
					// which nothing is found running and chat/login.log holds the login ID.
					client.Kill();
					Assert.True(terminated.WaitOne(5000));
					Assert.Null(EcoProcess.FindRunning());
					Assert.Contains("atr1", File.ReadAllText(Path.Combine(folder.Path, "chat", "login.log")));
				} finally {
					Client.ClientStarted -= onStarted;
					Client.ClientTerminated -= onTerminated;
				}
			}
		}

		[Fact]
		public void ExecLauncherRunsTheClientAndEndsAfterIt()
		{
			using (var folder = new TestFolder()) {
				folder.MakeInstall(8780, false);
				folder.UseAsInstallDir();
				int started = 0;
				var terminated = new ManualResetEvent(false);
				EventHandler onStarted = (sender, e) => started++;
				EventHandler onTerminated = (sender, e) => terminated.Set();
				Client.LauncherStarted += onStarted;
				Client.LauncherTerminated += onTerminated;
				// Set before ExecLauncher so the started processes inherit it; with 2 the launcher
				// is still found running just after the start and must still end within the
				// 10-second wait below.
				Environment.SetEnvironmentVariable("ECO_STUB_SECONDS", "2");
				try {
					EcoProcess launcher = Client.ExecLauncher("atr2", "pw");
					Assert.Equal(1, started);
					Assert.Equal(EcoProcessType.Launcher, launcher.Type);
					Assert.NotNull(EcoProcess.FindRunning());
					// Both lines end in a newline, so the log splits into more than two parts only
					// once both are in: "a\nb\n" splits into three.
					WaitFor(() => ReadLog(folder).Split('\n').Length > 2);
					Assert.Equal("eco_launch.exe -w -u:atr2 -p:pw\neco.exe /launch -u:atr2 -p:pw\n", ReadLog(folder));

					Assert.True(terminated.WaitOne(10000));
					Assert.Null(EcoProcess.FindRunning());
				} finally {
					// Cleared in finally so a failing assert doesn't leave the delay set for later
					// tests.
					Environment.SetEnvironmentVariable("ECO_STUB_SECONDS", null);
					Client.LauncherStarted -= onStarted;
					Client.LauncherTerminated -= onTerminated;
				}
			}
		}

		[Fact]
		public void CancelledInitializingStartsNothing()
		{
			using (var folder = new TestFolder()) {
				folder.MakeInstall(8780, false);
				folder.UseAsInstallDir();
				CancelEventHandler cancel = (sender, e) => e.Cancel = true;
				Client.LauncherInitializing += cancel;
				try {
					// Both starts must return null when the handler cancels, so the one
					// LauncherInitializing event guards ExecClient as well as ExecLauncher.
					Assert.Null(Client.ExecLauncher("atr3", "pw"));
					Assert.Null(Client.ExecClient("atr3", "pw"));
					// The pause gives any process that had been started time to write its log
					// before the empty log is checked.
					Thread.Sleep(200);
					Assert.Equal("", ReadLog(folder));
					Assert.Null(EcoProcess.FindRunning());
				} finally {
					Client.LauncherInitializing -= cancel;
				}
			}
		}
	}
}
