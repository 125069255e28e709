using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    public partial class Form1 : Form
    {
        // IP Radmin
        private static string LayoutLerRadmin()
        {
            // Any failure reading the address yields null instead of an exception.
            try { return CodigoLigacao.IPRadminLocal(); } catch { return null; }
        }

        // Estado: 2 sessão ativa/ficheiro; 1 código atribuído; 0 espera.
        private int LayoutCalcularEstado()
        {
            string st = lblStatus.Text ?? "";
            // Status text is matched in both languages, and an active session or received file
            // outranks an assigned code.
            if (st.Contains("Sessão ativa") || st.Contains("Session active")
                || st.StartsWith("Ficheiro") || st.StartsWith("File received")) return 2;
            return (codigoAtual != null) ? 1 : 0;
        }

        private void LayoutVerEstado()
        {
            if (!layoutAtivo) return;
            if (lblCodigo != null) lblCodigo.ForeColor = (codigoAtual != null) ? L_AZUL : L_CINZA;
            int e = LayoutCalcularEstado();
            // Only a real state change restarts the transition from zero; an unchanged state just
            // redraws.
            if (e != layoutEstado) { layoutEstado = e; layoutTransicao = 0f; if (layoutTimerAnim != null) layoutTimerAnim.Start(); }
            else LayoutRedesenhar();
        }

        // Hover: barra ciana
        private void LayoutBarraHover(Button b)
        {
            float p = 0f; bool dentro = false;
            Timer t = new Timer(); t.Interval = 15;
            t.Tick += delegate
            {
                // At 0.15 per 15 ms tick, the bar grows or shrinks fully in seven ticks, about 105
                // ms.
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
                    // For example, a 40 px button at full progress gets a 22 px bar, centred
                    // vertically.
                    float bh = b.Height * 0.55f * p;
                    using (SolidBrush br = new SolidBrush(L_CIANO))
                        e.Graphics.FillRectangle(br, 0, (b.Height - bh) / 2f, 3 * layoutK, bh);
                }
                catch { }
            };
            b.Disposed += delegate { try { t.Dispose(); } catch { } };
        }

        // Fundo: desenha layoutFundo (se existir); senão o fundo base.
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The background is prepared lazily; if it is still missing, the base background is
            // painted.
            if (layoutFundo == null) { try { LayoutPrepararFundo(); } catch { } }
            if (layoutFundo != null)
            {
                try { e.Graphics.DrawImageUnscaled(layoutFundo, 0, 0); return; } catch { }
            }
            base.OnPaintBackground(e);
        }
    }
}
