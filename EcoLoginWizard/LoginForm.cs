/*
 * Main window of a launcher that signs in with a saved account ID and password, lists the
 * attraction IDs under that account, and starts the game client for the chosen ID through
 * LoginManager. Accounts are read from idlist.txt into cmbGungHoID during construction and written
 * back on FormClosed, while the other options round-trip through Properties.Settings. A launch
 * sets m_currentAttrId, and the Client events raised around the launcher and client processes then
 * restore and save per-ID user data, run the user's command lines, keep the system awake and
 * install a key hook, clearing m_currentAttrId when the run ends. _isBusy marks a pending
 * LoginManager request, so the exit button cancels that request instead of closing. Closing is put
 * off, with the window hidden, until a running client process exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EcoLibrary;

namespace EcoLoginWizard
{
    /// <summary>
    /// Client event handlers are attached once in the constructor and marshal themselves onto the
    /// UI thread, so every field below is only touched from that thread.
    /// </summary>
    internal class LoginForm : Form
    {
        /// <summary>
        /// Used only to open the ID combo box's drop-down list on a plain click.
        /// </summary>
        [DllImport("user32")]
        private static extern uint SendMessage(IntPtr handle, uint msg, uint wParam, IntPtr lParam);

        [DllImport("user32")]
        private static extern bool WaitMessage();

        /// <summary>
        /// Combo box message that shows or hides the drop-down list; wParam 1 shows it.
        /// </summary>
        private const uint CB_SHOWDROPDOWN = 0x0000014F;

        /// <summary>
        /// Attraction ID of the launch in progress; it works as a single-launch gate. Launch waits
        /// until it is empty, then sets it, and it is cleared by LauncherTerminated when no client
        /// is running, by ClientTerminated, or by any failure in btnLaunch_Click.
        /// </summary>
        private string m_currentAttrId;
        /// <summary>
        /// Set when the constructor's Load handler starts a launch from arguments; the form then
        /// stays hidden and closes itself once the client ends.
        /// </summary>
        private bool m_autoLaunching;

        private SysMenuItem _readmeMenu;

        /// <summary>
        /// True while a LoginManager request started from this form is pending; it turns btnExit
        /// into a cancel button and blocks the context-menu actions from starting a second request.
        /// </summary>
        private bool _isBusy = false;

        // 無効化するキーリスト
        private readonly List<Keys> _invalidatedKeys;
        /// <summary>
        /// One-shot timer that creates the key hook a second after the client starts; the hook it
        /// creates is kept in its Tag until TerminateHook disposes both.
        /// </summary>
        private Timer _hookTimer;
        /// <summary>
        /// Mirrors the last state given to SetThreadExecutionState; starts true because nothing has
        /// been requested yet.
        /// </summary>
        private bool _suspendable = true;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblGungHoID;
        private System.Windows.Forms.ComboBox cmbGungHoID;
        private System.Windows.Forms.Label lblPass;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.Label lblAttrList;
        private System.Windows.Forms.Button btnLaunch;
        /// <summary>
        /// Also serves as the form's CancelButton, and while _isBusy is set its caption is swapped
        /// so a click cancels the request.
        /// </summary>
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnSearchAttrID;
        /// <summary>
        /// Owner-drawn with ItemHeight 32 and item dragging enabled in InitializeComponent; its Tag
        /// holds the GungHoAccount whose attraction IDs it shows.
        /// </summary>
        private ListBoxEx lstAttrList;
        private System.Windows.Forms.CheckBox chkDirect;
        private System.Windows.Forms.CheckBox chkUpdate;
        /// <summary>
        /// Its ImageIndex records the advanced panel state: 0 collapsed, 1 expanded; the saved
        /// OpenAdvanced setting is derived from it.
        /// </summary>
        private System.Windows.Forms.Label lblOpenClose;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel pnlAdv;
        private System.Windows.Forms.TextBox txtCmdPreUpdate;
        private System.Windows.Forms.Label lblCmdPreUpdate;
        private System.Windows.Forms.TextBox txtCmdPostUpdate;
        private System.Windows.Forms.Label lblCmdPostUpdate;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox txtCmdPostExecute;
        private System.Windows.Forms.Label lblCmdPostExecute;
        private System.Windows.Forms.CheckBox chkCmdPreUpdate;
        private System.Windows.Forms.CheckBox chkCmdPostUpdate;
        /// <summary>
        /// AutoCheck is off, so chkBackup_Click alone sets Checked after the user confirms and the
        /// folder work succeeds.
        /// </summary>
        private System.Windows.Forms.CheckBox chkBackup;
        private System.Windows.Forms.ContextMenuStrip ctxAttrId;
        private System.Windows.Forms.ToolStripMenuItem menuOpenEcoDir;
        private System.Windows.Forms.ToolStripMenuItem menuOpenAttrDir;
        private System.Windows.Forms.Button btnSiteEco;
        private System.Windows.Forms.Button btnSiteAC;
        /// <summary>
        /// Its Items hold the menu built from wiki_sc.txt; a right click opens siteWikiEdit
        /// instead.
        /// </summary>
        private PushDownButton btnSiteWiki;
        private System.Windows.Forms.ContextMenuStrip siteWikiEdit;
        private System.Windows.Forms.ToolStripMenuItem menuRefreshWiki;
        private System.Windows.Forms.ToolStripMenuItem menuEditWikiSubMenu;
        private System.Windows.Forms.ToolStripSeparator menuSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuAliasSettingsMenu;
        private System.Windows.Forms.Label lblInvalidatingKey;
        private System.Windows.Forms.Button btnInvalidatingKey;
        private System.Windows.Forms.ToolStripSeparator menuSeparator0;
        private System.Windows.Forms.ToolStripMenuItem menuChargePoints;
        private System.Windows.Forms.ToolStripMenuItem menuRefreshPoints;

        /// <summary>
        /// Path is rebuilt on every access from the executing assembly's folder, so the account
        /// list lives beside the executable rather than in the working directory.
        /// </summary>
        private static string IDListFile
        {
            get
            {
                var d = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return d + @"\idlist.txt";
            }
        }

        /// <summary>
        /// Text file, next to the executable, that defines the wiki button's menu; ReadWikiItems
        /// reads it and menuEditWikiSubMenu_Click opens it for editing.
        /// </summary>
        private static string WikiShortcutFile
        {
            get
            {
                var d = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return d + @"\wiki_sc.txt";
            }
        }

        /// <summary>
        /// WM_QUERYENDSESSION is refused in WndProc while Suspendable is false.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x0218;
        private const int WM_QUERYENDSESSION = 0x0011;

        /// <summary>
        /// Flags for SetThreadExecutionState: ES_CONTINUOUS makes the request last until the next
        /// call, and ES_SYSTEM_REQUIRED keeps the system from sleeping.
        /// </summary>
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        /// <summary>
        /// Used by HookProc to find which process owns the foreground window.
        /// </summary>
        [DllImport("user32")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// Called only from the Suspendable setter.
        /// </summary>
        [DllImport("kernel32")]
        public static extern uint SetThreadExecutionState(uint esFlags);

        // Constructors
        public LoginForm(string ghid, string pass, string atid)
        {
            // InitializeComponent must run first because it creates the controls and subscribes
            // LoginForm_Load; the Load lambda added below is therefore invoked after
            // LoginForm_Load has restored the saved settings.
            InitializeComponent();
            _invalidatedKeys = new List<Keys>();

            // イベントハンドラの登録
            Client.LauncherInitializing += Client_LauncherInitializing;
            // These handlers may be raised off the UI thread; each one re-enters itself through
            // Invoke before touching controls.
            Client.LauncherStarted += Client_LauncherStarted;
            Client.LauncherTerminated += Client_LauncherTerminated;
            Client.ClientStarted += Client_ClientStarted;
            Client.ClientTerminated += Client_ClientTerminated;

            // Selecting the saved index here fires cmbGungHoID_SelectedIndexChanged, which fills
            // the password box and the attraction list before the form is shown.
            LoadGungHoIDs();
            LoadWikiItems();

            // Applies command-line style arguments. A known ID is selected, which loads its saved
            // password; a given password then overrides it. A password without an attraction ID
            // triggers a search; an attraction ID found in the list hides the form and launches at
            // once.
            Load += (sender, e) =>
            {
                if (!String.IsNullOrEmpty(ghid))
                {
                    var index = FindGungHoID(ghid);
                    if (0 <= index)
                        cmbGungHoID.SelectedIndex = index;
                    // Text is set even when the ID is not in the list, so btnSearchAttrID_Click
                    // can add it as a new account.
                    cmbGungHoID.Text = ghid;
                    if (!string.IsNullOrEmpty(pass))
                    {
                        txtPass.Text = pass;
                        if (String.IsNullOrEmpty(atid))
                            btnSearchAttrID_Click(btnSearchAttrID, EventArgs.Empty);
                    }
                    if (!String.IsNullOrEmpty(atid))
                    {
                        var index2 = FindAttractionID(atid);
                        if (0 <= index2)
                        {
                            lstAttrList.SelectedIndex = index2;
                            m_autoLaunching = true;
                            Visible = false;
                            btnLaunch_Click(btnLaunch, EventArgs.Empty);
                        }
                    }
                }
            };

            //Version
            var version = new Version(Application.ProductVersion);
            Text = String.Format("{0} {1}.{2}{3}", Text, version.Major, version.Minor, version.Build);

            //Readme
            var sysMenu = SysMenu.FromForm(this);
            // Adds an item to the window's system menu; WndProc hands messages to SysMenu.Dispatch
            // so its Click can fire.
            _readmeMenu = sysMenu.Append("&ReadMe を開く");
            _readmeMenu.Click += delegate
            {
                // The path goes through the command-line parser of ShellExecute, which treats an
                // unquoted path with spaces by trying each space-separated prefix as an existing
                // file.
                var path = Path.Combine(Application.StartupPath, "ReadMe.txt");
                try
                {
                    ShellExecute(path);
                }
                catch (InvalidOperationException)
                {
                    // ignore...
                }
                catch (Win32Exception)
                {
                    // ReadMe.txt がない、または開けないときも無視します。
                }
            };
        }

        // Methods
        private int FindGungHoID(string ghid)
        {
            // Linear search by exact, case-sensitive ID; returns the first match or -1. Every item
            // is assumed to be a GungHoAccount.
            for (int i = 0; i < cmbGungHoID.Items.Count; ++i)
            {
                if (((GungHoAccount)cmbGungHoID.Items[i]).ID == ghid)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Same search over the attraction list, comparing EcoAccount.ID; -1 when absent.
        /// </summary>
        private int FindAttractionID(string atid)
        {
            for (int i = 0; i < lstAttrList.Items.Count; ++i)
            {
                if (((EcoAccount)lstAttrList.Items[i]).ID == atid)
                    return i;
            }
            return -1;
        }

        #region フォームへデータをロードするメソッド

        /// <summary>
        /// Parses idlist.txt. The first meaningful line may be the selected index; then each
        /// "ID=protected password" line starts an account and following tab-indented lines add its
        /// attraction IDs. Any error, including a missing file, is swallowed, leaving whatever was
        /// read so far.
        /// </summary>
        private void LoadGungHoIDs()
        {
            cmbGungHoID.BeginUpdate();
            cmbGungHoID.Items.Clear();
            try
            {
                // Null until the first meaningful line is seen; -1 means that line was not a
                // number and no item gets selected.
                int? selectedIndex = null;
                GungHoAccount acc = null;

                using (StreamReader sr = new StreamReader(IDListFile))
                {

                    while (!sr.EndOfStream)
                    {
                        string s = sr.ReadLine();
                        if (String.IsNullOrEmpty(s))
                            continue;

                        // Blank lines were skipped above, so s[0] is always readable here.
                        switch (s[0])
                        {
                            case '#':
                                continue;

                            // A tab line belongs to the latest account; tab lines before any
                            // account, or after a line without "=", are dropped because acc is
                            // null then.
                            case '\t':
                                // EcoAccount
                                // itemが1個も追加されていないときは無視
                                if (acc == null)
                                    continue;

                                // Gungho-Idを読み込むループ
                                acc.EcoAccounts.Add(new EcoAccount(s.Substring(1).Split('\t')));

                                continue;
                        }

                        // Only the first non-comment, non-tab line is tested as a number; if it is
                        // not numeric it falls through and is parsed as an account line.
                        if (!selectedIndex.HasValue)
                        {
                            int index;
                            if (int.TryParse(s, out index))
                            {
                                selectedIndex = index;
                                continue;
                            }
                            else
                                selectedIndex = -1;
                        }

                        // Splits at the first '=' only, so the protected password text may itself
                        // contain '='. For "user=xyz", array is ["user", "xyz"].
                        var array = s.Split(new char[] { '=' }, 2);
                        if (array.Length < 2)
                        {
                            acc = null;
                            continue;
                        }

                        // The item is added before its password is set; the object in the list is
                        // the one that receives it.
                        var item = new GungHoAccount(array[0]);
                        cmbGungHoID.Items.Add(item);
                        item.Password = Util.Unprotect(array[1]);
                        acc = item;
                    }
                }
                // Out-of-range indexes other than negatives throw and are swallowed by the catch,
                // leaving nothing selected.
                if (selectedIndex.HasValue && 0 <= selectedIndex.Value)
                    cmbGungHoID.SelectedIndex = selectedIndex.Value;
            }
            catch
            { }
            finally
            {
                // Runs even after a failed read, so the combo box is never left in update mode.
                cmbGungHoID.EndUpdate();
            }
        }

        #endregion

        #region フォームからデータをライトするメソッド

        /// <summary>
        /// Writes the exact layout LoadGungHoIDs reads: the selected index first (-1 when none),
        /// then each account line followed by its tab-indented attraction lines, in the list's
        /// current order.
        /// </summary>
        private void SaveGungHoIDs()
        {
            using (StreamWriter sw = new StreamWriter(IDListFile))
            {
                sw.WriteLine(cmbGungHoID.SelectedIndex);

                foreach (GungHoAccount g in cmbGungHoID.Items)
                {
                    // Password goes through Util.Protect here and back through Util.Unprotect on
                    // load; the two must stay paired.
                    sw.WriteLine(g.ID + "=" + Util.Protect(g.Password));

                    foreach (EcoAccount e in g.EcoAccounts)
                    {
                        // Fields are ID, Name, ShopPoints and NearestShopPointExpiration, matching
                        // the order EcoAccount is built from on load.
                        sw.WriteLine("\t" + e.ID + "\t" + e.Name + "\t" + e.ShopPoints + "\t" + e.NearestShopPointExpiration);
                    }
                }
            }
        }

        #endregion

        #region フォームが持つデータを更新するメソッド

        /// <summary>
        /// Refills lstAttrList from acc.EcoAccounts while trying to keep the current selection,
        /// then enables btnLaunch only when something is selected.
        /// </summary>
        private void InitializeLstAttrList(GungHoAccount acc)
        {
            // 再取得時に配置しなおすのと、ドラッグ時の処理で必要な処理
            lstAttrList.Tag = acc;

            // The selection is captured before the items are cleared, since clearing resets
            // SelectedIndex to -1.
            var index = lstAttrList.SelectedIndex;
            var selectedAttr = (0 <= index && index < lstAttrList.Items.Count) ? lstAttrList.Items[index] as EcoAccount : null;

            lstAttrList.BeginUpdate();
            try
            {
                // The items currently shown are handed to Util.SortBy together with the account's
                // list before the list is rebuilt.
                var array = Util.Convert<EcoAccount>(lstAttrList.Items);
                Util.SortBy(acc.EcoAccounts, array);
                lstAttrList.Items.Clear();

                foreach (var item in acc.EcoAccounts)
                {
                    lstAttrList.Items.Add(item);
                }
                // IndexOf returns -1 when no new item equals the old one, which leaves nothing
                // selected.
                if (selectedAttr != null)
                    lstAttrList.SelectedIndex = lstAttrList.Items.IndexOf(selectedAttr);
            }
            finally
            {
                lstAttrList.EndUpdate();
            }
            // Both bounds are checked because SelectedIndex may be -1 after the rebuild.
            btnLaunch.Enabled = (0 <= lstAttrList.SelectedIndex) && (lstAttrList.SelectedIndex < lstAttrList.Items.Count);
        }

        /// <summary>
        /// Signs in through LoginManager and replaces the account's attraction IDs with the
        /// returned data; login exceptions propagate to the calling handler, which reports them.
        /// </summary>
        private void UpdateAttractionIdInfo(GungHoAccount account, bool forceRefreshShopPoints)
        {
            //ログイン&アトラクションIDリスト取得
            EcoLibrary.AttractionIdData[] ids = LoginManager.Instance.EnumAttractionIDs(account.ID, account.Password, forceRefreshShopPoints);
            account.EcoAccounts.Clear();
            foreach (EcoLibrary.AttractionIdData id in ids)
            {
                account.EcoAccounts.Add(new EcoAccount(id));
            }
            InitializeLstAttrList(account);
        }
        #endregion

        #region ECOを起動するメソッド

        /// <summary>
        /// Makes sure no client is running, waits for any earlier launch to finish, then records
        /// attrId in m_currentAttrId and asks LoginManager to start the game in the chosen mode.
        /// </summary>
        private void Launch(GungHoAccount acc, string attrId, bool directLaunch, bool checkUpdate)
        {
            while (true)
            {
                // Each pass looks for a running client; the loop ends only when none is found or
                // the user dismisses the dialog.
                var proc = EcoProcess.FindRunning();
                if (proc == null)
                    break;

                // The callback is polled by the dialog and reports true once the found process has
                // exited and no other client is running.
                switch (DlgClientRunnning.Show(delegate
                {
                    if (!proc.Process.HasExited)
                        return false;
                    proc = EcoProcess.FindRunning();
                    return proc == null;
                }, 100))
                {
                    // This break leaves only the switch, so Abort falls through to killing the
                    // process and the loop checks again.
                    case DialogResult.Abort:
                        break;
                    case DialogResult.Retry:
                        continue;
                    default:
                        return;
                }
                // DoEvents lets the UI repaint before the next FindRunning check.
                proc.Kill();
                Application.DoEvents();
            }

            // Pumps messages every 10 ms so the Client event handlers, which run on this thread,
            // can clear the previous ID.
            while (!String.IsNullOrEmpty(m_currentAttrId))
            {
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();
            }
            // Set before the LoginManager call so the Client event handlers raised during the
            // launch know which ID's user data to restore and save.
            m_currentAttrId = attrId;

            // Mode table: direct with update check gives DirectWithUpdate, direct without gives
            // DirectForced, and non-direct gives LauncherExecute regardless of checkUpdate.
            LoginManager.Instance.Launch(acc.ID, acc.Password, attrId,
                directLaunch ?
                    checkUpdate ?
                        LaunchingMode.DirectWithUpdate : LaunchingMode.DirectForced
                    : LaunchingMode.LauncherExecute);
        }

        /// <summary>
        /// Copies the client's user data into one subfolder per attraction ID of every loaded
        /// account; the first exception stops the loop, is shown to the user and returns false,
        /// leaving copies already made in place.
        /// </summary>
        private bool CreateBackups(string backupDirPath)
        {
            DirectoryInfo di;
            try
            {
                di = Directory.CreateDirectory(backupDirPath);
                foreach (GungHoAccount acc in cmbGungHoID.Items)
                {
                    foreach (EcoAccount attr in acc.EcoAccounts)
                    {
                        // Folder name is the attraction ID itself, the same path RestoreBackup and
                        // SaveBackup build from Client.InstallDir.
                        Client.BackupUserData(di.FullName + @"\" + attr.ID, Client.UserData.All);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "設定/ログ入れ替え", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Removes each attraction ID's subfolder; a missing root counts as success, and a folder
        /// that fails to delete is skipped silently.
        /// </summary>
        private bool DeleteBackups(string backupDirPath)
        {
            if (!Directory.Exists(backupDirPath))
                return true;
            DirectoryInfo di;
            try
            {
                di = new DirectoryInfo(backupDirPath);
                foreach (GungHoAccount acc in cmbGungHoID.Items)
                {
                    foreach (EcoAccount attr in acc.EcoAccounts)
                    {
                        // The ID is passed as a search pattern, so only folders matching that name
                        // are removed.
                        foreach (DirectoryInfo d in di.GetDirectories(attr.ID))
                        {
                            try
                            {
                                d.Delete(true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "設定/ログ入れ替え", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies the ID's saved user data back into the client before the launcher starts; every
        /// error is swallowed.
        /// </summary>
        private void RestoreBackup(string attrId)
        {
            try
            {
                string destDir = Client.InstallDir + @"\AccountInfo\" + attrId;
                Client.RestoreUserData(destDir, Client.UserData.All);
            }
            catch { }
        }
        /// <summary>
        /// Copies the client's current user data out to the ID's folder after the client ends;
        /// every error is swallowed.
        /// </summary>
        private void SaveBackup(string attrId)
        {
            try
            {
                string destDir = Client.InstallDir + @"\AccountInfo\" + attrId;
                Client.BackupUserData(destDir, Client.UserData.All);
            }
            catch
            { }
        }
        #endregion

        #region ファイルを実行するメソッド

        /// <summary>
        /// Splits a command line into file and arguments and starts it. Returns null for an empty
        /// or blank line, which makes the callers' later member access throw into their catch
        /// blocks.
        /// </summary>
        private static Process ShellExecute(string commandLine)
        {
            commandLine = commandLine.Trim();
            if (commandLine.Length == 0)
                return null;

            string filename, arguments;
            // A leading double or single quote ends at the next identical quote; "\"C:\a b\x.exe\"
            // -v" yields file C:\a b\x.exe and arguments -v. Without a closing quote, the rest of
            // the line is the file.
            if ((commandLine[0] == '"') || (commandLine[0] == '\''))
            {
                int index = commandLine.IndexOf(commandLine[0], 1);
                if (index < 0)
                {
                    filename = commandLine.Substring(1);
                    arguments = "";
                }
                else
                {
                    filename = commandLine.Substring(1, index - 1);
                    arguments = commandLine.Substring(index + 1).Trim();
                }
            }
            else
            {
                // Without quotes, each space is tried in turn: for "C:\Program Files\x.exe -v" the
                // prefix "C:\Program" does not exist, so the next space is tried and "C:\Program
                // Files\x.exe" is taken if it exists.
                int index = commandLine.IndexOf(' ');
                if (index < 0)
                {
                    filename = commandLine;
                    arguments = "";
                }
                else
                {
                    do
                    {
                        filename = commandLine.Substring(0, index);
                        arguments = commandLine.Substring(index + 1).Trim();

                        if (File.Exists(filename) || Directory.Exists(filename))
                            break;

                        index = commandLine.IndexOf(' ', index + 1);
                    } while (index >= 0);

                    // No prefix matched an existing file or folder, so the whole line is used as
                    // the file with no arguments, which also covers URLs.
                    if (index < 0)
                    {
                        filename = commandLine;
                        arguments = "";
                    }
                }
            }
            return ShellExecute(filename, arguments);
        }
        /// <summary>
        /// Starts the target with its own folder as working directory.
        /// </summary>
        private static Process ShellExecute(string filename, string arguments)
        {
            return Process.Start(new ProcessStartInfo()
            {
                FileName = filename,
                WorkingDirectory = Path.GetDirectoryName(filename),
                Arguments = arguments,
            });
        }
        #endregion

        #region Event-Managers

        /// <summary>
        /// Runs when the launcher is about to start: restores the current ID's user data, then runs
        /// the pre-update command and waits for it, blocking the UI thread meanwhile.
        /// </summary>
        private void Client_LauncherInitializing(object sender, CancelEventArgs e)
        {
            // Invoke is synchronous and passes the same CancelEventArgs, so a Cancel set on the UI
            // thread is visible to the raiser when Invoke returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new CancelEventHandler(Client_LauncherInitializing), new object[] { sender, e });
                return;
            }

            // launcher.exeが最初に起動した時
            RestoreBackup(m_currentAttrId);

            // 事前コマンドライン操作
            string cmdLine = txtCmdPreUpdate.Text;
            // With the box checked, a non-zero exit code or any failure to start or wait cancels
            // the launch.
            bool cancelOnFail = chkCmdPreUpdate.Checked;
            if (!string.IsNullOrEmpty(cmdLine))
            {
                bool isSucceeded = false;
                try
                {
                    using (Process proc = ShellExecute(cmdLine))
                    {
                        proc.EnableRaisingEvents = true;
                        proc.WaitForExit();
                        // Only exit code 0 counts as success.
                        isSucceeded = (proc.ExitCode == 0);
                    }
                }
                catch
                {
                    // error
                }
                if (cancelOnFail && !isSucceeded)
                    e.Cancel = true;
            }
        }

        private void Client_LauncherStarted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs after the launcher exits: reinitializes LaunchData, runs the post-update command
        /// and waits for it without checking its exit code.
        /// </summary>
        private void Client_LauncherTerminated(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(Client_LauncherTerminated), new object[] { sender, e });
                return;
            }

            //event.xml再取得
            EcoLibrary.LaunchData.Initialize();

            // 事後コマンドライン操作
            string cmdLine = txtCmdPostUpdate.Text;
            if (!string.IsNullOrEmpty(cmdLine))
            {
                try
                {
                    using (Process proc = ShellExecute(cmdLine))
                    {
                        proc.EnableRaisingEvents = true;
                        proc.WaitForExit();
                    }
                }
                catch
                {
                    // error
                }
            }

            // If the launcher ended without a client running, the gate is released here; otherwise
            // ClientTerminated releases it later.
            if (EcoProcess.FindRunning() == null)
            {
                m_currentAttrId = null;
            }
        }

        /// <summary>
        /// Keeps the system awake and schedules the key hook while the client runs.
        /// </summary>
        private void Client_ClientStarted(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(Client_ClientStarted), new object[] { sender, e });
                return;
            }
            // 電源・画面のOFFを禁止
            Suspendable = false;

            // PrepareHook only starts a timer; the hook itself exists one second later.
            PrepareHook();
        }

        /// <summary>
        /// Undoes ClientStarted, runs the post-execute command and waits, saves the ID's user data,
        /// releases the gate and closes an auto-launched session.
        /// </summary>
        private void Client_ClientTerminated(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(Client_ClientTerminated), new object[] { sender, e });
                return;
            }

            // 電源・画面のOFFを許可
            Suspendable = true;

            // Must come after Suspendable is reset but before any blocking command, so keys are no
            // longer intercepted while the command runs.
            TerminateHook();

            // ECO終了後コマンド操作
            var cmdLine = txtCmdPostExecute.Text;
            if (cmdLine != "")
            {
                try
                {
                    using (var proc = ShellExecute(cmdLine))
                    {
                        proc.EnableRaisingEvents = true;
                        proc.WaitForExit();
                    }
                }
                catch
                {
                    // error
                }
            }

            //バックアップ
            SaveBackup(m_currentAttrId);
            // Cleared only after SaveBackup, which needs the ID to build its folder path.
            m_currentAttrId = null;

            //自動起動はクライアント終了に合わせて切る
            if (m_autoLaunching)
            {
                // Closing now goes through LoginForm_FormClosing, which saves nothing itself;
                // FormClosed then writes accounts and settings.
                this.Invoke(new Action(Close));
            }
        }

        #endregion

        #region UIイベントハンドラ

        /// <summary>
        /// -1 occurs while the user types a new ID or after an item is removed; nothing is loaded
        /// then.
        /// </summary>
        private void cmbGungHoID_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbGungHoID.SelectedIndex < 0)
                return;
            GungHoAccount selectedItem = (GungHoAccount)cmbGungHoID.SelectedItem;

            txtPass.Text = selectedItem.Password;

            InitializeLstAttrList(selectedItem);
        }

        /// <summary>
        /// Kept separate from InitializeLstAttrList so mouse or keyboard selection alone toggles
        /// the launch button.
        /// </summary>
        private void lstAttrList_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnLaunch.Enabled = 0 <= lstAttrList.SelectedIndex;
        }

        /// <summary>
        /// Resolves or creates the account named in the combo box, stores the typed password on it,
        /// locks the input controls and fetches its attraction IDs with a forced shop-point
        /// refresh.
        /// </summary>
        private void btnSearchAttrID_Click(object sender, EventArgs e)
        {
            GungHoAccount account;
            // No selection means the ID was typed; an existing entry with the same text is reused,
            // otherwise a new one is added.
            if (cmbGungHoID.SelectedIndex < 0)
            {
                var index = FindGungHoID(cmbGungHoID.Text);
                if (0 > index)
                {
                    account = new GungHoAccount(cmbGungHoID.Text);
                    // Selecting the new item fires SelectedIndexChanged, which overwrites txtPass
                    // with the new account's password, so the typed text is saved first and
                    // restored after.
                    var password = txtPass.Text;
                    cmbGungHoID.SelectedIndex = cmbGungHoID.Items.Add(account);
                    txtPass.Text = password;
                }
                else
                {
                    account = (GungHoAccount)cmbGungHoID.Items[index];
                    cmbGungHoID.SelectedIndex = index;
                }
            }
            else
            {
                account = (GungHoAccount)cmbGungHoID.SelectedItem;
            }
            account.Password = txtPass.Text;

            // Remembered so focus can return to the same control once the controls are re-enabled.
            var focus = ActiveControl;

            //取得中は入力禁止
            lblGungHoID.Enabled = cmbGungHoID.Enabled = false;
            lblPass.Enabled = txtPass.Enabled = false;
            lblAttrList.Enabled = lstAttrList.Enabled = btnSearchAttrID.Enabled = false;
            chkBackup.Enabled = false;
            chkDirect.Enabled = false;
            pnlAdv.Enabled = false;

            // chkUpdate's own state depends on chkDirect, so it is restored to its earlier value
            // instead of being forced on.
            var chkUpdateEnabled = chkUpdate.Enabled;
            chkUpdate.Enabled = false;

            //ボタン入れ替え
            var btnLaunchEnabled = btnLaunch.Enabled;
            btnLaunch.Enabled = false;
            var text = btnExit.Text;
            // btnExit_Click checks _isBusy and cancels the request instead of closing while this
            // caption is shown.
            btnExit.Text = "中止(&A)";

            // Set before DoEvents so any click processed during the request already sees the busy
            // state.
            _isBusy = true;
            try
            {
                //更新
                Application.DoEvents();
                UpdateAttractionIdInfo(account, true);
            }
            catch (LoginAbortedException)
            {
                //中断
                btnLaunch.Enabled = btnLaunchEnabled;
            }
            catch (LoginFailureException)
            {
                //ログイン失敗時にユーザーIDを削除
                MessageBox.Show(this, "指定されたGungHoIDにログインできませんでした。", "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // A failed login removes the account from the list, so it is not written to
                // idlist.txt on close.
                cmbGungHoID.Items.Remove(account);
                btnLaunch.Enabled = btnLaunchEnabled;
            }
            catch (ClientNotFoundException ex)
            {
                MessageBox.Show(this, ex.Message, "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                //入力許可
                lblGungHoID.Enabled = cmbGungHoID.Enabled = true;
                lblPass.Enabled = txtPass.Enabled = true;
                lblAttrList.Enabled = lstAttrList.Enabled = btnSearchAttrID.Enabled = true;
                chkBackup.Enabled = true;
                chkDirect.Enabled = true;
                pnlAdv.Enabled = true;

                chkUpdate.Enabled = chkUpdateEnabled;

                //ボタン入れ替え
                btnExit.Text = text;

                _isBusy = false;

                if (focus != null)
                    focus.Focus();
            }
        }

        /// <summary>
        /// Launches the selected attraction ID, then refreshes the account's ID list without
        /// forcing shop points. Every failure clears m_currentAttrId so later launches are not
        /// blocked by the wait in Launch.
        /// </summary>
        private void btnLaunch_Click(object sender, EventArgs e)
        {
            if (lstAttrList.SelectedIndex < 0) return;
            if (cmbGungHoID.SelectedIndex < 0) return;
            var attrId = ((EcoAccount)lstAttrList.SelectedItem).ID;
            var account = (GungHoAccount)cmbGungHoID.SelectedItem;
            // Shift inverts the checkbox: checked plus Shift gives a launcher start, unchecked
            // plus Shift gives a direct start.
            var directLaunch = (((ModifierKeys & Keys.Shift) != 0) != chkDirect.Checked);

            // Falls back to the list when nothing has focus, because the form may have been hidden
            // during an auto-launch.
            var focus = ActiveControl;
            if (focus == null)
                focus = lstAttrList;

            //起動中は入力禁止
            lblGungHoID.Enabled = cmbGungHoID.Enabled = false;
            lblPass.Enabled = txtPass.Enabled = false;
            lblAttrList.Enabled = lstAttrList.Enabled = btnSearchAttrID.Enabled = false;
            chkBackup.Enabled = false;
            chkDirect.Enabled = false;
            btnInvalidatingKey.Enabled = false;
            pnlAdv.Enabled = false;
            var chkUpdateEnabled = chkUpdate.Enabled;
            chkUpdate.Enabled = false;

            //ボタン入れ替え
            btnLaunch.Enabled = false;
            var text = btnExit.Text;
            btnExit.Text = "中止(&A)";

            // The busy flag also lets FormClosing and btnExit cancel the LoginManager request
            // while Launch is waiting.
            _isBusy = true;

            try
            {
                Application.DoEvents();
                Launch(account, attrId, directLaunch, chkUpdate.Checked);

                //更新
                UpdateAttractionIdInfo(account, false);
            }
            catch (LoginAbortedException)
            {
                //中断
                m_currentAttrId = null;
            }
            catch (LoginFailureException)
            {
                //ログイン失敗時にユーザーIDを削除
                MessageBox.Show(this, "指定されたGungHoIDにログインできませんでした。", "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmbGungHoID.Items.Remove(account);
                m_currentAttrId = null;
            }
            catch (ClientNotFoundException ex)
            {
                MessageBox.Show(this, ex.Message, "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_currentAttrId = null;
            }
            catch (IDLockException)
            {
                MessageBox.Show(this, "IDロック中です。一旦、送られた認証メールからログインを行って下さい。", "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_currentAttrId = null;
            }
            catch (AttrancionIDNotFoundException)
            {
                MessageBox.Show(this, "アトラクションID: " + attrId + " にログインできませんでした。", "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_currentAttrId = null;
            }
            catch (LaunchingException)
            {
                MessageBox.Show(this, "起動に失敗しました。", "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_currentAttrId = null;
            }
            catch
            {
                // Any other exception is swallowed without a message, but the gate is still
                // released.
                m_currentAttrId = null;
            }
            finally
            {
                //入力許可
                lblGungHoID.Enabled = cmbGungHoID.Enabled = true;
                lblPass.Enabled = txtPass.Enabled = true;
                lblAttrList.Enabled = lstAttrList.Enabled = btnSearchAttrID.Enabled = true;
                chkBackup.Enabled = true;
                chkDirect.Enabled = true;
                btnInvalidatingKey.Enabled = true;
                pnlAdv.Enabled = true;
                chkUpdate.Enabled = chkUpdateEnabled;
                //ボタン入れ替え
                btnLaunch.Enabled = true;
                btnExit.Text = text;

                _isBusy = false;

                // focus is never null here thanks to the fallback above.
                focus.Focus();
            }
        }

        /// <summary>
        /// Draws each 32-pixel row in three areas: name in italics over the ID on the left, and
        /// shop points with the optional expiration in a 64-pixel column on the right, all inside a
        /// rectangle inset 2 pixels.
        /// </summary>
        private void lstAttrList_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            // Background and focus are drawn before this check so an empty list still paints
            // correctly.
            if (e.Index < 0 || lstAttrList.Items.Count <= e.Index)
                return;
            using (var brush = new System.Drawing.SolidBrush(e.ForeColor))
            {
                var att = (EcoAccount)lstAttrList.Items[e.Index];

                using (var fontAtt = new Font(e.Font, FontStyle.Italic))
                {
                    // For a row 293 wide and 32 high at x 0, the name box starts at x 4, is 221
                    // wide and 16 high, and its text sits on the bottom edge.
                    var rcName = new Rectangle(e.Bounds.Left + 4, e.Bounds.Top, e.Bounds.Width - 64 - 8, e.Bounds.Height / 2);
                    TextRenderer.DrawText(e.Graphics, att.Name, fontAtt, rcName, e.ForeColor, TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);

                    using (var fontId = new Font(e.Font.FontFamily, e.Font.Size, e.Font.Style, e.Font.Unit, e.Font.GdiCharSet, e.Font.GdiVerticalFont))
                    {
                        // The ID box covers the lower half and is half the row plus 42 wide, 188
                        // for a 293-pixel row.
                        var rcId = new Rectangle(e.Bounds.Left + 4, e.Bounds.Top + (e.Bounds.Height / 2), (e.Bounds.Width / 2) + 42, e.Bounds.Height / 2);
                        TextRenderer.DrawText(e.Graphics, att.ID, fontId, rcId, e.ForeColor, TextFormatFlags.HorizontalCenter);

                        var shopPoints = att.ShopPoints + " P";
                        // Without an expiration the points are centered in the full row height;
                        // with one, points take the upper half and the expiration the lower half.
                        if (String.IsNullOrEmpty(att.NearestShopPointExpiration))
                        {
                            var rcSp = new Rectangle(e.Bounds.Right - 64 + 4, e.Bounds.Top, 64 - 8, e.Bounds.Height);
                            TextRenderer.DrawText(e.Graphics, shopPoints, fontId, rcSp, e.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                        else
                        {
                            var rcSp = new Rectangle(e.Bounds.Right - 64 + 4, e.Bounds.Top, 64 - 8, e.Bounds.Height / 2);
                            TextRenderer.DrawText(e.Graphics, shopPoints, fontId, rcSp, e.ForeColor, TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);

                            var rcNsp = new Rectangle(e.Bounds.Right - 64 + 4, e.Bounds.Top + (e.Bounds.Height / 2), 64 - 8, e.Bounds.Height / 2);
                            TextRenderer.DrawText(e.Graphics, att.NearestShopPointExpiration, fontId, rcNsp, e.ForeColor, TextFormatFlags.HorizontalCenter);
                        }

                        // Width and height are reduced by 5 so the right and bottom edges of the
                        // pen stay inside the row.
                        var rcGroup = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, e.Bounds.Width - 5, e.Bounds.Height - 5);
                        using (var pen = new Pen(brush))
                            e.Graphics.DrawRectangle(pen, rcGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels a pending request first; a close requested by the user is then refused, while
        /// closes for other reasons go on. If the client is still running, the form hides and
        /// closes itself when that process exits.
        /// </summary>
        private void LoginForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (LoginManager.Instance.IsRequesting)
            {
                LoginManager.Instance.Cancel();
                // Only CloseReason.None and UserClosing are held back; a system shutdown or task
                // manager close continues.
                switch (e.CloseReason)
                {
                    case CloseReason.None:
                    case CloseReason.UserClosing:
                        e.Cancel = true;
                        break;
                }
            }

            // Also reached when an auto-launched session closes itself; if the client is still
            // found then, closing is deferred in the same way.
            var process = EcoProcess.FindRunning();
            if (process != null)
            {
                e.Cancel = true;
                process.Process.EnableRaisingEvents = true;
                // Exited is raised on another thread, so Close is posted back with BeginInvoke;
                // OnceEvent detaches the handler after its first call.
                OnceEvent.Add(process.Process, "Exited", delegate(object sender2, EventArgs e2)
                {
                    this.BeginInvoke(new Action(Close));
                });
                this.Hide();
                return;
            }
        }

        /// <summary>
        /// Also triggered by Esc through CancelButton.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (_isBusy)
            {
                LoginManager.Instance.Cancel();
                return;
            }

            this.Close();
        }

        /// <summary>
        /// IndexFromPoint returns -1 below the last item, so double-clicking empty space does
        /// nothing.
        /// </summary>
        private void lstAttrList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var index = lstAttrList.IndexFromPoint(e.Location);
            if (index < 0 || lstAttrList.Items.Count <= index)
                return;
            lstAttrList.SelectedIndex = index;
            btnLaunch_Click(btnLaunch, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the drop-down on any click in the combo box; the arrow cursor is reset when mouse
        /// capture changes.
        /// </summary>
        private void cmbGungHoID_Click(object sender, EventArgs e)
        {
            cmbGungHoID.Cursor = Cursors.Arrow;
            cmbGungHoID.MouseCaptureChanged += new EventHandler(cmbGungHoID_MouseCaptureChanged);
            // wParam 1 shows the list.
            SendMessage(cmbGungHoID.Handle, CB_SHOWDROPDOWN, 1, IntPtr.Zero);
        }

        /// <summary>
        /// The update check only affects direct launches, so it is usable only while direct launch
        /// is checked.
        /// </summary>
        private void chkDirect_CheckedChanged(object sender, EventArgs e)
        {
            chkUpdate.Enabled = chkDirect.Checked;
        }

        /// <summary>
        /// Removing a new delegate works because delegates compare equal by target and method, so
        /// the handler detaches after one call.
        /// </summary>
        private void cmbGungHoID_MouseCaptureChanged(object sender, EventArgs e)
        {
            cmbGungHoID.Cursor = Cursors.Default;
            cmbGungHoID.MouseCaptureChanged -= new EventHandler(cmbGungHoID_MouseCaptureChanged);
        }

        /// <summary>
        /// Restores window position, checkboxes, advanced panel state, command lines and the key
        /// list from Properties.Settings.
        /// </summary>
        private void LoginForm_Load(object sender, EventArgs e)
        {
            var settings = Properties.Settings.Default;
            var position = settings.Position;
            // A position with X equal to int.MinValue or Y equal to int.MaxValue returns at once,
            // so none of the following settings, keys included, are applied.
            if (position.X == int.MinValue || position.Y == int.MaxValue)
                return;

            LoadInvalidatedKeys();

            Location = position;
            StartPosition = FormStartPosition.Manual;
            // CheckBackup is stored as a number; any non-zero value means checked.
            chkBackup.Checked = settings.CheckBackup != 0;
            chkDirect.Checked = settings.DirectExecute;
            chkUpdate.Checked = settings.CheckUpdate;
            if (settings.OpenAdvanced)
                lblOpenClose_Click(lblOpenClose, EventArgs.Empty);
            txtCmdPreUpdate.Text = settings.CmdPreUpdate;
            txtCmdPostUpdate.Text = settings.CmdPostUpdate;
            txtCmdPostExecute.Text = settings.CmdPostExecute;
            chkCmdPreUpdate.Checked = settings.CancelOnFailPreUpdate;
            chkCmdPostUpdate.Checked = settings.CancelOnFailPostUpdate;
        }

        /// <summary>
        /// Saves the account list, the key list and all form settings; runs once the form has
        /// really closed.
        /// </summary>
        private void LoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            SaveGungHoIDs();
            SaveInvalidatedKeys();

            var settings = Properties.Settings.Default;
            // Position is stored only in the normal state, so a minimized window does not record
            // its off-screen location.
            if (WindowState == FormWindowState.Normal)
                settings.Position = Location;
            // Saved as uint.MaxValue or 0, matching the non-zero test on load.
            settings.CheckBackup = chkBackup.Checked ? uint.MaxValue : 0u;
            settings.DirectExecute = chkDirect.Checked;
            settings.CheckUpdate = chkUpdate.Checked;
            // ImageIndex 1 means the panel is currently expanded.
            settings.OpenAdvanced = lblOpenClose.ImageIndex == 1;
            settings.CmdPreUpdate = txtCmdPreUpdate.Text;
            settings.CmdPostUpdate = txtCmdPostUpdate.Text;
            settings.CmdPostExecute = txtCmdPostExecute.Text;
            settings.CancelOnFailPreUpdate = chkCmdPreUpdate.Checked;
            settings.CancelOnFailPostUpdate = chkCmdPostUpdate.Checked;
            settings.Save();
        }

        /// <summary>
        /// Toggles the advanced panel by resizing the client area; the panel is enabled only while
        /// visible.
        /// </summary>
        private void lblOpenClose_Click(object sender, EventArgs e)
        {
            if (lblOpenClose.ImageIndex == 0)
            {
                // Widens to the panel's right edge plus a margin equal to the list's left edge:
                // 324 + 281 + 12 = 617.
                this.ClientSize = new System.Drawing.Size(pnlAdv.Right + lstAttrList.Left, ClientSize.Height);
                lblOpenClose.ImageIndex = 1;
                pnlAdv.Enabled = true;
            }
            else
            {
                // Narrows to the toggle label's right edge, 310 + 10 = 320, which hides the panel.
                this.ClientSize = new System.Drawing.Size(lblOpenClose.Right, ClientSize.Height);
                lblOpenClose.ImageIndex = 0;
                pnlAdv.Enabled = false;
                lstAttrList.Focus();
            }
        }

        /// <summary>
        /// Turning on asks for confirmation, then copies every ID's user data and checks the box
        /// only if that succeeded; turning off asks, deletes the copies and unchecks regardless of
        /// the delete result.
        /// </summary>
        private void chkBackup_Click(object sender, EventArgs e)
        {
            if (!chkBackup.Checked)
            {
                if (MessageBox.Show(this, "設定/ログ入れ替え機能をONにします。" + Environment.NewLine + "現在の設定およびログが、ECOフォルダ内のAccountInfoフォルダ内にある、アカウント名と同じフォルダにコピーされます。" + Environment.NewLine + "よろしいですか？", "設定/ログの入れ替え", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                    return;

                // A failed copy leaves the box unchecked; the error was already shown by
                // CreateBackups.
                if (!CreateBackups(Client.InstallDir + @"\AccountInfo"))
                    return;

                chkBackup.Checked = true;
            }
            else
            {
                if (MessageBox.Show(this, "設定/ログ入れ替え機能をOFFにします。" + Environment.NewLine + "ECOフォルダ内のAccountInfoフォルダ内にある、現在の設定およびログは、全て削除されます。" + Environment.NewLine + "よろしいですか？", "設定/ログの入れ替え", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                    return;
                // DeleteBackups' result is ignored here.
                DeleteBackups(Client.InstallDir + @"\AccountInfo");
                chkBackup.Checked = false;
            }
        }

        /// <summary>
        /// After a drag reorders the list, the account in Tag takes the new order so SaveGungHoIDs
        /// writes it; this relies on InitializeLstAttrList having set Tag.
        /// </summary>
        private void lstAttrList_ItemDragMoved(object sender, EventArgs e)
        {
            var acc = lstAttrList.Tag as GungHoAccount;
            acc.EcoAccounts.Clear();
            acc.EcoAccounts.AddRange(Util.Convert<EcoAccount>(lstAttrList.Items));
        }

        /// <summary>
        /// Right-click selects the item under the pointer, or clears the selection on empty space,
        /// before showing the menu, so the Opening handler sees the clicked item.
        /// </summary>
        private void lstAttrList_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var index = lstAttrList.IndexFromPoint(e.Location);
                // -1 from IndexFromPoint clears the selection, which disables the ID-specific menu
                // items.
                lstAttrList.SelectedIndex = index;
                ctxAttrId.Show(lstAttrList, e.Location);
            }
        }

        /// <summary>
        /// Recomputes each item's enabled state every time the menu opens.
        /// </summary>
        private void ctxAttrId_Opening(object sender, CancelEventArgs e)
        {
            menuOpenAttrDir.Enabled = ExistsOpenAttrDir();

            menuRefreshPoints.Enabled = !_isBusy && !(cmbGungHoID.SelectedIndex < 0);
            menuChargePoints.Enabled = !_isBusy
                && 0 <= cmbGungHoID.SelectedIndex
                && !(lstAttrList.SelectedIndex < 0);
        }

        /// <summary>
        /// True only when per-ID swapping is on, both an account and an ID are selected, and that
        /// ID's folder exists under AccountInfo.
        /// </summary>
        private bool ExistsOpenAttrDir()
        {
            if (!chkBackup.Checked)
                return false;

            if (lstAttrList.SelectedIndex < 0)
                return false;
            if (cmbGungHoID.SelectedIndex < 0)
                return false;

            var attrId = ((EcoAccount)lstAttrList.SelectedItem).ID;
            var dirPath = Client.InstallDir + @"\AccountInfo\" + attrId;
            return Directory.Exists(dirPath);
        }

        /// <summary>
        /// Opens the shop-point purchase page for the selected ID; _isBusy blocks a second request
        /// and turns btnExit into a cancel button meanwhile.
        /// </summary>
        private void menuChargePoints_Click(object sender, EventArgs e)
        {
            if (_isBusy)
                return;

            var account = (GungHoAccount)cmbGungHoID.SelectedItem;
            var attrId = ((EcoAccount)lstAttrList.SelectedItem).ID;
            // Both selections are read without a check, relying on the menu being enabled only
            // when they exist.
            _isBusy = true;

            try
            {
                LoginManager.Instance.OpenBuyShopPoint(account.ID, account.Password, attrId);
            }
            catch (LoginAbortedException)
            {
            }
            catch (LoginFailureException)
            {
                MessageBox.Show(this, "指定されたGungHoIDにログインできませんでした。", "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (ClientNotFoundException ex)
            {
                MessageBox.Show(this, ex.Message, "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (IDLockException)
            {
                MessageBox.Show(this, "IDロック中です。一旦、送られた認証メールからログインを行って下さい。", "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (AttrancionIDNotFoundException)
            {
                MessageBox.Show(this, "アトラクションID: " + attrId + " にログインできませんでした。", "ECOログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _isBusy = false;
            }
        }

        /// <summary>
        /// Refreshes the whole ID list of the selected account with forced shop points, guarded
        /// like the other requests.
        /// </summary>
        private void menuRefreshPoints_Click(object sender, EventArgs e)
        {
            if (_isBusy)
                return;

            if (cmbGungHoID.SelectedIndex < 0)
                return;

            _isBusy = true;
            try
            {
                UpdateAttractionIdInfo((GungHoAccount)cmbGungHoID.SelectedItem, true);
            }
            catch (LoginAbortedException)
            {
            }
            catch (LoginFailureException)
            {
                MessageBox.Show(this, "指定されたGungHoIDにログインできませんでした。", "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (ClientNotFoundException ex)
            {
                MessageBox.Show(this, ex.Message, "GungHoログイン エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _isBusy = false;
            }
        }

        /// <summary>
        /// Reads the selected item without a check; the Opening handler enables this item only when
        /// the folder exists.
        /// </summary>
        private void menuOpenAttrDir_Click(object sender, EventArgs e)
        {
            var attrId = ((EcoAccount)lstAttrList.SelectedItem).ID;
            var dirPath = Client.InstallDir + @"\AccountInfo\" + attrId;
            ShowDirectory(dirPath);
        }

        private void menuOpenEcoDir_Click(object sender, EventArgs e)
        {
            ShowDirectory(Client.InstallDir);
        }

        /// <summary>
        /// Empty handler; the menu item is hidden in InitializeComponent.
        /// </summary>
        private void menuAliasSettingsMenu_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Folders are opened through the same command-line parser, so paths with spaces resolve to
        /// the existing folder.
        /// </summary>
        private void ShowDirectory(string dir)
        {
            ShellExecute(dir);
        }

        /// <summary>
        /// Load has already hidden an auto-launching form; this repeats it after the first Show.
        /// </summary>
        private void LoginForm_Shown(object sender, EventArgs e)
        {
            if (m_autoLaunching)
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// The edited list takes effect immediately because HookProc reads _invalidatedKeys on
        /// every key.
        /// </summary>
        private void btnInvalidatingKey_Click(object sender, EventArgs e)
        {
            SetInvalidatedKeys();
        }

        /// <summary>
        /// Opens the second non-empty line of the button's tooltip, so that tooltip must keep its
        /// two-line layout.
        /// </summary>
        private void btnSiteEco_Click(object sender, EventArgs e)
        {
            var tooltip = toolTip.GetToolTip((Control)sender);
            // Splitting on both CR and LF with empties removed turns "title\r\naddress" into two
            // parts.
            var chunck = tooltip.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ShellExecute(chunck[1]);
        }

        /// <summary>
        /// Same tooltip-driven opening as the official site button.
        /// </summary>
        private void btnSiteAC_Click(object sender, EventArgs e)
        {
            var tooltip = toolTip.GetToolTip((Control)sender);
            var chunck = tooltip.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ShellExecute(chunck[1]);
        }

        /// <summary>
        /// Plain clicks open the tooltip address; the drop-down and right-click menus are handled
        /// separately.
        /// </summary>
        private void btnSiteWiki_Click(object sender, EventArgs e)
        {
            var tooltip = toolTip.GetToolTip((Control)sender);
            var chunck = tooltip.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ShellExecute(chunck[1]);
        }

        #region ECO-Wiki

        /// <summary>
        /// Rebuilds the wiki menu from wiki_sc.txt; a missing or unreadable file is swallowed, and
        /// an empty result gets a single disabled placeholder item.
        /// </summary>
        private void LoadWikiItems()
        {
            btnSiteWiki.Items.Clear();
            try
            {
                // ReadWikiItems is lazy, so the file is opened only while LevelTree.Create
                // enumerates it and its exceptions surface here.
                var tree = LevelTree<string>.Create(SplitByLevel(ReadWikiItems(WikiShortcutFile)));
                foreach (var subtree in tree.Children)
                    AddTree(btnSiteWiki.Items, subtree);
            }
            catch { }
            finally
            {
                // Runs after both success and failure, so the menu is never empty.
                if (btnSiteWiki.Items.Count == 0)
                {
                    var item = new ToolStripMenuItem("(なし)");
                    item.Enabled = false;
                    btnSiteWiki.Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Adds one node and its children recursively; separators are not ToolStripMenuItem, so any
        /// children under a separator line are dropped.
        /// </summary>
        private static void AddTree(ToolStripItemCollection items, LevelTree<string> tree)
        {
            var menu = CreateMenuItem(tree.Value);
            items.Add(menu);

            // The as-cast returns null for separators, skipping recursion.
            var item = menu as ToolStripMenuItem;
            if (item != null)
            {
                foreach (var t in tree.Children)
                    AddTree(item.DropDownItems, t);
            }
        }

        /// <summary>
        /// Turns one menu line into an item: blank gives an empty item, dashes only give a
        /// separator, "text" gives a plain item, and "text&lt;TAB&gt;link" gives a blue item
        /// opening that link.
        /// </summary>
        private static ToolStripItem CreateMenuItem(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new ToolStripMenuItem();

            // Trimming dashes leaves an empty string only when the line is all dashes, e.g. "---".
            if (value.Trim(new char[] { '-' }) == "")
                return new ToolStripSeparator();

            // Splits at the first tab only, so the link may contain tabs.
            var tokens = value.Split(new char[] { '\t' }, 2);
            var item = new ToolStripMenuItem();
            item.Text = tokens[0];
            if (tokens.Length < 2)
                return item;

            item.Tag = tokens[1]; // ハイパーリンク
            item.Click += new EventHandler(ShortcutItem_Click);
            item.ForeColor = Color.Blue;
            return item;
        }

        /// <summary>
        /// Routes a link: one already under the wiki address opens as-is, another http address is
        /// passed to the wiki's jump command with URL encoding, and anything else is treated as a
        /// page name appended to the wiki address.
        /// </summary>
        private static void ShortcutItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null)
                return;
            var link = item.Tag as string;
            if (link == null)
                return;
            if(link.StartsWith("http://ec.gamedb.info/"))
            {
                ShellExecute(link);
                return;
            }
            if (link.StartsWith("http://"))
            {
                ShellExecute("http://ec.gamedb.info/wiki/?cmd=jumpto&r=" + System.Web.HttpUtility.UrlEncode(link));
                return;
            }
            // For example a Tag of "FrontPage" opens that page under the wiki root.
            ShellExecute("http://ec.gamedb.info/wiki/" + link);
        }

        /// <summary>
        /// Pairs each line with its count of leading tabs and the text after them; "\t\tItem" gives
        /// (2, "Item"). Lines made only of tabs are dropped.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, string>> SplitByLevel(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                // Stays -1 when no non-tab character is found.
                int tabs = -1;
                for (int i = 0; i < line.Length; i++)
                {
                    if (line[i] != '\t')
                    {
                        tabs = i;
                        break;
                    }
                }
                if (0 <= tabs)
                    yield return new KeyValuePair<int, string>(tabs, line.Substring(tabs));
            }
        }

        /// <summary>
        /// Yields non-empty lines; the reader is disposed when enumeration finishes or stops early.
        /// </summary>
        private static IEnumerable<string> ReadWikiItems(string filename)
        {
            // Shift_JIS is the default, but a byte-order mark in the file takes precedence.
            using (var reader = new StreamReader(filename, Encoding.GetEncoding("Shift_JIS"), true))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    if (string.IsNullOrEmpty(line))
                        continue;
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Right-click opens the edit and reload menu instead of the shortcut list.
        /// </summary>
        private void btnSiteWiki_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                siteWikiEdit.Show(btnSiteWiki, e.Location);
            }
        }

        private void menuRefreshWiki_Click(object sender, EventArgs e)
        {
            LoadWikiItems();
        }

        /// <summary>
        /// Opens the shortcut file with its associated program; changes appear only after the
        /// reload menu item is used.
        /// </summary>
        private void menuEditWikiSubMenu_Click(object sender, EventArgs e)
        {
            if (!File.Exists(WikiShortcutFile))
            {
                // Creates an empty file so the shell has something to open; the using disposes the
                // handle immediately.
                using (File.Create(WikiShortcutFile)) { }
            }
            ShellExecute(WikiShortcutFile);
        }

        #endregion

        /// <summary>
        /// The hook consults HookProc for every key it receives.
        /// </summary>
        private KeyHook CreateKeyHook()
        {
            var hook = new KeyHook();
            hook.CustomHook = HookProc;
            return hook;
        }

        /// <summary>
        /// The dialog edits a copy; _invalidatedKeys is replaced only on OK, and the dialog is
        /// disposed on both paths.
        /// </summary>
        private void SetInvalidatedKeys()
        {
            var dialog = new DlgKeyInvalidation();
            dialog.InvalidatedKeys = _invalidatedKeys.ToArray();

            // Any result other than OK leaves the current list untouched.
            if (DialogResult.OK != dialog.ShowDialog(this))
            {
                dialog.Dispose();
                return;
            }

            _invalidatedKeys.Clear();
            _invalidatedKeys.AddRange(dialog.InvalidatedKeys);

            dialog.Dispose();
        }

        /// <summary>無効化するキーの情報をロードします。</summary>
        private void LoadInvalidatedKeys()
        {
            // Names are read comma-separated; unknown names are skipped, and an empty setting
            // yields one empty name that is skipped too.
            _invalidatedKeys.Clear();
            string str = Properties.Settings.Default.InvalidatedKeys;
            foreach (string name in str.Split(','))
                if (Enum.IsDefined(typeof(Keys), name))
                    _invalidatedKeys.Add((Keys)Enum.Parse(typeof(Keys), name));
        }

        /// <summary>無効化するキーの情報を保存します。</summary>
        private void SaveInvalidatedKeys()
        {
            // Stored as Keys names joined by commas, the format LoadInvalidatedKeys splits.
            string[] s = Array.ConvertAll(_invalidatedKeys.ToArray(), key => key.ToString());
            Properties.Settings.Default.InvalidatedKeys = string.Join(",", s);
        }

        /// <summary>
        /// Replaces any existing timer and hook, then starts a timer that creates the hook once
        /// after 1000 ms.
        /// </summary>
        private void PrepareHook()
        {
            // Tearing down first keeps only one hook alive when ClientStarted fires twice.
            if (_hookTimer != null)
                TerminateHook();

            _hookTimer = new Timer();
            _hookTimer.Interval = 1000;
            // The tick stores the hook in Tag and stops the timer, so exactly one hook is created
            // per timer.
            _hookTimer.Tick += (sender, e) =>
            {
                _hookTimer.Tag = CreateKeyHook();
                _hookTimer.Stop();
            };
            _hookTimer.Start();
        }

        /// <summary>
        /// Disposes the hook if the timer already created it, then the timer; if the client ends
        /// within the first second, Tag is still null and only the timer is removed.
        /// </summary>
        private void TerminateHook()
        {
            if (_hookTimer != null)
            {
                // Tag is null until the first tick.
                var hook = _hookTimer.Tag as KeyHook;
                if (hook != null)
                    hook.Dispose();
                _hookTimer.Stop();
                _hookTimer.Dispose();
                _hookTimer = null;
            }
        }


        // フックプロシージャです。
        private bool HookProc(ref KeyboardDllHook hookstruct)
        {
            // 無効化キーでない場合は無視します。
            if (!_invalidatedKeys.Contains(hookstruct.KeyCode))
                return false;

            // Returns true only when the key is in the list and the foreground window belongs to
            // the running client process; every other case returns false.
            var hwnd = GetForegroundWindow();
            if (hwnd == IntPtr.Zero)
                return false;

            int processId;
            GetWindowThreadProcessId(hwnd, out processId);

            var ecoProcess = EcoProcess.FindRunning();
            if (ecoProcess == null)
                return false;

            // Compares the foreground window's owning process with the running client's process.
            if (processId != ecoProcess.Process.Id)
                return false;

            return true;
        }

        /// <summary>
        /// Changing the value calls SetThreadExecutionState once per change; setting the same value
        /// twice does nothing.
        /// </summary>
        private bool Suspendable
        {
            get { return _suspendable; }
            set
            {
                if (_suspendable == value)
                    return;

                _suspendable = value;
                if (value)
                {
                    // ES_CONTINUOUS alone clears the earlier requirement and lets the system sleep
                    // again.
                    SetThreadExecutionState(ES_CONTINUOUS);
                }
                else
                {
                    // Keeps the system awake until cleared; ES_DISPLAY_REQUIRED is not included,
                    // so the display may still turn off.
                    SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
                }
            }
        }

        /// <summary>ウィンドウプロシージャです。</summary>
        protected override void WndProc(ref Message m)
        {
            // While the client runs, a query to end the session is answered with zero, which asks
            // Windows not to end it.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                if (!Suspendable)
                {
                    // Returns without calling the base procedure so the zero result is not
                    // overwritten.
                    m.Result = IntPtr.Zero;
                    return;
                }
            }
            // Lets SysMenu handle the ReadMe item added in the constructor; handled messages skip
            // the base procedure.
            if (SysMenu.Dispatch(this, ref m))
                return;
            base.WndProc(ref m);
        }


        #endregion

        /// <summary>
        /// Disposes the container holding the image list, tooltip and context menus; the key hook
        /// and its timer are released by TerminateHook.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates and lays out every control and connects each event handler used above; the form
        /// is 320 wide with the advanced panel collapsed, and lblOpenClose_Click widens it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.lblGungHoID = new System.Windows.Forms.Label();
            this.cmbGungHoID = new System.Windows.Forms.ComboBox();
            this.lblPass = new System.Windows.Forms.Label();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.lblAttrList = new System.Windows.Forms.Label();
            this.btnLaunch = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnSearchAttrID = new System.Windows.Forms.Button();
            this.chkDirect = new System.Windows.Forms.CheckBox();
            this.chkUpdate = new System.Windows.Forms.CheckBox();
            this.lblOpenClose = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.pnlAdv = new System.Windows.Forms.Panel();
            this.btnInvalidatingKey = new System.Windows.Forms.Button();
            this.lblInvalidatingKey = new System.Windows.Forms.Label();
            this.chkCmdPostUpdate = new System.Windows.Forms.CheckBox();
            this.chkCmdPreUpdate = new System.Windows.Forms.CheckBox();
            this.txtCmdPostExecute = new System.Windows.Forms.TextBox();
            this.lblCmdPostExecute = new System.Windows.Forms.Label();
            this.txtCmdPostUpdate = new System.Windows.Forms.TextBox();
            this.lblCmdPostUpdate = new System.Windows.Forms.Label();
            this.txtCmdPreUpdate = new System.Windows.Forms.TextBox();
            this.lblCmdPreUpdate = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkBackup = new System.Windows.Forms.CheckBox();
            this.btnSiteEco = new System.Windows.Forms.Button();
            this.btnSiteAC = new System.Windows.Forms.Button();
            this.btnSiteWiki = new PushDownButton();
            this.lstAttrList = new ListBoxEx();
            this.ctxAttrId = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuChargePoints = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator0 = new System.Windows.Forms.ToolStripSeparator();
            this.menuOpenEcoDir = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpenAttrDir = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuAliasSettingsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.siteWikiEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuEditWikiSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRefreshWiki = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRefreshPoints = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlAdv.SuspendLayout();
            this.ctxAttrId.SuspendLayout();
            this.siteWikiEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblGungHoID
            // 
            this.lblGungHoID.AutoSize = true;
            this.lblGungHoID.Location = new System.Drawing.Point(10, 15);
            this.lblGungHoID.Name = "lblGungHoID";
            this.lblGungHoID.Size = new System.Drawing.Size(58, 12);
            this.lblGungHoID.TabIndex = 0;
            this.lblGungHoID.Text = "GungHo&ID:";
            this.toolTip.SetToolTip(this.lblGungHoID, "ガンホーIDを入力します");
            // 
            // cmbGungHoID
            // 
            this.cmbGungHoID.FormattingEnabled = true;
            this.cmbGungHoID.Location = new System.Drawing.Point(89, 12);
            this.cmbGungHoID.Name = "cmbGungHoID";
            this.cmbGungHoID.Size = new System.Drawing.Size(220, 20);
            this.cmbGungHoID.TabIndex = 1;
            this.toolTip.SetToolTip(this.cmbGungHoID, "ガンホーIDを入力します");
            this.cmbGungHoID.SelectedIndexChanged += new System.EventHandler(this.cmbGungHoID_SelectedIndexChanged);
            this.cmbGungHoID.Click += new System.EventHandler(this.cmbGungHoID_Click);
            // 
            // lblPass
            // 
            this.lblPass.AutoSize = true;
            this.lblPass.Location = new System.Drawing.Point(10, 41);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new System.Drawing.Size(56, 12);
            this.lblPass.TabIndex = 2;
            this.lblPass.Text = "&Password:";
            this.toolTip.SetToolTip(this.lblPass, "ガンホーIDのパスワードを入力します");
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(89, 38);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(220, 19);
            this.txtPass.TabIndex = 3;
            this.toolTip.SetToolTip(this.txtPass, "ガンホーIDのパスワードを入力します");
            // 
            // lblAttrList
            // 
            this.lblAttrList.AutoSize = true;
            this.lblAttrList.Location = new System.Drawing.Point(10, 67);
            this.lblAttrList.Name = "lblAttrList";
            this.lblAttrList.Size = new System.Drawing.Size(114, 12);
            this.lblAttrList.TabIndex = 4;
            this.lblAttrList.Text = "アトラクションID一覧(&L):";
            this.toolTip.SetToolTip(this.lblAttrList, "ガンホーID内の、ECOのアカウントの一覧です");
            // 
            // btnLaunch
            // 
            this.btnLaunch.Enabled = false;
            this.btnLaunch.Location = new System.Drawing.Point(141, 281);
            this.btnLaunch.Name = "btnLaunch";
            this.btnLaunch.Size = new System.Drawing.Size(81, 38);
            this.btnLaunch.TabIndex = 7;
            this.btnLaunch.Text = "起動(&E)";
            this.toolTip.SetToolTip(this.btnLaunch, "選択中のアトラクションIDでECOにログインします");
            this.btnLaunch.UseVisualStyleBackColor = true;
            this.btnLaunch.Click += new System.EventHandler(this.btnLaunch_Click);
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = new System.Drawing.Point(228, 281);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(81, 38);
            this.btnExit.TabIndex = 8;
            this.btnExit.Text = "終了(&X)";
            this.toolTip.SetToolTip(this.btnExit, "EcoLoginWizardを終了します");
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnSearchAttrID
            // 
            this.btnSearchAttrID.Location = new System.Drawing.Point(150, 63);
            this.btnSearchAttrID.Name = "btnSearchAttrID";
            this.btnSearchAttrID.Size = new System.Drawing.Size(72, 20);
            this.btnSearchAttrID.TabIndex = 6;
            this.btnSearchAttrID.Text = "検索(&S)";
            this.toolTip.SetToolTip(this.btnSearchAttrID, "ガンホーID内の、ECOのアカウントの一覧を更新します");
            this.btnSearchAttrID.UseVisualStyleBackColor = true;
            this.btnSearchAttrID.Click += new System.EventHandler(this.btnSearchAttrID_Click);
            // 
            // chkDirect
            // 
            this.chkDirect.AutoSize = true;
            this.chkDirect.Location = new System.Drawing.Point(12, 281);
            this.chkDirect.Name = "chkDirect";
            this.chkDirect.Size = new System.Drawing.Size(88, 16);
            this.chkDirect.TabIndex = 10;
            this.chkDirect.Text = "直接起動(&D)";
            this.toolTip.SetToolTip(this.chkDirect, "ランチャーを介さずにECOを起動します");
            this.chkDirect.UseVisualStyleBackColor = true;
            this.chkDirect.CheckedChanged += new System.EventHandler(this.chkDirect_CheckedChanged);
            // 
            // chkUpdate
            // 
            this.chkUpdate.AutoSize = true;
            this.chkUpdate.Enabled = false;
            this.chkUpdate.Location = new System.Drawing.Point(28, 303);
            this.chkUpdate.Name = "chkUpdate";
            this.chkUpdate.Size = new System.Drawing.Size(107, 16);
            this.chkUpdate.TabIndex = 11;
            this.chkUpdate.Text = "Updateチェック(&C)";
            this.toolTip.SetToolTip(this.chkUpdate, "アップデートがある時のみランチャーを用います");
            this.chkUpdate.UseVisualStyleBackColor = true;
            // 
            // lblOpenClose
            // 
            this.lblOpenClose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblOpenClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblOpenClose.ImageIndex = 0;
            this.lblOpenClose.ImageList = this.imageList;
            this.lblOpenClose.Location = new System.Drawing.Point(310, 0);
            this.lblOpenClose.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblOpenClose.Name = "lblOpenClose";
            this.lblOpenClose.Size = new System.Drawing.Size(10, 364);
            this.lblOpenClose.TabIndex = 12;
            this.lblOpenClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip.SetToolTip(this.lblOpenClose, "高度な設定");
            this.lblOpenClose.Click += new System.EventHandler(this.lblOpenClose_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "open");
            this.imageList.Images.SetKeyName(1, "close");
            // 
            // pnlAdv
            // 
            this.pnlAdv.Controls.Add(this.btnInvalidatingKey);
            this.pnlAdv.Controls.Add(this.lblInvalidatingKey);
            this.pnlAdv.Controls.Add(this.chkCmdPostUpdate);
            this.pnlAdv.Controls.Add(this.chkCmdPreUpdate);
            this.pnlAdv.Controls.Add(this.txtCmdPostExecute);
            this.pnlAdv.Controls.Add(this.lblCmdPostExecute);
            this.pnlAdv.Controls.Add(this.txtCmdPostUpdate);
            this.pnlAdv.Controls.Add(this.lblCmdPostUpdate);
            this.pnlAdv.Controls.Add(this.txtCmdPreUpdate);
            this.pnlAdv.Controls.Add(this.lblCmdPreUpdate);
            this.pnlAdv.Enabled = false;
            this.pnlAdv.Location = new System.Drawing.Point(324, 12);
            this.pnlAdv.Name = "pnlAdv";
            this.pnlAdv.Size = new System.Drawing.Size(281, 338);
            this.pnlAdv.TabIndex = 13;
            // 
            // btnInvalidatingKey
            // 
            this.btnInvalidatingKey.Location = new System.Drawing.Point(206, 198);
            this.btnInvalidatingKey.Name = "btnInvalidatingKey";
            this.btnInvalidatingKey.Size = new System.Drawing.Size(75, 23);
            this.btnInvalidatingKey.TabIndex = 9;
            this.btnInvalidatingKey.Text = "選択...";
            this.btnInvalidatingKey.UseVisualStyleBackColor = true;
            this.btnInvalidatingKey.Click += new System.EventHandler(this.btnInvalidatingKey_Click);
            // 
            // lblInvalidatingKey
            // 
            this.lblInvalidatingKey.AutoSize = true;
            this.lblInvalidatingKey.Location = new System.Drawing.Point(0, 203);
            this.lblInvalidatingKey.Name = "lblInvalidatingKey";
            this.lblInvalidatingKey.Size = new System.Drawing.Size(166, 12);
            this.lblInvalidatingKey.TabIndex = 8;
            this.lblInvalidatingKey.Text = "ECO起動時に無効化するキー(&V):";
            this.toolTip.SetToolTip(this.lblInvalidatingKey, "ECO終了後に実行するコマンドラインです\r\nECO終了以前にEcoLoginWizardが終了した場合、コマンドラインは実行されません");
            // 
            // chkCmdPostUpdate
            // 
            this.chkCmdPostUpdate.AutoSize = true;
            this.chkCmdPostUpdate.Enabled = false;
            this.chkCmdPostUpdate.Location = new System.Drawing.Point(15, 115);
            this.chkCmdPostUpdate.Name = "chkCmdPostUpdate";
            this.chkCmdPostUpdate.Size = new System.Drawing.Size(272, 16);
            this.chkCmdPostUpdate.TabIndex = 5;
            this.chkCmdPostUpdate.Text = "失敗時にクライアントを起動しない(現在は使用不能)";
            this.toolTip.SetToolTip(this.chkCmdPostUpdate, "コマンドラインが異常終了を返した時、クライアントを起動しません(現在はECO起動後に実行されるため無視)");
            this.chkCmdPostUpdate.UseVisualStyleBackColor = true;
            // 
            // chkCmdPreUpdate
            // 
            this.chkCmdPreUpdate.AutoSize = true;
            this.chkCmdPreUpdate.Location = new System.Drawing.Point(15, 40);
            this.chkCmdPreUpdate.Name = "chkCmdPreUpdate";
            this.chkCmdPreUpdate.Size = new System.Drawing.Size(182, 16);
            this.chkCmdPreUpdate.TabIndex = 2;
            this.chkCmdPreUpdate.Text = "失敗時にクライアントを起動しない";
            this.toolTip.SetToolTip(this.chkCmdPreUpdate, "コマンドラインが異常終了を返した時、クライアントを起動しません");
            this.chkCmdPreUpdate.UseVisualStyleBackColor = true;
            // 
            // txtCmdPostExecute
            // 
            this.txtCmdPostExecute.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtCmdPostExecute.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txtCmdPostExecute.Location = new System.Drawing.Point(0, 165);
            this.txtCmdPostExecute.Name = "txtCmdPostExecute";
            this.txtCmdPostExecute.Size = new System.Drawing.Size(281, 19);
            this.txtCmdPostExecute.TabIndex = 7;
            this.toolTip.SetToolTip(this.txtCmdPostExecute, "ECO終了後に実行するコマンドラインです\r\nECO終了以前にEcoLoginWizardが終了した場合、コマンドラインは実行されません");
            // 
            // lblCmdPostExecute
            // 
            this.lblCmdPostExecute.AutoSize = true;
            this.lblCmdPostExecute.Location = new System.Drawing.Point(0, 150);
            this.lblCmdPostExecute.Name = "lblCmdPostExecute";
            this.lblCmdPostExecute.Size = new System.Drawing.Size(119, 12);
            this.lblCmdPostExecute.TabIndex = 6;
            this.lblCmdPostExecute.Text = "終了後コマンドライン(&F):";
            this.toolTip.SetToolTip(this.lblCmdPostExecute, "ECO終了後に実行するコマンドラインです\r\nECO終了以前にEcoLoginWizardが終了した場合、コマンドラインは実行されません");
            // 
            // txtCmdPostUpdate
            // 
            this.txtCmdPostUpdate.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtCmdPostUpdate.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txtCmdPostUpdate.Location = new System.Drawing.Point(0, 90);
            this.txtCmdPostUpdate.Name = "txtCmdPostUpdate";
            this.txtCmdPostUpdate.Size = new System.Drawing.Size(281, 19);
            this.txtCmdPostUpdate.TabIndex = 4;
            this.toolTip.SetToolTip(this.txtCmdPostUpdate, "アップデート後に実行するコマンドラインです(直接起動時は無視)\r\nランチャー終了以前にEcoLoginWizardが終了した場合、コマンドラインは実行されません");
            // 
            // lblCmdPostUpdate
            // 
            this.lblCmdPostUpdate.AutoSize = true;
            this.lblCmdPostUpdate.Location = new System.Drawing.Point(0, 75);
            this.lblCmdPostUpdate.Name = "lblCmdPostUpdate";
            this.lblCmdPostUpdate.Size = new System.Drawing.Size(149, 12);
            this.lblCmdPostUpdate.TabIndex = 3;
            this.lblCmdPostUpdate.Text = "アップデート後コマンドライン(&A):";
            this.toolTip.SetToolTip(this.lblCmdPostUpdate, "アップデート後に実行するコマンドラインです(直接起動時は無視)\r\nランチャー終了以前にEcoLoginWizardが終了した場合、コマンドラインは実行されません");
            // 
            // txtCmdPreUpdate
            // 
            this.txtCmdPreUpdate.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtCmdPreUpdate.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txtCmdPreUpdate.Location = new System.Drawing.Point(0, 15);
            this.txtCmdPreUpdate.Name = "txtCmdPreUpdate";
            this.txtCmdPreUpdate.Size = new System.Drawing.Size(281, 19);
            this.txtCmdPreUpdate.TabIndex = 1;
            this.toolTip.SetToolTip(this.txtCmdPreUpdate, "ランチャー実行前(直接起動時はECO起動前)に実行するコマンドラインです");
            // 
            // lblCmdPreUpdate
            // 
            this.lblCmdPreUpdate.AutoSize = true;
            this.lblCmdPreUpdate.Location = new System.Drawing.Point(0, 0);
            this.lblCmdPreUpdate.Name = "lblCmdPreUpdate";
            this.lblCmdPreUpdate.Size = new System.Drawing.Size(149, 12);
            this.lblCmdPreUpdate.TabIndex = 0;
            this.lblCmdPreUpdate.Text = "アップデート前コマンドライン(&U):";
            this.toolTip.SetToolTip(this.lblCmdPreUpdate, "ランチャー実行前(直接起動時はECO起動前)に実行するコマンドラインです");
            // 
            // chkBackup
            // 
            this.chkBackup.AutoCheck = false;
            this.chkBackup.AutoSize = true;
            this.chkBackup.Location = new System.Drawing.Point(12, 259);
            this.chkBackup.Name = "chkBackup";
            this.chkBackup.Size = new System.Drawing.Size(232, 16);
            this.chkBackup.TabIndex = 9;
            this.chkBackup.Text = "アカウントごとに設定・ログ等を入れ替える(&B)";
            this.toolTip.SetToolTip(this.chkBackup, "設定やログをアカウント毎に別々に設定できるようにします\r\nこの機能は本ソフトから起動する場合にのみ有効です");
            this.chkBackup.UseVisualStyleBackColor = true;
            this.chkBackup.Click += new System.EventHandler(this.chkBackup_Click);
            // 
            // btnSiteEco
            // 
            this.btnSiteEco.Location = new System.Drawing.Point(12, 325);
            this.btnSiteEco.Name = "btnSiteEco";
            this.btnSiteEco.Size = new System.Drawing.Size(95, 25);
            this.btnSiteEco.TabIndex = 14;
            this.btnSiteEco.Tag = "";
            this.btnSiteEco.Text = "公式サイト";
            this.toolTip.SetToolTip(this.btnSiteEco, "エミル・クロニクル・オンライン 公式サイト\r\nhttp://www.econline.jp/members.html");
            this.btnSiteEco.UseVisualStyleBackColor = true;
            this.btnSiteEco.Click += new System.EventHandler(this.btnSiteEco_Click);
            // 
            // btnSiteAC
            // 
            this.btnSiteAC.Location = new System.Drawing.Point(113, 325);
            this.btnSiteAC.Name = "btnSiteAC";
            this.btnSiteAC.Size = new System.Drawing.Size(95, 25);
            this.btnSiteAC.TabIndex = 15;
            this.btnSiteAC.Text = "ｱﾄﾗｸｼｮﾝｾﾝﾀｰ";
            this.toolTip.SetToolTip(this.btnSiteAC, "ガンホー アトラクションセンター\r\nhttps://member.gungho.jp/front/guest/login.aspx");
            this.btnSiteAC.UseVisualStyleBackColor = true;
            this.btnSiteAC.Click += new System.EventHandler(this.btnSiteAC_Click);
            // 
            // btnSiteWiki
            // 
            this.btnSiteWiki.Location = new System.Drawing.Point(214, 325);
            this.btnSiteWiki.Name = "btnSiteWiki";
            this.btnSiteWiki.Size = new System.Drawing.Size(95, 25);
            this.btnSiteWiki.TabIndex = 16;
            this.btnSiteWiki.Text = "ECO-Wiki";
            this.toolTip.SetToolTip(this.btnSiteWiki, "ECO-Wiki\r\nhttp://ec.gamedb.info/wiki/");
            this.btnSiteWiki.UseVisualStyleBackColor = true;
            this.btnSiteWiki.Click += new System.EventHandler(this.btnSiteWiki_Click);
            this.btnSiteWiki.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSiteWiki_MouseDown);
            // 
            // lstAttrList
            // 
            this.lstAttrList.AllowDrop = true;
            this.lstAttrList.CanDragItem = true;
            this.lstAttrList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstAttrList.FormattingEnabled = true;
            this.lstAttrList.ItemHeight = 32;
            this.lstAttrList.Location = new System.Drawing.Point(12, 89);
            this.lstAttrList.Name = "lstAttrList";
            this.lstAttrList.Size = new System.Drawing.Size(297, 164);
            this.lstAttrList.TabIndex = 5;
            this.toolTip.SetToolTip(this.lstAttrList, "ガンホーID内の、ECOのアカウントの一覧です");
            this.lstAttrList.ItemDragMoved += new System.EventHandler(this.lstAttrList_ItemDragMoved);
            this.lstAttrList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstAttrList_DrawItem);
            this.lstAttrList.SelectedIndexChanged += new System.EventHandler(this.lstAttrList_SelectedIndexChanged);
            this.lstAttrList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstAttrList_MouseDoubleClick);
            this.lstAttrList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstAttrList_MouseDown);
            // 
            // ctxAttrId
            // 
            this.ctxAttrId.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuChargePoints,
            this.menuRefreshPoints,
            this.menuSeparator0,
            this.menuOpenEcoDir,
            this.menuOpenAttrDir,
            this.menuSeparator1,
            this.menuAliasSettingsMenu});
            this.ctxAttrId.Name = "ctxAttrId";
            this.ctxAttrId.Size = new System.Drawing.Size(299, 148);
            this.ctxAttrId.Opening += new System.ComponentModel.CancelEventHandler(this.ctxAttrId_Opening);
            // 
            // menuChargePoints
            // 
            this.menuChargePoints.Name = "menuChargePoints";
            this.menuChargePoints.Size = new System.Drawing.Size(298, 22);
            this.menuChargePoints.Text = "ショップポイントのチャージ(&C)...";
            this.menuChargePoints.ToolTipText = "ショップポイント購入画面を開きます";
            this.menuChargePoints.Click += new System.EventHandler(this.menuChargePoints_Click);
            // 
            // menuSeparator0
            // 
            this.menuSeparator0.Name = "menuSeparator0";
            this.menuSeparator0.Size = new System.Drawing.Size(295, 6);
            // 
            // menuOpenEcoDir
            // 
            this.menuOpenEcoDir.Name = "menuOpenEcoDir";
            this.menuOpenEcoDir.Size = new System.Drawing.Size(298, 22);
            this.menuOpenEcoDir.Text = "ECOフォルダを開く(&E)";
            this.menuOpenEcoDir.ToolTipText = "ECOのインストールフォルダを開きます";
            this.menuOpenEcoDir.Click += new System.EventHandler(this.menuOpenEcoDir_Click);
            // 
            // menuOpenAttrDir
            // 
            this.menuOpenAttrDir.Name = "menuOpenAttrDir";
            this.menuOpenAttrDir.Size = new System.Drawing.Size(298, 22);
            this.menuOpenAttrDir.Text = "アカウント設定フォルダを開く(&A)";
            this.menuOpenAttrDir.ToolTipText = "アカウントの設定を保存するフォルダを開きます";
            this.menuOpenAttrDir.Click += new System.EventHandler(this.menuOpenAttrDir_Click);
            // 
            // menuSeparator1
            // 
            this.menuSeparator1.Name = "menuSeparator1";
            this.menuSeparator1.Size = new System.Drawing.Size(295, 6);
            this.menuSeparator1.Visible = false;
            // 
            // menuAliasSettingsMenu
            // 
            this.menuAliasSettingsMenu.Name = "menuAliasSettingsMenu";
            this.menuAliasSettingsMenu.Size = new System.Drawing.Size(298, 22);
            this.menuAliasSettingsMenu.Text = "アカウント内使い分け(&S)...";
            this.menuAliasSettingsMenu.Visible = false;
            this.menuAliasSettingsMenu.Click += new System.EventHandler(this.menuAliasSettingsMenu_Click);
            // 
            // siteWikiEdit
            // 
            this.siteWikiEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuEditWikiSubMenu,
            this.menuRefreshWiki});
            this.siteWikiEdit.Name = "siteWikiEdit";
            this.siteWikiEdit.Size = new System.Drawing.Size(214, 48);
            // 
            // menuEditWikiSubMenu
            // 
            this.menuEditWikiSubMenu.Name = "menuEditWikiSubMenu";
            this.menuEditWikiSubMenu.Size = new System.Drawing.Size(213, 22);
            this.menuEditWikiSubMenu.Text = "サブメニューの編集(&E)...";
            this.menuEditWikiSubMenu.Click += new System.EventHandler(this.menuEditWikiSubMenu_Click);
            // 
            // menuRefreshWiki
            // 
            this.menuRefreshWiki.Name = "menuRefreshWiki";
            this.menuRefreshWiki.Size = new System.Drawing.Size(213, 22);
            this.menuRefreshWiki.Text = "再読み込み(&R)";
            this.menuRefreshWiki.Click += new System.EventHandler(this.menuRefreshWiki_Click);
            // 
            // menuRefreshPoints
            // 
            this.menuRefreshPoints.Name = "menuRefreshPoints";
            this.menuRefreshPoints.Size = new System.Drawing.Size(298, 22);
            this.menuRefreshPoints.Text = "ショップポイントを最新の情報に更新(&S)";
            this.menuRefreshPoints.Click += new System.EventHandler(this.menuRefreshPoints_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnLaunch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(320, 362);
            this.Controls.Add(this.btnSiteWiki);
            this.Controls.Add(this.btnSiteAC);
            this.Controls.Add(this.btnSiteEco);
            this.Controls.Add(this.chkBackup);
            this.Controls.Add(this.pnlAdv);
            this.Controls.Add(this.chkUpdate);
            this.Controls.Add(this.chkDirect);
            this.Controls.Add(this.lblOpenClose);
            this.Controls.Add(this.lstAttrList);
            this.Controls.Add(this.btnSearchAttrID);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnLaunch);
            this.Controls.Add(this.lblAttrList);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.lblPass);
            this.Controls.Add(this.cmbGungHoID);
            this.Controls.Add(this.lblGungHoID);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.Text = "EcoLoginWizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoginForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginForm_FormClosed);
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.Shown += new System.EventHandler(this.LoginForm_Shown);
            this.pnlAdv.ResumeLayout(false);
            this.pnlAdv.PerformLayout();
            this.ctxAttrId.ResumeLayout(false);
            this.siteWikiEdit.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
