/*
 * Keeps the list of authorized technicians in step between a text file, the in-memory list aLista
 * and listBox1, and paints the window background from a cached bitmap. ACarregar reads IP=Name
 * lines and AGuardar writes them back; both then rebuild the list box through AListar. AVerEstado
 * compares the list box's count and selection with stored values, shows or hides the empty-state
 * control, restarts the reveal animation and drops the cached bitmap when something changed.
 * OnPaintBackground rebuilds that bitmap on demand through APrepararFundo and falls back to the
 * default background if it can't.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    public partial class FormAutorizacoes : Form
    {
        private void AVerEstado()
        {
            // Until the layout is marked active, nothing is compared or redrawn.
            if (!aLayoutAtivo) return;
            bool aMudou = false;

            int aN = this.listBox1.Items.Count;
            if (aN != aContagem)
            {
                aContagem = aN;
                aMudou = true;
            }
            if (this.aVazio.Visible != (aN == 0))
            {
                this.aVazio.Visible = (aN == 0);
            }

            // Item selecionado mudou -> redesenha botões
            string aSel = (this.listBox1.SelectedItem != null) ? this.listBox1.SelectedItem.ToString() : null;
            // The comparison uses the displayed text, and null stands for no selection.
            if (aSel != aSelecionado)
            {
                aSelecionado = aSel;
                try { this.btnRenomear.Invalidate(); this.btnEliminar.Invalidate(); } catch { }

                // dispara animação do reveal
                aAnim = 0f;
                this.aTimerAnim.Start();
                aMudou = true;
            }

            if (aMudou) this.ARedesenhar();
        }

        private void ARedesenhar()
        {
            // Disposing and clearing the cache makes the next OnPaintBackground build a fresh
            // bitmap from the current state.
            if (aFundo != null) { aFundo.Dispose(); aFundo = null; }
            this.Invalidate();
        }

        /// <summary>
        /// O fundo: a cor da janela, o título e, com um item selecionado, a zona dos botões
        /// a surgir com aAnim.
        /// </summary>
        private void APrepararFundo()
        {
            // A zero-size client area, as when minimized, can't back a Bitmap, so aFundo stays
            // null and the default background is painted.
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0) return;
            Bitmap b = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(BackColor);
                using (Font f = new Font("Segoe UI Semibold", 16f * aK, FontStyle.Regular, GraphicsUnit.Pixel))
                using (SolidBrush br = new SolidBrush(Color.White))
                    g.DrawString(Idioma.T("Técnicos autorizados", "Authorized technicians"), f, br, AR(18, 14, 324, 30));
                // With aAnim at 0.5, the zone is filled at alpha (int)(255 * 0.5) = 127 and the
                // top strip covers half its width.
                float a = (this.listBox1.SelectedItem != null) ? aAnim : 0f;
                if (a > 0f)
                {
                    RectangleF zona = AR(12, 262, 336, 54);
                    using (SolidBrush br = new SolidBrush(Color.FromArgb((int)(255 * a), 36, 50, 70)))
                        g.FillRectangle(br, zona);
                    using (SolidBrush br = new SolidBrush(Color.FromArgb(168, 238, 255)))
                        g.FillRectangle(br, zona.X, zona.Y, zona.Width * a, 2f * aK);
                }
            }
            aFundo = b;
        }

        // autorizacoes.txt, ao lado do idioma.txt: uma linha IP=Nome por técnico.
        private static string AFicheiro()
        {
            return Path.Combine(Path.GetDirectoryName(Idioma.ficheiro), "autorizacoes.txt");
        }

        private void ACarregar()
        {
            try
            {
                if (File.Exists(AFicheiro()))
                    foreach (string linha in File.ReadAllLines(AFicheiro()))
                    {
                        int i = linha.IndexOf('=');
                        if (i > 0)
                            aLista.Add(new KeyValuePair<string, string>(linha.Substring(0, i).Trim(), linha.Substring(i + 1).Trim()));
                    }
            }
            catch
            {
                // Sem ficheiro legível a lista fica vazia.
            }
            AListar();
        }

        private void AGuardar()
        {
            try
            {
                // The folder is created first so that writing doesn't fail when it is missing.
                Directory.CreateDirectory(Path.GetDirectoryName(AFicheiro()));
                List<string> linhas = new List<string>();
                foreach (KeyValuePair<string, string> a in aLista) linhas.Add(a.Key + "=" + a.Value);
                File.WriteAllLines(AFicheiro(), linhas);
            }
            catch
            {
                // Não conseguir gravar não impede a janela de mostrar a mudança.
            }
            AListar();
        }

        private void AListar()
        {
            this.listBox1.Items.Clear();
            // Each entry shows the name followed by its key in parentheses, in aLista's order.
            foreach (KeyValuePair<string, string> a in aLista) this.listBox1.Items.Add(a.Value + "   (" + a.Key + ")");
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (aFundo == null)
            {
                try { this.APrepararFundo(); } catch { }
            }
            bool aDesenhou = false;
            if (aFundo != null)
            {
                // If drawing throws, aDesenhou stays false and the base background is painted
                // instead.
                try { e.Graphics.DrawImageUnscaled(aFundo, 0, 0); aDesenhou = true; }
                catch { }
            }
            if (!aDesenhou)
            {
                base.OnPaintBackground(e);
            }
        }
    }
}
