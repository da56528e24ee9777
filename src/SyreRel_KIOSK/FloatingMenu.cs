/*
 * Touch menu in a four-by-two grid: zoom out, a zoom label, zoom in, reset, refresh, configure,
 * exit and close, added in that order and filled row by row. The buttons act on nothing
 * themselves; each only raises its event. The owner calls UpdateZoomValue to keep the label
 * matching the zoom it applies.
 */
namespace Pt.SyreRel.Kiosk;

public class FloatingMenu : UserControl
{
    private readonly Label _zoomLabel;

    public event EventHandler? CloseRequested;
    public event EventHandler? ZoomInRequested;
    public event EventHandler? ZoomOutRequested;
    public event EventHandler? ResetZoomRequested;
    public event EventHandler? RefreshRequested;
    public event EventHandler? ConfigRequested;
    public event EventHandler? ExitRequested;

    public FloatingMenu()
    {
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 2 };
        for (var i = 0; i < 4; i++) layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
        for (var i = 0; i < 2; i++) layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

        _zoomLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "100%" };

        layout.Controls.Add(CreateButton("\u2212", "Diminuir", () => ZoomOutRequested));
        layout.Controls.Add(_zoomLabel);
        layout.Controls.Add(CreateButton("+", "Aumentar", () => ZoomInRequested));
        layout.Controls.Add(CreateButton("\u27F2", "Repor", () => ResetZoomRequested));
        layout.Controls.Add(CreateButton("\u21BB", "Atualizar", () => RefreshRequested));
        layout.Controls.Add(CreateButton("\u2699", "Configurar", () => ConfigRequested));
        layout.Controls.Add(CreateButton("\u21E5", "Sair", () => ExitRequested));
        layout.Controls.Add(CreateButton("\u2715", "Fechar", () => CloseRequested));
        Controls.Add(layout);
    }

    public void UpdateZoomValue(double zoom)
    {
        // Shows whole percent with no decimal separator: 1.2 gives '120%', 0.1 gives '10%'.
        _zoomLabel.Text = $"{zoom * 100:0}%";
    }

    private Button CreateButton(string icon, string text, Func<EventHandler?> requested)
    {
        // Each glyph is drawn once, in dark blue on a white 32-pixel square bitmap, which the
        // button shows above its caption.
        var image = new Bitmap(32, 32);
        using (var graphics = Graphics.FromImage(image))
        using (var font = FontManager.GetIconFont(24))
        using (var brush = new SolidBrush(Color.FromArgb(0, 15, 158)))
        using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
        {
            graphics.Clear(Color.White);
            graphics.DrawString(icon, font, brush, new Rectangle(0, 0, 32, 32), format);
        }

        var button = new Button
        {
            Dock = DockStyle.Fill,
            FlatStyle = FlatStyle.Flat,
            Image = image,
            Text = text,
            TextImageRelation = TextImageRelation.ImageAboveText
        };
        button.FlatAppearance.BorderSize = 0;
        // requested() reads the event at click time. Reading it at construction would capture
        // null, as nothing can have subscribed inside the constructor.
        button.Click += (_, __) => requested()?.Invoke(this, EventArgs.Empty);
        return button;
    }
}
