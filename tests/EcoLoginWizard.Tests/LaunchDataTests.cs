/*
 * Checks how LaunchData reads launch.dat from the install folder: values up to the first line that
 * is not a key/value pair, a patch URL built from host, port and path, and a missing file
 * surfacing at the getters.
 */
using EcoLibrary;
using Xunit;

namespace EcoLoginWizard.Tests
{
	public class LaunchDataTests
	{
		[Fact]
		public void ReadsUntilBrokenLineAndNormalisesPathAndPort()
		{
			using (var folder = new TestFolder()) {
				folder.UseAsInstallDir();
				folder.WriteLaunchData(
					"# comment",
					"LAUNCH_SINGLESIGNON_ENABLE,\"1\"",
					"LAUNCH_SINGLESIGNON_URL,\"https://sso.example/front/member/sso.aspx\"",
					"LAUNCH_UPINFO_DL_URL,\"127.0.0.1\"",
					"LAUNCH_PATCHDATA_DL_PORT,\"8080\"",
					"LAUNCH_PATCHDATA_DL_PATH,\"patch\"",
					"not a pair",
					"LAUNCH_SINGLESIGNON_ENABLE,\"0\"");
				LaunchData.Initialize();

				// True shows reading stopped at "not a pair": the later ENABLE line with "0" was
				// never applied.
				Assert.True(LaunchData.SingleSignOnEnabled);
				Assert.Equal("https://sso.example/front/member/sso.aspx", LaunchData.SingleSignOnUrl);
				// Host, port 8080 and path "patch" combine into one URL: scheme added, port joined
				// with a colon, econew.ver appended.
				Assert.Equal("http://127.0.0.1:8080/patch/econew.ver", LaunchData.LatestVersionUrl);
			}
		}

		[Fact]
		public void MissingFileMakesGettersThrow()
		{
			using (var folder = new TestFolder()) {
				folder.UseAsInstallDir();
				LaunchData.Initialize();

				// Initialize with no launch.dat does not throw; the failure shows up only when a
				// getter is read.
				Assert.Throws<ClientNotFoundException>(() => LaunchData.SingleSignOnEnabled);
			}
		}
	}
}
