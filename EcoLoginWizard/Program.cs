/*
 * Reads three optional "/key:value" arguments and starts a single LoginForm, guarded by a named
 * mutex. If another instance already holds the mutex, it shows a warning only when any argument
 * was given, then restores and brings forward the other process's window instead of opening a
 * second form.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    static class Program
    {
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        private const int SW_NORMAL = 1;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string ghid = "";
            string pass = "";
            string atid = "";
            // Each argument is matched by its prefix, and Substring(6) drops the six-character
            // prefix, so "/ghid:abc" gives "abc". A repeated key keeps its last value, and
            // unmatched arguments are ignored.
            foreach (string s in args)
            {
                if (s.StartsWith("/ghid:"))
                    ghid = s.Substring(6);
                else if (s.StartsWith("/pass:"))
                    pass = s.Substring(6);
                else if (s.StartsWith("/atid:"))
                    atid = s.Substring(6);
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //多重起動防止
            using (Mutex mutex = new Mutex(false, Application.ProductName))
                if (mutex.WaitOne(0, false))
                {
                    // WaitOne(0, false) returns at once, and the form runs only when this process
                    // gained the mutex named after the product.
                    Application.Run(new LoginForm(ghid, pass, atid));
                }
                else
                {
                    //多重起動を警告
                    if (!string.IsNullOrEmpty(ghid) || !string.IsNullOrEmpty(pass) || !string.IsNullOrEmpty(atid))
                    {
                        System.Windows.Forms.MessageBox.Show("既に他の EcoLoginWizard が実行中です。",
                            "EcoLoginWizard エラー",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    ShowPrevProcess();
                }
        }
        /// <summary>
        /// Returns true after restoring and activating the main window of the first other process
        /// with this process's name, or false when there is none.
        /// </summary>
        static bool ShowPrevProcess()
        {
            System.Diagnostics.Process cur =
                System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] ps =
                System.Diagnostics.Process.GetProcessesByName(cur.ProcessName);
            foreach (System.Diagnostics.Process p in ps)
            {
                // Skips the current process, which shares the name.
                if (p.Id != cur.Id)
                {
                    //メインウィンドウを元に戻す
                    ShowWindow(p.MainWindowHandle, SW_NORMAL);
                    //メインウィンドウをアクティブにする
                    SetForegroundWindow(p.MainWindowHandle);
                    return true;
                }
            }
            return false;
        }

    }
}
