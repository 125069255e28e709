/*
 * Holds the app's Portuguese/English choice and gives a PT/EN switch control for any window. The
 * static constructor loads the choice once from a text file under the user's application data
 * folder, or from the system UI language if that file is absent. T picks between the two strings
 * given, and Definir changes the choice in memory and writes it back to the file. CriarSeletor
 * adds a SeletorIdioma to a parent control; a click on the other half calls Definir, starts the
 * slide animation and then raises Mudou, which runs the window's reload callback.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    /// <summary>
    /// Idioma da aplicacao. Portugues ou ingles, guardado em %AppData%\SOSRemote\idioma.txt.
    /// </summary>
    internal static class Idioma
    {
        /// <summary>
        /// Set only in the static constructor; the same path is read there and rewritten by
        /// Definir.
        /// </summary>
        internal static readonly string ficheiro;

        /// <summary>True quando o idioma escolhido e o ingles.</summary>
        public static bool Ingles { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any static member, so the file is read at most once
        /// per process.
        /// </summary>
        static Idioma()
        {
            ficheiro = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "SOSRemote", "idioma.txt");
            try
            {
                // Only a file whose trimmed, lower-cased text is exactly "en" picks English; "EN "
                // also works, but any other content means Portuguese. With no file, any UI
                // language except "pt" picks English, e.g. "es" gives English.
                if (File.Exists(ficheiro))
                    Ingles = File.ReadAllText(ficheiro).Trim().ToLowerInvariant() == "en";
                else
                    Ingles = System.Globalization.CultureInfo.CurrentUICulture
                                 .TwoLetterISOLanguageName != "pt";
            }
            catch
            {
                // Any read error falls back to Portuguese.
                Ingles = false;
            }
        }

        /// <summary>Escolhe o texto na lingua atual.</summary>
        public static string T(string pt, string en)
        {
            return Ingles ? en : pt;
        }

        /// <summary>Muda o idioma e lembra a escolha para as proximas aberturas.</summary>
        public static void Definir(bool ingles)
        {
            // Set before the write, so the new language still holds for this session if saving
            // fails.
            Ingles = ingles;
            try
            {
                // Needed for the first save, when the SOSRemote folder may not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(ficheiro));
                File.WriteAllText(ficheiro, ingles ? "en" : "pt");
            }
            catch
            {
                // Nao conseguir gravar nao impede o programa de correr.
            }
        }

        /// <summary>
        /// Coloca o seletor PT/EN numa janela e chama aoMudar() (recarregar as
        /// strings) quando a escolha muda. Passar "seguir" faz o seletor acompanhar
        /// a visibilidade desse controlo.
        /// </summary>
        public static void CriarSeletor(Control pai, Rectangle zona, Action aoMudar, Control seguir = null)
        {
            SeletorIdioma s = new SeletorIdioma();
            s.Bounds = zona;
            // Mudou is only raised after Definir has run, so the callback already sees the new
            // value of Ingles.
            s.Mudou += delegate
            {
                try { aoMudar(); }
                catch
                {
                    // A janela pode ter fechado entre o clique e o recarregamento.
                }
            };
            pai.Controls.Add(s);
            s.BringToFront();
            // Only later visibility changes are copied; the selector's starting visibility is not
            // matched to "seguir".
            if (seguir != null)
                seguir.VisibleChanged += delegate
                {
                    try { s.Visible = seguir.Visible; }
                    catch
                    {
                        // A janela pode ter fechado entre o evento e a leitura.
                    }
                };
            try
            {
                ToolTip dica = new ToolTip();
                dica.SetToolTip(s, "Idioma / Language");
                // Ties the tooltip's lifetime to the selector, since the tooltip is not added to
                // any container.
                s.Disposed += delegate
                {
                    try { dica.Dispose(); }
                    catch
                    {
                        // A dica pode ja estar destruida com o seletor.
                    }
                };
            }
            catch
            {
                // Sem dica nao ha nada a perder.
            }
        }
    }

    /// <summary>
    /// Seletor PT/EN: uma pilula com os rotulos PT e EN e um botao deslizante
    /// (azul da app) que anda entre eles com animacao.
    /// </summary>
    internal class SeletorIdioma : Control
    {
        static readonly Color FUNDO    = Color.FromArgb(22, 30, 43);
        static readonly Color PISTA    = Color.FromArgb(30, 40, 56);
        static readonly Color BORDA    = Color.FromArgb(48, 62, 82);
        static readonly Color AZUL_CIMA = Color.FromArgb(28, 136, 214);
        static readonly Color AZUL_BAIXO = Color.FromArgb(10, 104, 174);
        static readonly Color TEXTO_OFF = Color.FromArgb(128, 144, 166);
        static readonly Color TEXTO_SOBRE = Color.FromArgb(206, 216, 230);

        /// <summary>
        /// Kept between 0 and 1 and eased toward the current language by the timer; OnPaint uses it
        /// to place the button.
        /// </summary>
        float pos;                 // 0 = PT a esquerda, 1 = EN a direita
        readonly Timer anim;
        int sobre = -1;            // -1 = nenhum, 0 = PT, 1 = EN
        public event Action Mudou;

        public SeletorIdioma()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = FUNDO;
            Cursor = Cursors.Hand;
            // Starts already at the target, so a new selector draws in place without animating.
            pos = Idioma.Ingles ? 1f : 0f;
            anim = new Timer();
            anim.Interval = 15;
            // Each 15 ms tick covers 28% of the remaining distance: from 0 toward 1 it goes 0.28,
            // 0.48, 0.63 and so on. After about 15 ticks the gap falls below 0.01, pos snaps to
            // the target and the timer stops.
            anim.Tick += delegate
            {
                float alvo = Idioma.Ingles ? 1f : 0f;
                pos += (alvo - pos) * 0.28f;
                if (Math.Abs(alvo - pos) < 0.01f)
                {
                    pos = alvo;
                    anim.Stop();
                }
                Invalidate();
            };
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Integer half-width, so with Width 61 any X from 30 up counts as EN.
            int nova = e.X >= Width / 2 ? 1 : 0;
            if (nova != sobre)
            {
                sobre = nova;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            sobre = -1;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Clicking the half that is already selected changes nothing and raises no event.
            bool ingles = e.X >= Width / 2;
            if (ingles == Idioma.Ingles)
                return;
            Idioma.Definir(ingles);
            // The timer reads Idioma.Ingles as its target, so it must start after Definir.
            anim.Start();
            if (Mudou != null)
                Mudou();
        }

        /// <summary>
        /// Two half-circles with a diameter equal to the height, joined by CloseFigure, give
        /// rounded ends. This assumes the rectangle is at least as wide as it is tall.
        /// </summary>
        static GraphicsPath Pilula(RectangleF r)
        {
            float d = r.Height;
            GraphicsPath p = new GraphicsPath();
            p.AddArc(r.X, r.Y, d, d, 90, 180);
            p.AddArc(r.Right - d, r.Y, d, d, 270, 180);
            p.CloseFigure();
            return p;
        }

        /// <summary>
        /// Blends each channel linearly with f clamped to 0..1; the result is fully opaque because
        /// alpha is not carried over.
        /// </summary>
        static Color Mistura(Color a, Color b, float f)
        {
            f = f < 0 ? 0 : (f > 1 ? 1 : f);
            return Color.FromArgb(
                (int)(a.R + (b.R - a.R) * f),
                (int)(a.G + (b.G - a.G) * f),
                (int)(a.B + (b.B - a.B) * f));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            g.Clear(BackColor);

            // Sizes scale with height: at 24 px s is 1; at 36 px s is 1.5, giving a 4.5 px inset
            // and a 15 px font.
            float s = Height / 24f;                       // escala (altura de referencia 24)
            // The half-pixel offset centres the 1 px border on pixel rows and columns so it stays
            // sharp.
            RectangleF pilula = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);

            using (GraphicsPath p = Pilula(pilula))
            {
                using (SolidBrush b = new SolidBrush(PISTA)) g.FillPath(b, p);
                using (Pen pen = new Pen(BORDA, 1f)) g.DrawPath(pen, p);
            }

            float inset = 3f * s;
            // With Width 60 and Height 24, the pill is 58.5 wide, the inset is 3 and each half is
            // 26.25.
            float metade = (pilula.Width - 2 * inset) / 2f;

            // realce suave no lado onde o rato esta
            if (sobre >= 0 && sobre != (Idioma.Ingles ? 1 : 0))
            {
                // The hover highlight covers only the unselected half; the selected half is
                // already under the button.
                using (GraphicsPath p = Pilula(new RectangleF(pilula.X + inset + sobre * metade, pilula.Y + inset, metade, pilula.Height - 2 * inset)))
                using (SolidBrush b = new SolidBrush(Color.FromArgb(18, 255, 255, 255)))
                    g.FillPath(b, p);
            }

            // o botao que desliza
            RectangleF botao = new RectangleF(pilula.X + inset + pos * metade, pilula.Y + inset, metade, pilula.Height - 2 * inset);
            // A translucent black copy drawn s pixels lower acts as the button's shadow.
            using (GraphicsPath p = Pilula(new RectangleF(botao.X, botao.Y + 1f * s, botao.Width, botao.Height)))
            using (SolidBrush b = new SolidBrush(Color.FromArgb(70, 0, 0, 0)))
                g.FillPath(b, p);
            using (GraphicsPath p = Pilula(botao))
            {
                // The gradient box extends 1 px past the button at the top and bottom, so the edge
                // rows take the end colours.
                using (LinearGradientBrush gb = new LinearGradientBrush(
                    new RectangleF(botao.X, botao.Y - 1f, botao.Width, botao.Height + 2), AZUL_CIMA, AZUL_BAIXO,
                    LinearGradientMode.Vertical))
                    g.FillPath(gb, p);
                using (Pen pen = new Pen(Color.FromArgb(60, 255, 255, 255), 1f)) g.DrawPath(pen, p);
            }

            using (Font f = new Font("Segoe UI Semibold", 10f * s, FontStyle.Regular, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                string[] rotulos = { "PT", "EN" };
                for (int i = 0; i < 2; i++)
                {
                    float centro = i == 0 ? 0f : 1f;
                    // A label fully under the button gets 1 and is drawn white; halfway through
                    // the slide both labels get 0.5.
                    float perto = 1f - Math.Abs(pos - centro); // 1 = por baixo do botao
                    Color cor = Mistura(sobre == i ? TEXTO_SOBRE : TEXTO_OFF, Color.White, perto);
                    using (SolidBrush b = new SolidBrush(cor))
                        g.DrawString(rotulos[i], f, b, new RectangleF(pilula.X + inset + i * metade, pilula.Y, metade, pilula.Height + 0.5f * s), sf);
                }
            }
        }

        /// <summary>
        /// Disposes the animation timer together with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { anim.Dispose(); }
                catch
                {
                    // Ja libertado antes: nao ha nada a fazer.
                }
            }
            base.Dispose(disposing);
        }
    }
}
