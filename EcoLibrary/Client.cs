/*
 * Finds the ECO client's install folder, starts its launcher or client with login arguments,
 * compares the installed version number with the published one, and copies user data between the
 * install folder and a backup folder. Every path property goes through InstallDir. InstallDir
 * returns a forced folder if one is set, else the folder saved in settings if it still holds both
 * executables, else a folder found in the Windows Installer registry or picked in a file dialog,
 * which it then saves. The launch methods raise the static events around each process's lifetime,
 * and LauncherInitializing can cancel a launch. Backup and restore share XCopy and a mirroring
 * XCopyDirectory, so restoring a folder also deletes install-side entries that the backup lacks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

namespace EcoLibrary
{
	using System.Security.Principal;

	/// <summary>
	/// ECO クライアントを解析・操作するクラスを提供します。
	/// </summary>
	public static class Client
	{
		/// <summary>
		/// ランチャーが起動する直前に発生するイベントを定義します。
		/// </summary>
		public static event CancelEventHandler LauncherInitializing;
		/// <summary>
		/// ランチャーが起動したときに発生するイベントを定義します。
		/// </summary>
		public static event EventHandler LauncherStarted;
		/// <summary>
		/// ランチャーが終了したときに発生するイベントを定義します。
		/// </summary>
		public static event EventHandler LauncherTerminated;
		/// <summary>
		/// クライアントが起動したときに発生するイベントを定義します。
		/// </summary>
		public static event EventHandler ClientStarted;
		/// <summary>
		/// クライアントが終了したときに発生するイベントを定義します。
		/// </summary>
		public static event EventHandler ClientTerminated;

		/// <summary>
		/// 強制的にクライアントがインストールされたフォルダを設定・取得します。
		/// 
		/// このプロパティを通じて存在しないフォルダを設定するとランチャー、又はクライアントを実行しようとしたときに例外が発生します。
		/// </summary>
		public static string InstallDir
		{
			// Lookup order is forced folder, then saved setting, then registry, then dialog; the
			// last two run only when the saved folder no longer holds both executables.
			get
			{
				// A forced folder is returned without checks, so it needs its own trailing
				// backslash because the path properties append file names directly.
				if (_forceInstallDir != null) {
					return _forceInstallDir;
				}

				string ecoDir = Properties.Settings.Default.EcoDir;
				if (IsValidEcoDir(ecoDir)) {
					return ecoDir;
				}

				ecoDir = FindEcoDir();
				if (ecoDir == null) {
					// Reached when the registry has no matching product and the user cancels the
					// dialog.
					throw new ClientNotFoundException();
				}
				// A found folder such as "...\ECO" becomes "...\ECO\", so InstallDir + "eco.exe"
				// gives "...\ECO\eco.exe".
				if (ecoDir[ecoDir.Length - 1] != '\\') {
					ecoDir += '\\';
				}

				// Saving the result lets later calls take the settings branch without scanning the
				// registry or showing the dialog again.
				Properties.Settings.Default.EcoDir = ecoDir;
				Properties.Settings.Default.Save();

				return ecoDir;
			}
			set
			{
				// Setting null restores the normal lookup.
				_forceInstallDir = value;
			}
		}
		/// <summary>
		/// クライアント（eco.exe）の絶対パスを取得します。
		/// </summary>
		public static string ClientExePath
		{
			get
			{
				return Client.InstallDir + "eco.exe";
			}
		}
		/// <summary>
		/// ランチャー（eco_launch.exe）の絶対パスを取得します。
		/// </summary>
		public static string LauncherPath
		{
			get
			{
				return Client.InstallDir + "eco_launch.exe";
			}
		}
		/// <summary>
		/// 起動情報が記載されているファイル（launch.dat）の絶対パスを取得します。
		/// </summary>
		public static string LaunchDataPath
		{
			get
			{
				return Client.InstallDir + "launch.dat";
			}
		}
		/// <summary>
		/// クライアントのバージョン情報を含むファイル（eco.ver）から現在のバージョンを取得します。
		/// </summary>
		public static int? CurrentVersion
		{
			get
			{
				// InstallDir is evaluated outside the try, so ClientNotFoundException still
				// reaches the caller; only read and parse failures become null.
				string path = Client.InstallDir + "eco.ver";
				try {
					using (StreamReader reader = new StreamReader(path, Encoding.ASCII)) {
						return ReadVersion(reader);
					}
				} catch {
					return null;
				}
			}
		}
		/// <summary>
		/// launch_H20.dat から最新のバージョン情報を取得します。
		/// 
		/// インターネット接続できないとき、又は取得に失敗したときは null を参照します。
		/// </summary>
		public static int? LatestVersion
		{
			get
			{
				try {
					string url = LaunchData.LatestVersionUrl;
					// Only WebException is caught, so other failures from the request propagate.
					WebRequest req = WebRequest.Create(url);
					WebResponse res = req.GetResponse();
					if (res == null) {
						return null;
					}
					using (Stream stream = res.GetResponseStream()) {
						using (StreamReader reader = new StreamReader(stream)) {
							return ReadVersion(reader);
						}
					}
				} catch (WebException) {
					return null;
				}
			}
		}
		/// <summary>
		/// 最新のバージョンに更新する必要があるかどうかを取得します。
		/// 
		/// 現在のバージョンと最新のバージョンに相違があるとき true を参照し、
		/// バージョン情報の取得に失敗したときは null を参照します。
		/// </summary>
		public static bool? HasLaterVersion
		{
			get
			{
				// The local version is read first, so no network request is made when it is
				// unreadable.
				int? current = CurrentVersion;
				if (current == null) {
					return null;
				}
				int? latest = LatestVersion;
				if (latest == null) {
					return null;
				}

				// Only an older local number counts; for example, current 100 and latest 101 give
				// true, while 101 and 100 give false, as do equal numbers.
				return (current.Value < latest.Value);
			}
		}

		private static string _forceInstallDir = null;

		/// <summary>
		/// 指定された ECO クライアントのインストールフォルダが有効かどうかを調べます。
		/// </summary>
		/// <param name="path">ECO クライアントのインストールフォルダを指定します。</param>
		/// <returns>指定されたインストールフォルダが有効なとき true、それ以外のとき false を参照します。</returns>
		public static bool IsValidEcoDir(string path)
		{
			// A null or missing folder fails at the first test, because Directory.Exists returns
			// false for it.
			return (
				// フォルダが存在する
				Directory.Exists(path)
				// クライアントが存在する
				&& File.Exists(path + @"\eco.exe")
				// ランチャーが存在する
				&& File.Exists(path + @"\eco_launch.exe")
			);
		}
		/// <summary>
		/// 指定されたユーザーのランチャーの起動を試みます。
		/// </summary>
		/// <param name="attrid">起動するユーザーの ATTRID を指定します。</param>
		/// <param name="pass">起動するユーザーのパスワードを指定します。</param>
		/// <exception cref="ClientNotFoundException">クライアントが見つからない場合にスローされます。</exception>
		/// <returns>起動に成功したときはクライアントのプロセスを、起動に失敗したときは null を参照します。</returns>
		public static EcoProcess ExecLauncher(string attrid, string pass)
		{
			// A subscriber that sets Cancel stops the launch before any process is created.
			if (! OnLauncherInitializing()) {
				return null;
			}
			// The ATTRID and password are passed to the launcher as command-line switches.
			string arg = "-w -u:" + attrid + " -p:" + pass;
			EcoProcess launcher = new EcoProcess(Shell.CreateProcess(Client.LauncherPath, arg), EcoProcessType.Launcher);
			// LauncherStarted fires as soon as the process object exists, before any exit handler
			// is attached.
			OnLauncherStarted();
			// Process.Exited is raised only when EnableRaisingEvents is true, so without this line
			// LauncherTerminated would never fire.
			launcher.Process.EnableRaisingEvents = true;
			OnceEvent.Add(launcher.Process, "Exited", (sender, e) => OnLauncherTerminated());
			return launcher;
		}
		/// <summary>
		/// 指定されたユーザーのランチャー経由でなく、クライアントへ直接ログインを試みます。
		/// </summary>
		/// <param name="attrid">起動するユーザーの ATTRID を指定します。</param>
		/// <param name="pass">起動するユーザーのパスワードを指定します。</param>
		/// <exception cref="ClientNotFoundException">クライアントが見つからない場合にスローされます。</exception>
		/// <returns>起動に成功したときはクライアントのプロセスを、起動に失敗したときは null を参照します。</returns>
		public static EcoProcess ExecClient(string attrid, string pass)
		{
			// Direct client starts are cancelled through the same LauncherInitializing event as
			// launcher starts.
			if (! OnLauncherInitializing()) {
				return null;
			}
			string arg = "/launch -u:" + attrid + " -p:" + pass;
			EcoProcess client = new EcoProcess(Shell.CreateProcess(Client.ClientExePath, arg), EcoProcessType.Client);
			// Reports through ClientStarted and ClientTerminated instead of the launcher events.
			OnClientStarted();
			client.Process.EnableRaisingEvents = true;
			OnceEvent.Add(client.Process, "Exited", (sender, e) => OnClientTerminated());
			return client;
		}

		/// <summary>
		/// ユーザーのデータをバックアップします。
		/// </summary>
		/// <param name="backupPath">バックアップを行うフォルダのパスを指定します。フォルダの末尾に '\' はつけません。</param>
		/// <param name="backupData">バックアップするデータを指定します。</param>
		public static void BackupUserData(string backupPath, UserData backupData)
		{
			// InstallDir may show the dialog or throw before anything is copied; CreateDirectory
			// also creates missing parent folders and accepts an existing one.
			DirectoryInfo dirSource = new DirectoryInfo(Client.InstallDir);
			DirectoryInfo dirDest = Directory.CreateDirectory(backupPath);

			// Each item has its own try, so a failed copy is skipped silently and the rest of the
			// selected items are still copied.
			if ((backupData & UserData.EcoIni) != 0) {
				try {
					XCopy(dirSource.FullName + @"\eco.ini", dirDest.FullName + @"\eco.ini");
				} catch {
					;
				}
			}
			if ((backupData & UserData.EcoWndIni) != 0) {
				try {
					XCopy(dirSource.FullName + @"\ecownd.ini", dirDest.FullName + @"\ecownd.ini");
				} catch {
					;
				}
			}
			if ((backupData & UserData.Config) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\config", dirDest.FullName + @"\config");
				} catch {
					;
				}
			}
			if ((backupData & UserData.Logs) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\chat", dirDest.FullName + @"\chat");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\chat2", dirDest.FullName + @"\chat2");
				} catch {
					;
				}
			}
			if ((backupData & UserData.Mails) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_1", dirDest.FullName + @"\mail_1");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_2", dirDest.FullName + @"\mail_2");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_3", dirDest.FullName + @"\mail_3");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_4", dirDest.FullName + @"\mail_4");
				} catch {
					;
				}
			}
			// Screenshots live under data\scrshot in the install folder but are stored as scrshot
			// at the backup root; RestoreUserData reverses this mapping.
			if ((backupData & UserData.Scrshots) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\data\scrshot", dirDest.FullName + @"\scrshot");
				} catch {
					;
				}
			}
		}
		/// <summary>
		/// ユーザーのデータをバックアップから読み込んで復元します。
		/// </summary>
		/// <param name="backupPath">バックアップが格納されているフォルダのパスを指定します。フォルダの末尾に '\' はつけません。</param>
		/// <param name="backupData">バックアップするデータを指定します。</param>
		public static void RestoreUserData(string backupPath, UserData backupData)
		{
			// Paths mirror BackupUserData, so a backup made there restores to the same places.
			DirectoryInfo dirSource = new DirectoryInfo(backupPath);
			// The install folder is not created here; it must already exist.
			DirectoryInfo dirDest = new DirectoryInfo(Client.InstallDir);

			if ((backupData & UserData.EcoIni) != 0) {
				try {
					XCopy(dirSource.FullName + @"\eco.ini", dirDest.FullName + @"\eco.ini");
				} catch {
					;
				}
			}
			if ((backupData & UserData.EcoWndIni) != 0) {
				try {
					XCopy(dirSource.FullName + @"\ecownd.ini", dirDest.FullName + @"\ecownd.ini");
				} catch {
					;
				}
			}
			// Restoring a folder mirrors it, so files and subfolders in the install folder that
			// the backup lacks are deleted; if the backup folder is missing, the install folder is
			// left untouched.
			if ((backupData & UserData.Config) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\config", dirDest.FullName + @"\config");
				} catch {
					;
				}
			}
			if ((backupData & UserData.Logs) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\chat", dirDest.FullName + @"\chat");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\chat2", dirDest.FullName + @"\chat2");
				} catch {
					;
				}
			}
			if ((backupData & UserData.Mails) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_1", dirDest.FullName + @"\mail_1");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_2", dirDest.FullName + @"\mail_2");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_3", dirDest.FullName + @"\mail_3");
				} catch {
					;
				}
				try {
					XCopyDirectory(dirSource.FullName + @"\mail_4", dirDest.FullName + @"\mail_4");
				} catch {
					;
				}
			}
			// Copies from the backup's scrshot folder back into data\scrshot.
			if ((backupData & UserData.Scrshots) != 0) {
				try {
					XCopyDirectory(dirSource.FullName + @"\scrshot", dirDest.FullName + @"\data\scrshot");
				} catch {
					;
				}
			}
		}
		
		/// <summary>
		/// バックアップ可能なデータを指定します。
		/// </summary>
		[Flags]
		public enum UserData : uint
		{
			/// <summary>
			/// ゲーム設定情報が記録された eco.ini を指定します。
			/// </summary>
			EcoIni = 1u << 0,
			/// <summary>
			/// ユーザーインターフェース設定情報が記録された ecownd.ini を指定します。
			/// </summary>
			EcoWndIni = 1u << 1,
			/// <summary>
			/// config に格納されたユーザーごとの設定情報や、ゲーム内での採取データ・釣りデータが含まれます。
			/// </summary>
			Config = 1u << 2,
			/// <summary>
			/// ログデータが含まれます。
			/// </summary>
			Logs = 1u << 3,
			/// <summary>
			/// ゲーム内メールが含まれます。
			/// </summary>
			Mails = 1u << 4,
			/// <summary>
			/// スクリーンショットが含まれます。
			/// </summary>
			Scrshots = 1u << 5,
			/// <summary>
			/// バックアップ可能なすべてのデータを含みます。
			/// </summary>
			All = 0xFFFFFFFF,
		}

		private static bool FileSystemExists(string path)
		{
			return (File.Exists(path) || Directory.Exists(path));
		}
		/// <summary>
		/// The registry is tried first; the dialog appears only when the registry finds no valid
		/// folder.
		/// </summary>
		private static string FindEcoDir()
		{
			string installedEcoDir = GetInstalledEcoDir();
			if (installedEcoDir != null) {
				return installedEcoDir;
			}

			return SelectEcoDir();
		}
		/// <summary>
		/// Shows a modal dialog, so InstallDir can open UI when it is read; a cancel returns null.
		/// </summary>
		private static string SelectEcoDir()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.AddExtension = true;
			dialog.AutoUpgradeEnabled = true;
			dialog.CheckFileExists = true;
			dialog.DefaultExt = "exe";
			dialog.FileName = "eco.exe";
			dialog.Filter = "ECO(eco.exe)|eco.exe";
			dialog.InitialDirectory = Properties.Settings.Default.EcoDir;
			dialog.Multiselect = false;
			dialog.RestoreDirectory = true;
			dialog.ShowReadOnly = false;
			dialog.Title = "ECO のインストールフォルダを探す";
			if (dialog.ShowDialog() != DialogResult.OK) {
				return null;
			}

			// Returns the folder without a trailing backslash; InstallDir appends one.
			return Path.GetDirectoryName(dialog.FileName);
		}
		/// <summary>
		/// Searches each Windows Installer UserData entry under HKLM, its Products keys, and each
		/// product's InstallProperties for a matching DisplayName.
		/// </summary>
		private static string GetInstalledEcoDir()
		{
			using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData")) {
				if (hklm == null) {
					return null;
				}
				foreach (string dataKey in hklm.GetSubKeyNames()) {
					using (RegistryKey products = hklm.OpenSubKey(dataKey + @"\Products")) {
						if (products == null) {
							continue;
						}
						foreach (string key in products.GetSubKeyNames()) {
							using (RegistryKey props = products.OpenSubKey(key + @"\InstallProperties")) {
								if (props == null || props.GetValue("DisplayName") == null) {
									continue;
								}
								// The DisplayName must equal this product name exactly, or the
								// entry is skipped.
								if (props.GetValue("DisplayName").ToString() != "エミル・クロニクル・オンライン") {
									continue;
								}
								// A matching entry whose InstallLocation is missing or fails
								// IsValidEcoDir does not stop the search; the first valid one
								// wins.
								string path = props.GetValue("InstallLocation") as string;
								if (IsValidEcoDir(path)) {
									return path;
								}
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Reads only the first line; an empty stream makes ReadLine return null, and TryParse then
		/// fails, so null is returned.
		/// </summary>
		private static int? ReadVersion(StreamReader reader)
		{
			int ver;
			if (! int.TryParse(reader.ReadLine(), out ver)) {
				return null;
			}
			return ver;
		}

		/// <summary>
		/// Copies one file, overwriting the destination; a missing source is silently ignored.
		/// </summary>
		private static void XCopy(string sourceFileName, string destFileName)
		{
			if (! File.Exists(sourceFileName)) {
				return;
			}
			
			// A destination with the same last-write time as the source counts as up to date and
			// is not copied; sizes and contents are not compared.
			if (File.Exists(destFileName)) {
				FileInfo src = new FileInfo(sourceFileName);
				FileInfo dst = new FileInfo(destFileName);

				if (src.LastWriteTime == dst.LastWriteTime) {
					return;
				}
			}

			File.Copy(sourceFileName, destFileName, true);
		}
		/// <summary>
		/// If the source folder is missing, this returns before the destination is created or
		/// changed.
		/// </summary>
		private static void XCopyDirectory(string sourcePath, string destPath)
		{
			if (! Directory.Exists(sourcePath)) {
				return;
			}

			DirectoryInfo dirSource = new DirectoryInfo(sourcePath);
			DirectoryInfo dirDest = Directory.CreateDirectory(destPath);

			XCopyDirectory(dirSource, dirDest);
		}
		/// <summary>
		/// Makes dst mirror src recursively: it deletes extra entries, copies files through XCopy
		/// and recurses into subfolders.
		/// </summary>
		private static void XCopyDirectory(DirectoryInfo src, DirectoryInfo dst)
		{
			// If the source has vanished, dst is emptied but not deleted.
			if (! src.Exists) {
				foreach (DirectoryInfo dir in dst.GetDirectories()) {
					dir.Delete(true);
				}
				foreach (FileInfo file in dst.GetFiles()) {
					file.Delete();
				}
				return;
			}

			FileInfo[] srcFiles = src.GetFiles();
			DirectoryInfo[] srcDirs = src.GetDirectories();
			// Names are lowercased and sorted so BinarySearch can match them case-insensitively,
			// the way Windows file names compare.
			string[] srcFileNames = Array.ConvertAll(srcFiles, file => file.Name.ToLower());
			Array.Sort(srcFileNames);

			// 元ファイルにないファイルを削除
			foreach (FileInfo file in dst.GetFiles()) {
				// Stale files are deleted before copying; a name found in the sorted list gives an
				// index of 0 or more and is kept.
				if (Array.BinarySearch(srcFileNames, file.Name.ToLower()) < 0) {
					file.Delete();
				}
			}

			// ファイルをコピー
			foreach (FileInfo file in srcFiles) {
				// The destination path keeps the source file's original casing.
				XCopy(file.FullName, dst.FullName + @"\" + file.Name);
			}

			string[] srcDirNames = Array.ConvertAll(srcDirs, dir => dir.Name.ToLower());
			Array.Sort(srcDirNames);

			// 元ディレクトリにないディレクトリを削除
			foreach (DirectoryInfo dir in dst.GetDirectories()) {
				// Extra subfolders are deleted with all their contents.
				if (Array.BinarySearch(srcDirNames, dir.Name.ToLower()) < 0) {
					dir.Delete(true);
				}
			}

			// Each subfolder is copied inside its own try, so a failure skips only that subtree.
			foreach (DirectoryInfo dirSource in srcDirs) {
				try {
					DirectoryInfo dirDest = Directory.CreateDirectory(dst.FullName + @"\" + dirSource.Name);
					XCopyDirectory(dirSource, dirDest);
				} catch { ;}
			}
		}
		
		/// <summary>
		/// Returns true unless a subscriber cancels; all handlers share one args object, so a later
		/// handler sees and can overwrite an earlier handler's Cancel value.
		/// </summary>
		private static bool OnLauncherInitializing()
		{
			CancelEventArgs args = new CancelEventArgs();	// { Cancel = false }
			if (LauncherInitializing != null) {
				LauncherInitializing(null, args);
			}
			return (! args.Cancel);
		}
		private static void OnLauncherStarted()
		{
			if (LauncherStarted != null) {
				// Events are static, so they are raised with a null sender.
				LauncherStarted(null, EventArgs.Empty);
			}
		}
		private static void OnLauncherTerminated()
		{
			if (LauncherTerminated != null) {
				LauncherTerminated(null, EventArgs.Empty);
			}
		}
		private static void OnClientStarted()
		{
			if (ClientStarted != null) {
				ClientStarted(null, EventArgs.Empty);
			}
		}
		private static void OnClientTerminated()
		{
			if (ClientTerminated != null) {
				ClientTerminated(null, EventArgs.Empty);
			}
		}
	}
}
