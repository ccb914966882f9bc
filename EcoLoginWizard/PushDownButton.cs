using System;
using System.Drawing;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    /// <summary>
    /// 押し続けるとボタンの下にメニューを表示するボタンです。普通のクリックは Click のままです。
    /// </summary>
    internal class PushDownButton : Button
    {
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();
        private readonly Timer _timer = new Timer();
        private bool _menuShown;

        public PushDownButton()
        {
            // The menu opens after the button has been held for 500 ms. A release before that
            // stops the timer, so only Click fires.
            _timer.Interval = 500;
            _timer.Tick += (sender, e) => ShowMenu();
        }

        /// <summary>押し続けたときに表示するメニューの項目です。</summary>
        public ToolStripItemCollection Items
        {
            get { return _menu.Items; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The flag is cleared on every press. A menu press that never reached OnClick
            // therefore cannot swallow the next ordinary click.
            _menuShown = false;
            if (e.Button == MouseButtons.Left)
                _timer.Start();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _timer.Stop();
            base.OnMouseUp(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // メニューを表示したときの押下はクリックとして扱いません。
            if (_menuShown)
            {
                _menuShown = false;
                return;
            }
            base.OnClick(e);
        }

        private void ShowMenu()
        {
            _timer.Stop();
            _menuShown = true;
            // This releases the mouse capture that the press took, so the menu that opens next
            // gets the mouse input instead of the button.
            Capture = false;
            // (0, Height) in client coordinates is the button's bottom-left corner, so the menu
            // opens just below the button.
            _menu.Show(this, new Point(0, Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
                _menu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
