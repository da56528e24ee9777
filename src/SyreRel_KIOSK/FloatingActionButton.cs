/*
 * Round button painted by hand: OnPaint fills a circle of the control's size and centers the menu
 * glyph from the icon font at half the control's height. Each click raises ShowMenuRequested after
 * the base click handling.
 */
using System.Drawing.Drawing2D;

namespace Pt.SyreRel.Kiosk;

public class FloatingActionButton : Control
{
    private const string MENU_ICON = "\u2630";

    public event EventHandler? ShowMenuRequested;

    public FloatingActionButton()
    {
        SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint |
                 ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                 ControlStyles.ResizeRedraw, true);
        Cursor = Cursors.Hand;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // One pixel less on the right and bottom keeps the outline within the control; a
        // non-square control draws an ellipse.
        var circle = new Rectangle(0, 0, Width - 1, Height - 1);
        using var brush = new SolidBrush(Color.FromArgb(0, 15, 158));
        e.Graphics.FillEllipse(brush, circle);

        using var font = FontManager.GetIconFont(Height / 2f);
        using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        e.Graphics.DrawString(MENU_ICON, font, Brushes.White, circle, format);
    }

    protected override void OnClick(EventArgs e)
    {
        base.OnClick(e);
        ShowMenuRequested?.Invoke(this, EventArgs.Empty);
    }
}
