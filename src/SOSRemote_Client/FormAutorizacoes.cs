using System.Windows.Forms;
using System.Drawing;

namespace SOSRemote_Client
{
    public partial class FormAutorizacoes : Form
    {
        private bool aLayoutAtivo;

        private Bitmap aFundo;
        private Image aLogo;
        private Label aVazio;
        private string aSelecionado;

        private System.ComponentModel.IContainer components;
        private ListBox listBox1;
        private Button btnEliminar;
        private Button btnRenomear;
        private PictureBox pictureBox1;
        private System.Windows.Forms.Timer estiloFadeTimer;
        private ToolTip estiloTooltip;
        private Font estiloFonteNome;
        private Font estiloFonteIP;
        private Font estiloFonteInicial;

        private System.Windows.Forms.Timer aTimerVer;
        private System.Windows.Forms.Timer aTimerAnim;
        private Button aBotPremido;
        private System.Windows.Forms.Timer aTimerBot;

        private System.Drawing.RectangleF AR(float x, float y, float w, float h)
        {
            // Every coordinate and size is multiplied by the same aK, so the layout keeps its
            // proportions; with aK at 1.5, (10, 20, 100, 40) becomes (15, 30, 150, 60).
            return new System.Drawing.RectangleF(x * aK, y * aK, w * aK, h * aK);
        }

        private System.Drawing.Rectangle ARI(float x, float y, float w, float h)
        {
            // Rounds each component separately, so neighbouring scaled rectangles can end up one
            // pixel apart or overlapping.
            return System.Drawing.Rectangle.Round(AR(x, y, w, h));
        }
    }
}
