/*
 * End-to-end tests of the kiosk form. Each test writes the settings, arms answers for the dialogs
 * it expects, then drives the form through Run, reaching menu options by clicking the floating
 * button and pressing a caption. They cover start-up, navigation errors, first-run address entry,
 * configuration, zoom kept across starts, the button hiding, the menu, reload and exit.
 */
using Xunit;
using static Pt.SyreRel.Kiosk.Tests.Kiosk;

namespace Pt.SyreRel.Kiosk.Tests;

public class KioskTests
{
    private static FloatingActionButton Fab(KioskWebView kiosk) => kiosk.Controls.OfType<FloatingActionButton>().Single();

    private static FloatingMenu Menu(KioskWebView kiosk) => kiosk.Controls.OfType<FloatingMenu>().Single();

    /// <summary>
    /// The caption must match exactly one button in the menu, or Single throws.
    /// </summary>
    private static void Choose(KioskWebView kiosk, string option)
    {
        Raise(Fab(kiosk), "OnClick", EventArgs.Empty);
        Press(Menu(kiosk), option);
    }

    [Fact]
    public void StartShowsTheSavedPage()
    {
        // Fails with the loader's own message if the icon font did not load.
        Assert.True(FontManager.IsCustomFontAvailable, FontManager.GetInitializationError());
        Settings(SiteUrl);
        var titles = new List<string>();

        Run(async kiosk =>
        {
            kiosk.TextChanged += (_, _) => titles.Add(kiosk.Text);
            await Loaded(kiosk);
            Assert.True(View(kiosk).Visible);
        });

        // Only titles set after the script subscribed are seen: the loading title, then the final
        // one, and nothing else.
        Assert.Equal(new[] { "SyreRel Kiosk - Carregando...", "SyreRel Kiosk" }, titles);
    }

    [Fact]
    public void ClosedPortShowsTheNavigationErrorCode()
    {
        Settings(ClosedUrl());
        // With no listener on the port, the error box must name CannotConnect; OK dismisses it.
        var shown = Answer(DialogResult.OK);

        Run(kiosk => Until(() => shown() != ""));

        Assert.Equal("Erro de Navegação: Erro ao carregar página.\nCódigo: CannotConnect", shown());
    }

    [Fact]
    public void FirstRunSavesTheAnsweredAddressAndShowsIt()
    {
        Settings(null);
        // The spaces around the address check that it is trimmed before being saved.
        Answer(Type($"  {SiteUrl} "));

        Run(Loaded);

        Assert.Equal(SiteUrl, Saved("Endpoint"));
    }

    [Fact]
    public void FirstRunCancelClosesTheProgram()
    {
        Settings(null);
        Answer(Type(null));

        // If Cancel ends the program, the loop stops before this 5 s task throws; if the kiosk
        // stays open, the exception fails the test.
        Run(kiosk => Task.Delay(5000).ContinueWith(_ => throw new Exception("Continua aberto.")));

        Assert.Null(Saved("Endpoint"));
    }

    [Fact]
    public void FirstRunAddressThatIsNotHttpIsSavedNotShownAndAskedAgain()
    {
        Settings(null);
        Answer(Type("ftp://127.0.0.1/"));
        Run(async kiosk =>
        {
            await Task.Delay(1000);
            Assert.False(View(kiosk).Visible);
        });
        Assert.Equal("ftp://127.0.0.1/", Saved("Endpoint"));

        // The next start rejects the saved ftp address again and shows the configuration dialog,
        // whose title begins with Configuração.
        var asked = Answer(Type(null));
        Run(kiosk => Task.Delay(3000));
        Assert.StartsWith("Configuração", asked());
    }

    [Fact]
    public void ConfigurarChangesTheAddressOnOkOnly()
    {
        var before = ClosedUrl();
        Settings(before);
        var error = Answer(DialogResult.OK);

        Run(async kiosk =>
        {
            // Waits for the error box of the closed port, then checks that Cancel in the dialog
            // keeps the old address.
            await Until(() => error() != "");
            Answer(Type(null));
            Choose(kiosk, "Configurar");
            Assert.Equal(before, Saved("Endpoint"));

            Answer(dialog =>
            {
                // The dialog must open showing the saved address before OK replaces it.
                Assert.Equal(before, dialog.Controls.OfType<TextBox>().Single().Text);
                Type(SiteUrl)(dialog);
            });
            var success = Answer(DialogResult.OK);
            Choose(kiosk, "Configurar");
            await Loaded(kiosk);
            Assert.Equal(SiteUrl, Saved("Endpoint"));
            Assert.Equal("Sucesso: Configuração atualizada com sucesso!", success());
        });
    }

