/*
 * Checks that Client.BackupUserData copies the install folder's ini files and its config, chat and
 * data/scrshot folders into a backup folder. It also checks that RestoreUserData then makes the
 * install folder match the backup again.
 */
using System;
using System.IO;
using EcoLibrary;
using Xunit;

namespace EcoLoginWizard.Tests
{
	public class UserDataTests
	{
		[Fact]
		public void BackupAndRestoreMirrorTheUserData()
		{
			using (var install = new TestFolder())
			using (var backup = new TestFolder()) {
				install.UseAsInstallDir();
				install.Write("eco.ini", "ini");
				install.Write("ecownd.ini", "wnd");
				install.Write(Path.Combine("config", "user.txt"), "config");
				install.Write(Path.Combine("chat", "log.txt"), "chat");
				install.Write(Path.Combine("data", "scrshot", "shot.jpg"), "shot");

				Client.BackupUserData(backup.Path, Client.UserData.All);

				Assert.Equal("ini", File.ReadAllText(Path.Combine(backup.Path, "eco.ini")));
				Assert.Equal("wnd", File.ReadAllText(Path.Combine(backup.Path, "ecownd.ini")));
				Assert.Equal("config", File.ReadAllText(Path.Combine(backup.Path, "config", "user.txt")));
				Assert.Equal("chat", File.ReadAllText(Path.Combine(backup.Path, "chat", "log.txt")));
				// data/scrshot lands at the backup's top level as scrshot, not under data.
				Assert.Equal("shot", File.ReadAllText(Path.Combine(backup.Path, "scrshot", "shot.jpg")));

				// Another account's session changes the install folder; restoring brings the backup back.
				string ini = backup.Write("eco.ini", "restored");
				// Backdated an hour, the backup's eco.ini is older than the install's, so
				// restoring it shows the restore copies without comparing dates.
				File.SetLastWriteTime(ini, DateTime.Now.AddHours(-1));
				install.Write(Path.Combine("config", "other.txt"), "other");
				File.Delete(Path.Combine(install.Path, "data", "scrshot", "shot.jpg"));

				Client.RestoreUserData(backup.Path, Client.UserData.All);

				Assert.Equal("restored", File.ReadAllText(Path.Combine(install.Path, "eco.ini")));
				// other.txt, present only in the install, is removed while user.txt stays, so the
				// restore mirrors the backup rather than merging into it.
				Assert.False(File.Exists(Path.Combine(install.Path, "config", "other.txt")));
				Assert.True(File.Exists(Path.Combine(install.Path, "config", "user.txt")));
				// The deleted screenshot comes back from the backup's scrshot into data/scrshot.
				Assert.Equal("shot", File.ReadAllText(Path.Combine(install.Path, "data", "scrshot", "shot.jpg")));
			}
		}
	}
}
