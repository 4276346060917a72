namespace WELRETRO.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A tree view that ignores a double-click on a check box. The plain tree view toggles the box
    /// twice on a double-click but raises the check events once, so the box and Checked disagree.
    /// </summary>
    public class HotFixTreeView : TreeView
    {
        private const int WM_LBUTTONDBLCLK = 0x0203;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK)
            {
                int position = m.LParam.ToInt32();
                TreeViewHitTestInfo info = this.HitTest(new Point((short)(position & 0xFFFF), (short)(position >> 16)));
                if (info.Location == TreeViewHitTestLocations.StateImage)
                {
                    m.Result = IntPtr.Zero;
                    return;
                }
            }
            base.WndProc(ref m);
        }
    }
}
