using System;
using System.Drawing;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    /// <summary>
    /// 項目を左ボタンでドラッグして並べ替えられるリストボックスです。
    /// </summary>
    internal class ListBoxEx : ListBox
    {
        private int _dragIndex = -1;
        private Rectangle _dragBox = Rectangle.Empty;

        /// <summary>項目のドラッグによる移動を許可するかどうかを取得・設定します。</summary>
        public bool CanDragItem { get; set; }

        /// <summary>ドラッグで項目が移動された後に発生します。</summary>
        public event EventHandler ItemDragMoved;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragIndex = -1;
            if (!CanDragItem || e.Button != MouseButtons.Left)
                return;
            var index = IndexFromPoint(e.Location);
            if (index < 0)
                return;
            var size = SystemInformation.DragSize;
            _dragIndex = index;
            _dragBox = new Rectangle(e.X - size.Width / 2, e.Y - size.Height / 2, size.Width, size.Height);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragIndex < 0 || (e.Button & MouseButtons.Left) == 0 || _dragBox.Contains(e.Location))
                return;
            DoDragDrop(Items[_dragIndex], DragDropEffects.Move);
            _dragIndex = -1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragIndex = -1;
            base.OnMouseUp(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = (_dragIndex < 0) ? DragDropEffects.None : DragDropEffects.Move;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (_dragIndex < 0)
                return;
            var to = IndexFromPoint(PointToClient(new Point(e.X, e.Y)));
            if (to < 0)
                to = Items.Count - 1;
            MoveItem(_dragIndex, to);
        }

        private void MoveItem(int from, int to)
        {
            if (from == to)
                return;
            var item = Items[from];
            BeginUpdate();
            Items.RemoveAt(from);
            Items.Insert(to, item);
            SelectedIndex = to;
            EndUpdate();
            if (ItemDragMoved != null)
                ItemDragMoved(this, EventArgs.Empty);
        }
    }
}
