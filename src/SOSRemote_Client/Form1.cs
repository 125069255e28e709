/*
 * Builds the client window: a large code label, a status label and a button that opens the
 * authorizations dialog, with every size multiplied by a DPI factor. Once a second a timer looks
 * up the local VPN address, turns it into a code and updates both labels; a state of 0, 1 or 2 is
 * then worked out from the code and the status text. When the state changes, a short animation
 * grows and fades in a coloured bar under the code. The background is cached in a bitmap that
 * LayoutRedesenhar throws away, so the next paint rebuilds it. The language selector calls
 * LayoutTextos to refresh every text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Null means no code yet; this decides between grey and blue for the code and between
        /// state 0 and state 1.
        /// </summary>
        private string codigoAtual;
        private bool layoutAtivo;
        /// <summary>
        /// Starts at 0 with layoutTransicao at 1, so if the first state is 0 a full grey bar is
        /// drawn with no animation.
        /// </summary>
        private int layoutEstado;
        private float layoutTransicao = 1f;
        /// <summary>
        /// Scale factor from the DPI; at 144 DPI it is 1.5, so the 420x250 client area becomes
        /// 630x375.
        /// </summary>
        private float layoutK = 1f;
        /// <summary>
        /// Null means the background must be rebuilt on the next paint.
        /// </summary>
        private Bitmap layoutFundo;
        private Label lblCodigo;
        private Label lblStatus;
        private Button btnAutorizacoes;
        private Timer layoutTimerAnim;
        private Timer layoutTimerCodigo;

        private static readonly Color L_FUNDO = Color.FromArgb(22, 30, 43);
        private static readonly Color L_AZUL = Color.FromArgb(28, 136, 214);
        private static readonly Color L_CINZA = Color.FromArgb(128, 144, 166);
        private static readonly Color L_CIANO = Color.FromArgb(168, 238, 255);

        public Form1()
        {
            try { layoutK = FormIntro.LerDpi(this) / 96f; } catch { layoutK = 1f; }
            // Scaling is done only by hand through layoutK, so WinForms must not scale again.
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = L_FUNDO;
            ClientSize = LayoutR(0, 0, 420, 250).Size;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            lblCodigo = new Label();
            lblCodigo.Bounds = LayoutR(20, 56, 380, 60);
            lblCodigo.TextAlign = ContentAlignment.MiddleCenter;
            // Font sizes are given in pixels times layoutK, so text scales the same way as the
            // bounds.
            lblCodigo.Font = new Font("Segoe UI Semibold", 34f * layoutK, FontStyle.Regular, GraphicsUnit.Pixel);
            lblCodigo.BackColor = L_FUNDO;

            lblStatus = new Label();
            lblStatus.Bounds = LayoutR(20, 134, 380, 40);
            lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            lblStatus.Font = new Font("Segoe UI", 13f * layoutK, FontStyle.Regular, GraphicsUnit.Pixel);
            lblStatus.BackColor = L_FUNDO;
            lblStatus.ForeColor = Color.FromArgb(166, 183, 199);

            btnAutorizacoes = new Button();
            btnAutorizacoes.Bounds = LayoutR(20, 192, 380, 40);
            btnAutorizacoes.FlatStyle = FlatStyle.Flat;
            btnAutorizacoes.FlatAppearance.BorderColor = Color.FromArgb(48, 62, 82);
            btnAutorizacoes.BackColor = Color.FromArgb(30, 40, 56);
            btnAutorizacoes.ForeColor = Color.White;
            btnAutorizacoes.Font = new Font("Segoe UI", 13f * layoutK, FontStyle.Regular, GraphicsUnit.Pixel);
            btnAutorizacoes.Click += delegate
            {
                using (FormAutorizacoes f = new FormAutorizacoes()) f.ShowDialog(this);
            };

            Controls.Add(lblCodigo);
            Controls.Add(lblStatus);
            Controls.Add(btnAutorizacoes);
            LayoutBarraHover(btnAutorizacoes);
            // The selector's callback is LayoutTextos, so switching language rewrites every text
            // and the code status.
            Idioma.CriarSeletor(this, LayoutR(340, 12, 64, 24), LayoutTextos);

            // A transição do estado: sobe até 1 em cerca de 200 ms e para.
            layoutTimerAnim = new Timer();
            // At 0.08 per tick, going from 0 to 1 takes 13 ticks, about 195 ms at 15 ms each.
            layoutTimerAnim.Interval = 15;
            layoutTimerAnim.Tick += delegate
            {
                layoutTransicao = Math.Min(1f, layoutTransicao + 0.08f);
                if (layoutTransicao >= 1f) layoutTimerAnim.Stop();
                LayoutRedesenhar();
            };
            // O código segue a VPN: aparece quando ela liga e some quando desliga.
            layoutTimerCodigo = new Timer();
            layoutTimerCodigo.Interval = 1000;
            layoutTimerCodigo.Tick += delegate { LayoutLerCodigo(); };
            Disposed += delegate { try { layoutTimerAnim.Dispose(); layoutTimerCodigo.Dispose(); } catch { } };

            // Set before the first LayoutTextos, because LayoutVerEstado does nothing while this
            // is false.
            layoutAtivo = true;
            LayoutTextos();
            // The first read already ran synchronously through LayoutTextos; the timer only
            // repeats it every second.
            layoutTimerCodigo.Start();
        }

        private Rectangle LayoutR(float x, float y, float w, float h)
        {
            // With layoutK 1.5, (20, 56, 380, 60) becomes (30, 84, 570, 90).
            return Rectangle.Round(new RectangleF(x * layoutK, y * layoutK, w * layoutK, h * layoutK));
        }

        // Textos: todos os da janela, na língua atual (também quando o seletor muda).
        private void LayoutTextos()
        {
            Text = Idioma.T("SOS Remote - Cliente", "SOS Remote - Client");
            btnAutorizacoes.Text = Idioma.T("Autorizações", "Authorizations");
            LayoutLerCodigo();
        }

        // Código: o da VPN deste PC, ou a espera por ela.
        private void LayoutLerCodigo()
        {
            codigoAtual = CodigoLigacao.DeIP(LayoutLerRadmin());
            lblCodigo.Text = codigoAtual ?? "SOS-•••••";
            lblStatus.Text = (codigoAtual == null)
                ? Idioma.T("À espera da ligação VPN...", "Waiting for the VPN connection...")
                : Idioma.T("Diga este código ao técnico", "Read this code to the technician");
            LayoutVerEstado();
        }

        // IP Radmin
        private static string LayoutLerRadmin()
        {
            // Any exception from the lookup becomes null, which the window treats as no VPN.
            try { return CodigoLigacao.IPRadminLocal(); } catch { return null; }
        }

        // Estado: 2 sessão ativa/ficheiro; 1 código atribuído; 0 espera.
        private int LayoutCalcularEstado()
        {
            // State 2 is recognised only from these phrases in either language, so the status
            // texts must keep them.
            string st = lblStatus.Text ?? "";
            if (st.Contains("Sessão ativa") || st.Contains("Session active")
                || st.StartsWith("Ficheiro") || st.StartsWith("File received")) return 2;
            return (codigoAtual != null) ? 1 : 0;
        }

        private void LayoutVerEstado()
        {
            if (!layoutAtivo) return;
            if (lblCodigo != null) lblCodigo.ForeColor = (codigoAtual != null) ? L_AZUL : L_CINZA;
            int e = LayoutCalcularEstado();
            // A new state restarts the animation from 0, and its ticks do the redrawing; otherwise
            // one redraw shows the new code colour.
            if (e != layoutEstado) { layoutEstado = e; layoutTransicao = 0f; if (layoutTimerAnim != null) layoutTimerAnim.Start(); }
            else LayoutRedesenhar();
        }

        // Hover: barra ciana
        private void LayoutBarraHover(Button b)
        {
            // The progress and the hover flag are captured by the closures, so each button gets
            // its own timer.
            float p = 0f; bool dentro = false;
            Timer t = new Timer(); t.Interval = 15;
            t.Tick += delegate
            {
                // At 0.15 per tick the bar reaches full size after 7 ticks, about 105 ms.
                p += dentro ? 0.15f : -0.15f;
                if (p >= 1f) { p = 1f; t.Stop(); }
                if (p <= 0f) { p = 0f; t.Stop(); }
                b.Invalidate();
            };
            b.MouseEnter += delegate { dentro = true; t.Start(); };
            b.MouseLeave += delegate { dentro = false; t.Start(); };
            b.Paint += delegate(object s, PaintEventArgs e)
            {
                if (p <= 0f) return;
                try
                {
                    // For a 40-pixel button with layoutK 1 and p 1, the bar is 22 pixels tall and
                    // 3 wide, starting at y 9.
                    float bh = b.Height * 0.55f * p;
                    using (SolidBrush br = new SolidBrush(L_CIANO))
                        e.Graphics.FillRectangle(br, 0, (b.Height - bh) / 2f, 3 * layoutK, bh);
                }
                catch { }
            };
            b.Disposed += delegate { try { t.Dispose(); } catch { } };
        }

        private void LayoutRedesenhar()
        {
            // Dropping the cache makes OnPaintBackground rebuild it with the current state and
            // transition.
            if (layoutFundo != null) { layoutFundo.Dispose(); layoutFundo = null; }
            Invalidate();
        }

        // Fundo: a cor da janela e, por baixo do código, a marca do estado que surge com a transição.
        private void LayoutPrepararFundo()
        {
            // A zero-size client area, for example when minimised, would make the Bitmap
            // constructor throw.
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0) return;
            Bitmap b = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(BackColor);
                Color cor = layoutEstado == 2 ? L_CIANO : (layoutEstado == 1 ? L_AZUL : L_CINZA);
                // Width and alpha both follow the transition; at 0.5 the bar is 70·k wide with
                // alpha 127, at y 122·k, between the code label and the status label.
                float w = 140f * layoutK * layoutTransicao;
                using (SolidBrush br = new SolidBrush(Color.FromArgb((int)(255 * layoutTransicao), cor)))
                    g.FillRectangle(br, (ClientSize.Width - w) / 2f, 122f * layoutK, w, 4f * layoutK);
            }
            layoutFundo = b;
        }

        // Fundo: desenha layoutFundo (se existir); senão o fundo base.
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The cache is rebuilt lazily; if that fails, the base background is painted instead.
            if (layoutFundo == null) { try { LayoutPrepararFundo(); } catch { } }
            if (layoutFundo != null)
            {
                // Returning skips the base painting, so the bitmap is not painted over.
                try { e.Graphics.DrawImageUnscaled(layoutFundo, 0, 0); return; } catch { }
            }
            base.OnPaintBackground(e);
        }
    }
}
