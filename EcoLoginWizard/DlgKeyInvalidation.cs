using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    /// <summary>
    /// ECO の起動中に無効化するキーを選ぶダイアログです。
    /// </summary>
    internal class DlgKeyInvalidation : Form
    {
        private readonly CheckedListBox _list = new CheckedListBox();

        public DlgKeyInvalidation()
        {
            Text = "無効化するキー";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(220, 300);

            _list.CheckOnClick = true;
            _list.Location = new Point(12, 12);
            _list.Size = new Size(196, 240);
            // 修飾キーのフラグやマスクを除いた、キーコードそのものの値を並べます。
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
            {
                if (key != Keys.None && (key & ~Keys.KeyCode) == 0 && !_list.Items.Contains(key))
                    _list.Items.Add(key);
            }
            Controls.Add(_list);

            var ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(52, 264);
            Controls.Add(ok);
            AcceptButton = ok;

            var cancel = new Button();
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(133, 264);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        /// <summary>チェックされたキーを取得・設定します。</summary>
        public Keys[] InvalidatedKeys
        {
            get
            {
                var keys = new List<Keys>();
                foreach (Keys key in _list.CheckedItems)
                    keys.Add(key);
                return keys.ToArray();
            }
            set
            {
                for (int i = 0; i < _list.Items.Count; i++)
                    _list.SetItemChecked(i, Array.IndexOf(value, (Keys)_list.Items[i]) >= 0);
            }
        }
    }
}