    [Fact]
    public void ZoomIsChangedShownSavedAndReadAtTheNextStart()
    {
        Settings(SiteUrl);
        Func<KioskWebView, string> label = kiosk => All(Menu(kiosk)).OfType<Label>().Single().Text;

        Run(async kiosk =>
        {
            await Loaded(kiosk);
            Choose(kiosk, "Aumentar");
            Choose(kiosk, "Aumentar");
            Choose(kiosk, "Aumentar");
            Choose(kiosk, "Diminuir");
            // Three steps up and one down from 1.0 give 1.2, so each step is 0.1; the 6-decimal
            // precision absorbs binary rounding of the sums.
            Assert.Equal(1.2, View(kiosk).ZoomFactor, 6);
            Assert.Equal("120%", label(kiosk));
        });

        Run(async kiosk =>
        {
            await Loaded(kiosk);
            Assert.Equal(1.2, View(kiosk).ZoomFactor, 6);
            Assert.Equal("120%", label(kiosk));
            Choose(kiosk, "Repor");
            Assert.Equal(1.0, View(kiosk).ZoomFactor);
            Assert.Equal("100%", label(kiosk));
            Assert.Equal("1", Saved("Zoom"));
            // Eleven steps of 0.1 down from 1.0 would reach -0.1, but the zoom must stop at
            // exactly 0.1, shown as 10%.
            for (var i = 0; i < 11; i++) Choose(kiosk, "Diminuir");
            Assert.Equal(0.1, View(kiosk).ZoomFactor);
            Assert.Equal("10%", label(kiosk));
        });
    }

    [Fact]
    public void ButtonHidesAfterFiveSecondsAndShowsNearItsPlaceOrOnAClickThere()
    {
        Settings(SiteUrl);

        Run(async kiosk =>
        {
            var place = Fab(kiosk).Bounds;
            // Near is a point 40 px right of and 40 px above the button. After a click there and a
            // move 80 px right, level with the button's top, it is still hidden; a move back near
            // shows it.
            var near = new MouseEventArgs(MouseButtons.None, 0, place.Right + 40, place.Top - 40, 0);
            await Until(() => !Fab(kiosk).Visible);
            Raise(kiosk, "OnMouseClick", near);
            Raise(kiosk, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, place.Right + 80, place.Top, 0));
            Assert.False(Fab(kiosk).Visible);
            Raise(kiosk, "OnMouseMove", near);
            Assert.True(Fab(kiosk).Visible);

            await Until(() => !Fab(kiosk).Visible);
            Raise(kiosk, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, place.Left + 5, place.Top + 5, 0));
            Assert.True(Fab(kiosk).Visible);
        });
    }

    [Fact]
    public void ButtonOpensTheMenuAndFecharBringsTheButtonBack()
    {
        Settings(SiteUrl);

        Run(async kiosk =>
        {
            await Loaded(kiosk);
            Choose(kiosk, "Fechar");
            Assert.False(Menu(kiosk).Visible);
            Assert.True(Fab(kiosk).Visible);
            Raise(Fab(kiosk), "OnClick", EventArgs.Empty);
            Assert.True(Menu(kiosk).Visible);
        });
    }

    [Fact]
    public void AtualizarReloadsThePage()
    {
        Settings(SiteUrl);

        Run(async kiosk =>
        {
            await Loaded(kiosk);
            var first = View(kiosk).Text;
            Choose(kiosk, "Atualizar");
            // A new visit number proves the page was fetched again.
            await Until(() => View(kiosk).Text != first && View(kiosk).Text.StartsWith("Visita"));
        });
    }

    [Fact]
    public void SairClosesTheProgramOnYesOnly()
    {
        Settings(SiteUrl);

        Run(async kiosk =>
        {
            await Loaded(kiosk);
            // Each answer is armed just before the click that opens its box: No leaves the window
            // up, and Yes closes it.
            var question = Answer(DialogResult.No);
            Choose(kiosk, "Sair");
            Assert.Equal("Confirmar Saída: Tem certeza que deseja sair da aplicação?", question());
            Assert.True(kiosk.Visible);

            Answer(DialogResult.Yes);
            Choose(kiosk, "Sair");
            Assert.False(kiosk.Visible);
        });
    }
}
