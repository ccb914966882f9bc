using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using EcoLibrary;
using Xunit;

// Every test shares Client.InstallDir, LaunchData and the settings, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EcoLoginWizard.Tests
{
	/// <summary>A temporary folder, removed on Dispose.</summary>
	internal sealed class TestFolder : IDisposable
	{
		public TestFolder()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ecotest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
		}

		public string Path { get; private set; }

		public string Write(string name, string text)
		{
			string path = System.IO.Path.Combine(Path, name);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>Writes launch.dat as the launcher stores it: UTF-16 with every byte inverted.</summary>
		public void WriteLaunchData(params string[] lines)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(string.Join("\r\n", lines) + "\r\n");
			for (int i = 0; i < bytes.Length; i++) {
				bytes[i] = (byte)~bytes[i];
			}
			File.WriteAllBytes(System.IO.Path.Combine(Path, "launch.dat"), bytes);
		}

		/// <summary>Lays out the stand-in install folder here with stubs/eco/make-install.sh.</summary>
		public void MakeInstall(int sitePort, bool singleSignOn)
		{
			var info = new ProcessStartInfo("bash", string.Format("stubs/eco/make-install.sh \"{0}\" {1} {2}", Path, sitePort, singleSignOn ? 1 : 0));
			info.WorkingDirectory = RepositoryRoot();
			info.UseShellExecute = false;
			using (var process = Process.Start(info)) {
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
			}
		}

		/// <summary>The checkout this file was built from (the tests run from a copy of their assembly).</summary>
		public static string RepositoryRoot([CallerFilePath] string source = "")
		{
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(source), "..", ".."));
		}

		/// <summary>Makes this folder the install folder, as the program stores it (with a trailing backslash).</summary>
		public void UseAsInstallDir()
		{
			Client.InstallDir = Path + @"\";
		}

		public void Dispose()
		{
			try {
				Directory.Delete(Path, true);
			} catch (IOException) {
			}
		}
	}
}
