/*
 * Adds items to a form's window system menu through user32 and routes the WM_SYSCOMMAND messages
 * they produce back to those items. FromForm keeps one SysMenu per form in a static map and drops
 * it when the form is disposed. Append gives each item the next command ID and registers it with
 * AppendMenu. The form's message loop must pass each message to Dispatch, which finds the item by
 * its masked ID and raises its Click.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    /// <summary>
    /// ウィンドウのシステムメニューに項目を追加します。
    /// </summary>
    internal class SysMenu
    {
        [DllImport("user32")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);

        private const uint MF_STRING = 0x00000000;
        private const int WM_SYSCOMMAND = 0x0112;

        // アプリケーションのコマンド ID は 0xF000 未満で、下位 4 ビットは Windows が使います。
        private static int _nextId = 0x1000;
        /// <summary>
        /// One entry per form, so repeated FromForm calls for the same form share one menu handle
        /// and one item list.
        /// </summary>
        private static readonly Dictionary<Form, SysMenu> _menus = new Dictionary<Form, SysMenu>();

        private readonly IntPtr _handle;
        private readonly List<SysMenuItem> _items = new List<SysMenuItem>();

        private SysMenu(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>フォームのシステムメニューを取得します。</summary>
        public static SysMenu FromForm(Form form)
        {
            SysMenu menu;
            if (!_menus.TryGetValue(form, out menu))
            {
                // GetSystemMenu with false returns the menu the window shows, so appended items
                // become visible; reading form.Handle creates the window if it does not exist yet.
                menu = new SysMenu(GetSystemMenu(form.Handle, false));
                _menus.Add(form, menu);
                // Without this removal the static map would keep every disposed form reachable.
                form.Disposed += (sender, e) => _menus.Remove(form);
            }
            return menu;
        }

        /// <summary>項目を末尾に追加します。</summary>
        public SysMenuItem Append(string text)
        {
            var item = new SysMenuItem(_nextId);
            // The counter is static, so IDs are unique across all forms and go 0x1000, 0x1010,
            // 0x1020, keeping the low four bits zero.
            _nextId += 0x10;
            AppendMenu(_handle, MF_STRING, new UIntPtr((uint)item.Id), text);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// WM_SYSCOMMAND がフォームに追加した項目のものなら、その項目の Click を発生させて true を返します。
        /// </summary>
        public static bool Dispatch(Form form, ref Message m)
        {
            SysMenu menu;
            if (m.Msg != WM_SYSCOMMAND || !_menus.TryGetValue(form, out menu))
                return false;
            // For example, wParam 0x1013 masks to 0x1010, which is the second item appended.
            var id = (int)(m.WParam.ToInt64() & 0xFFF0);
            var item = menu._items.Find(i => i.Id == id);
            if (item == null)
                return false;
            item.OnClick();
            return true;
        }
    }

    /// <summary>システムメニューに追加した項目です。</summary>
    internal class SysMenuItem
    {
        internal SysMenuItem(int id)
        {
            Id = id;
        }

        internal int Id { get; private set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }
}
