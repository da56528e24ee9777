/*
 * Modal form asking for the page address, prefilled with the current one or empty. Once the dialog
 * closes, Url returns the entry with surrounding spaces trimmed. OK and Cancel set the
 * DialogResult, and Enter and Esc press them. Focusing the text box asks TouchKeyboardHelper to
 * show its fallback keyboard, and closing the form asks it to hide that keyboard.
 */
namespace Pt.SyreRel.Kiosk;

public class ConfigDialog : Form
{
    private readonly TextBox _urlTextBox;

    public ConfigDialog(string? currentUrl)
    {
        var label = new Label
        {
            Text = "Endereço da página a apresentar (http ou https):",
            Location = new Point(12, 12),
            AutoSize = true
        };
        _urlTextBox = new TextBox { Text = currentUrl ?? "", Location = new Point(12, 36), Width = 416 };
        var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(272, 72) };
        var cancelButton = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(353, 72) };

        // Único campo de texto do quiosque: usa o teclado no ecrã
        _urlTextBox.GotFocus += (_, __) => TouchKeyboardHelper.ShowFallbackKeyboard();
        FormClosed += (_, __) => TouchKeyboardHelper.HideFallbackKeyboard();

        Controls.AddRange(new Control[] { label, _urlTextBox, okButton, cancelButton });
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(440, 108);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Configuração - SyreRel Kiosk";
    }

    public string Url => _urlTextBox.Text.Trim();
}
