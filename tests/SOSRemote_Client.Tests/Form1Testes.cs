/*
 * Tests Form1 on screen. Its private fields, timers and protected handlers are reached by
 * reflection through Ajuda. The code and its colour are checked in a child process that runs this
 * assembly's own Main through vpn.sh, which prints one line for the parent to compare. Other tests
 * drive state changes, hover, the language selector and the authorizations window, waiting between
 * steps so timers and animations can run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SOSRemote_Client;
using Xunit;

public class Form1Testes
{
    /// <summary>
    /// Corrido dentro do stand-in da VPN por O_codigo_segue_a_VPN: abre a janela principal e
    /// escreve o código que ela mostra e a cor dele.
    /// </summary>
    [STAThread]
    static void Main()
    {
        using (Form1 f = new Form1())
        {
            f.Show();
            Ajuda.Esperar(300);
            Label codigo = Ajuda.Campo<Label>(f, "lblCodigo");
            // Text and ARGB colour go on one line so the parent test can compare the whole output
            // as one string.
            Console.WriteLine(codigo.Text + " " + codigo.ForeColor.ToArgb());
        }
    }

    [Theory]
    [InlineData("26.18.52.86", "SOS-BEPCY", "L_AZUL")]
    [InlineData("--desligada", "SOS-•••••", "L_CINZA")]
    public void O_codigo_segue_a_VPN(string argumento, string codigo, string cor)
    {
        // CodeBase is a file URI; LocalPath turns it into a path mono can run, so the child
        // process starts at Main above.
        string exe = new Uri(typeof(Form1Testes).Assembly.CodeBase).LocalPath;
        // vpn.sh gets the test argument first and then the mono command line; the expected code
        // and colour depend only on that argument.
        ProcessStartInfo p = new ProcessStartInfo("bash",
            "\"" + Path.Combine(Ajuda.Raiz(), "stubs", "vpn.sh") + "\" " + argumento + " mono \"" + exe + "\"");
        p.UseShellExecute = false;
        p.RedirectStandardOutput = true;
        using (Process vpn = Process.Start(p))
        {
            // Output is read to the end before WaitForExit, so a full pipe cannot block the child
            // while the parent waits.
            string saida = vpn.StandardOutput.ReadToEnd().Trim();
            vpn.WaitForExit();
            Assert.Equal(codigo + " " + Ajuda.Campo<Color>(typeof(Form1), cor).ToArgb(), saida);
        }
    }

    [Fact]
    public void Uma_sessao_ativa_muda_o_estado_e_a_marca_com_transicao()
    {
        using (Form1 f = new Form1())
        {
            f.Show();
            // layoutTimerCodigo is stopped first, so only the explicit LayoutVerEstado call below
            // moves layoutEstado.
            Ajuda.Campo<Timer>(f, "layoutTimerCodigo").Stop();
            Ajuda.Esperar(200);
            Assert.Equal(0, Ajuda.Campo<int>(f, "layoutEstado"));

            Ajuda.Campo<Label>(f, "lblStatus").Text = "Sessão ativa";
            // With the active-session text, layoutEstado must go from 0 to 2 and layoutTransicao
            // must restart at 0.
            Ajuda.Chamar(f, typeof(Form1), "LayoutVerEstado");
            Assert.Equal(2, Ajuda.Campo<int>(f, "layoutEstado"));
            Assert.Equal(0f, Ajuda.Campo<float>(f, "layoutTransicao"));

            // After 500 ms the transition must be complete, and layoutFundo must hold L_CIANO at
            // mid-width, 123 units down scaled by layoutK.
            Ajuda.Esperar(500);
            Assert.Equal(1f, Ajuda.Campo<float>(f, "layoutTransicao"));
            float k = Ajuda.Campo<float>(f, "layoutK");
            Bitmap fundo = Ajuda.Campo<Bitmap>(f, "layoutFundo");
            Assert.Equal(Ajuda.Campo<Color>(typeof(Form1), "L_CIANO").ToArgb(),
                fundo.GetPixel(f.ClientSize.Width / 2, (int)(123 * k)).ToArgb());
        }
    }

    [Fact]
    public void Os_botoes_ganham_a_barra_ciana_com_o_rato()
    {
        using (Form1 f = new Form1())
        {
            f.Show();
            Button b = Ajuda.Campo<Button>(f, "btnAutorizacoes");
            // OnMouseEnter is protected, so it is invoked by reflection instead of moving a real
            // pointer.
            Ajuda.Chamar(b, typeof(Control), "OnMouseEnter", EventArgs.Empty);
            Ajuda.Esperar(300);
            Assert.Equal(Ajuda.Campo<Color>(typeof(Form1), "L_CIANO").ToArgb(), Pixel(b).ToArgb());

            Ajuda.Chamar(b, typeof(Control), "OnMouseLeave", EventArgs.Empty);
            Ajuda.Esperar(300);
            Assert.NotEqual(Ajuda.Campo<Color>(typeof(Form1), "L_CIANO").ToArgb(), Pixel(b).ToArgb());
        }
    }

    /// <summary>
    /// Renders the button off-screen and reads one column in from the left at mid-height, where the
    /// cyan bar must appear on hover and be gone after leave.
    /// </summary>
    static Color Pixel(Button b)
    {
        using (Bitmap bmp = new Bitmap(b.Width, b.Height))
        {
            b.DrawToBitmap(bmp, new Rectangle(0, 0, b.Width, b.Height));
            return bmp.GetPixel(1, b.Height / 2);
        }
    }

    [Fact]
    public void O_seletor_muda_os_textos_e_guarda_a_lingua()
    {
        // Idioma.Definir changes a shared setting and the file at Idioma.ficheiro, so the previous
        // language is restored in finally.
        bool antes = Idioma.Ingles;
        try
        {
            Idioma.Definir(false);
            using (Form1 f = new Form1())
            {
                f.Show();
                Ajuda.Esperar(100);
                SeletorIdioma s = null;
                foreach (Control c in f.Controls) if (c is SeletorIdioma) s = (SeletorIdioma)c;
                // A left click 4 pixels in from the selector's right edge must switch everything
                // to English and write en to the file.
                Ajuda.Chamar(s, typeof(Control), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, s.Width - 4, 4, 0));

                Assert.Equal("SOS Remote - Client", f.Text);
                Assert.Equal("Authorizations", Ajuda.Campo<Button>(f, "btnAutorizacoes").Text);
                Assert.Equal("Waiting for the VPN connection...", Ajuda.Campo<Label>(f, "lblStatus").Text);
                Assert.Equal("en", File.ReadAllText(Idioma.ficheiro));
            }
        }
        finally { Idioma.Definir(antes); }
    }

    [Fact]
    public void O_botao_abre_as_autorizacoes_sobre_a_janela()
    {
        using (Form1 f = new Form1())
        {
            f.Show();
            Form aberta = null, dono = null;
            // The test relies on PerformClick blocking until the authorizations form closes, so
            // this timer finds it in Application.OpenForms, records its Owner and closes it to let
            // the click return.
            Timer t = new Timer();
            t.Interval = 300;
            t.Tick += delegate
            {
                t.Stop();
                foreach (Form o in Application.OpenForms) if (o is FormAutorizacoes) aberta = o;
                if (aberta == null) return;
                dono = aberta.Owner;
                aberta.Close();
            };
            t.Start();
            Ajuda.Campo<Button>(f, "btnAutorizacoes").PerformClick();
            Assert.NotNull(aberta);
            Assert.Same(f, dono);
        }
    }
}
