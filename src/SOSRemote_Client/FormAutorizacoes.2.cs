using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    public partial class FormAutorizacoes : Form
    {
        /// <summary>
        /// Repaints only when the item count or selection changed since the last call.
        /// </summary>
        private void AVerEstado()
        {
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
            // Selection is compared by its text, so a different item with the same text does not
            // restart the animation.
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

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (aFundo == null)
            {
                // A failed build leaves aFundo null, so the next paint tries again.
                try { this.APrepararFundo(); } catch { }
            }
            bool aDesenhou = false;
            if (aFundo != null)
            {
                try { e.Graphics.DrawImageUnscaled(aFundo, 0, 0); aDesenhou = true; }
                catch { }
            }
            // Reached when there is no cached image or drawing it threw.
            if (!aDesenhou)
            {
                base.OnPaintBackground(e);
            }
        }
    }
}
