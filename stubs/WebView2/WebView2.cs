// Stand-in for WebView2 (Microsoft.Web.WebView2.WinForms.WebView2): draws the page's text, scaled by ZoomFactor.
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms;

public class WebView2 : Control, System.ComponentModel.ISupportInitialize
{
    private double _zoomFactor = 1;

    public WebView2()
    {
        SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
    }

    public bool AllowExternalDrop { get; set; }

    public CoreWebView2CreationProperties? CreationProperties { get; set; }

    public Color DefaultBackgroundColor { get; set; }

    public CoreWebView2? CoreWebView2 { get; private set; }

    public double ZoomFactor
    {
        get => _zoomFactor;
        set
        {
            if (value <= 0) throw new ArgumentException("ZoomFactor must be greater than zero.", nameof(value));
            _zoomFactor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// The environment argument is ignored, and only the core object is created, once. WebView2
    /// instead starts its browser process from that environment.
    /// </summary>
    public async Task EnsureCoreWebView2Async(CoreWebView2Environment? environment)
    {
        await Task.Yield();
        CoreWebView2 ??= new CoreWebView2(this);
    }

    public void BeginInit() { }

    public void EndInit() { }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(Text.Length == 0 ? DefaultBackgroundColor : Color.White);
        using var font = new Font(Font.FontFamily, (float)Math.Max(1, Font.Size * ZoomFactor));
        TextRenderer.DrawText(e.Graphics, Text, font, ClientRectangle, Color.Black,
            TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
    }
}
