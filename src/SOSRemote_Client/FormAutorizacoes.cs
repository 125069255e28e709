/*
 * Shows a fixed-size dialog that lists authorized technicians, each an IP paired with a name held
 * in aLista, and lets the user rename or delete the selected entry. The constructor builds every
 * control from 96 DPI design coordinates scaled by aK, loads the list, then calls AVerEstado once
 * and again on a 100 ms timer. Both button handlers edit aLista at the ListBox's selected index
 * and then call AGuardar, so the rows and aLista must stay in the same order.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic;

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

        /// <summary>
        /// Ratio of the window's DPI to 96, so 144 DPI gives 1.5; it stays 1 when the DPI can't be
        /// read.
        /// </summary>
        private float aK = 1f;
        private int aContagem;
        private float aAnim;
        // Os técnicos autorizados, pela ordem do ficheiro: IP e nome.
        private readonly List<KeyValuePair<string, string>> aLista = new List<KeyValuePair<string, string>>();

        public FormAutorizacoes()
        {
            // Any failure while reading the DPI falls back to an unscaled layout instead of
            // stopping the form.
            try { aK = FormIntro.LerDpi(this) / 96f; } catch { aK = 1f; }
            // Automatic scaling is off because every bound and font size below is already
            // multiplied by aK through AR and ARI.
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(22, 30, 43);
            // At aK = 1.5 the 360 by 330 design size becomes 540 by 495 pixels.
            ClientSize = ARI(0, 0, 360, 330).Size;
            Text = Idioma.T("Autorizações", "Authorizations");
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.listBox1 = new ListBox();
            this.listBox1.Bounds = ARI(20, 50, 320, 200);
            this.listBox1.BorderStyle = BorderStyle.None;
            this.listBox1.BackColor = Color.FromArgb(30, 40, 56);
            this.listBox1.ForeColor = Color.White;
            // A pixel-unit size of 13 times aK keeps the text in proportion with the hand-scaled
            // bounds.
            this.listBox1.Font = new Font("Segoe UI", 13f * aK, FontStyle.Regular, GraphicsUnit.Pixel);

            this.aVazio = new Label();
            // Uses the same bounds as the list, so the label covers it exactly once BringToFront
            // below puts it on top.
            this.aVazio.Bounds = ARI(20, 50, 320, 200);
            this.aVazio.TextAlign = ContentAlignment.MiddleCenter;
            this.aVazio.BackColor = this.listBox1.BackColor;
            this.aVazio.ForeColor = Color.FromArgb(128, 144, 166);
            this.aVazio.Font = this.listBox1.Font;
            this.aVazio.Text = Idioma.T("Ainda não há técnicos autorizados.", "No authorized technicians yet.");

            this.btnRenomear = ABotao(ARI(20, 270, 154, 38), Idioma.T("Renomear", "Rename"));
            this.btnEliminar = ABotao(ARI(186, 270, 154, 38), Idioma.T("Eliminar", "Delete"));
            this.btnRenomear.Click += delegate
            {
                // The ListBox index is used directly into aLista, which relies on the rows
                // matching aLista one for one and in order.
                int i = this.listBox1.SelectedIndex;
                if (i < 0) return;
                string nome = Interaction.InputBox(Idioma.T("Novo nome para ", "New name for ") + aLista[i].Key,
                    Idioma.T("Renomear", "Rename"), aLista[i].Value, -1, -1).Trim();
                // Cancelar devolve "", tal como uma resposta vazia: nada muda.
                if (nome.Length == 0) return;
                // KeyValuePair can't be changed in place, so the entry is replaced whole, keeping
                // the IP key and changing only the name.
                aLista[i] = new KeyValuePair<string, string>(aLista[i].Key, nome);
                AGuardar();
                // Selects the same row again after saving; it still holds the renamed entry,
                // because only its value changed.
                this.listBox1.SelectedIndex = i;
            };
            this.btnEliminar.Click += delegate
            {
                int i = this.listBox1.SelectedIndex;
                // With nothing selected SelectedIndex is -1 and nothing is removed.
                if (i < 0) return;
                aLista.RemoveAt(i);
                AGuardar();
            };

            Controls.Add(this.listBox1);
            Controls.Add(this.aVazio);
            Controls.Add(this.btnRenomear);
            Controls.Add(this.btnEliminar);
            this.aVazio.BringToFront();

            this.aTimerVer = new System.Windows.Forms.Timer();
            this.aTimerVer.Interval = 100;
            this.aTimerVer.Tick += delegate { AVerEstado(); };
            // O reveal: aAnim de 0 a 1 em cerca de 150 ms.
            this.aTimerAnim = new System.Windows.Forms.Timer();
            this.aTimerAnim.Interval = 15;
            this.aTimerAnim.Tick += delegate
            {
                // Each tick adds 0.1 and clamps at 1, and the timer stops once it reaches 1, so
                // the redraw on the last tick sees exactly 1.
                aAnim = System.Math.Min(1f, aAnim + 0.1f);
                if (aAnim >= 1f) this.aTimerAnim.Stop();
                ARedesenhar();
            };
            // Both timers are disposed with the form, and any exception raised while doing so is
            // ignored.
            Disposed += delegate { try { this.aTimerVer.Dispose(); this.aTimerAnim.Dispose(); } catch { } };

            // The list is loaded before the layout flag is set and before the first state check.
            // That check runs at once instead of waiting for the first 100 ms tick.
            ACarregar();
            aLayoutAtivo = true;
            AVerEstado();
            this.aTimerVer.Start();
        }

        /// <summary>
        /// Builds a flat dark button at an already scaled rectangle, with the same pixel font size
        /// as the list.
        /// </summary>
        private Button ABotao(Rectangle zona, string texto)
        {
            Button b = new Button();
            b.Bounds = zona;
            b.Text = texto;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderColor = Color.FromArgb(48, 62, 82);
            b.BackColor = Color.FromArgb(30, 40, 56);
            b.ForeColor = Color.White;
            b.Font = new Font("Segoe UI", 13f * aK, FontStyle.Regular, GraphicsUnit.Pixel);
            return b;
        }

        /// <summary>
        /// Multiplies every design coordinate and size by aK, keeping fractions.
        /// </summary>
        private RectangleF AR(float x, float y, float w, float h)
        {
            return new RectangleF(x * aK, y * aK, w * aK, h * aK);
        }

        /// <summary>
        /// Rounds the scaled rectangle to whole pixels; with aK = 1.5, ARI(20, 270, 154, 38) gives
        /// (30, 405, 231, 57).
        /// </summary>
        private Rectangle ARI(float x, float y, float w, float h)
        {
            return Rectangle.Round(AR(x, y, w, h));
        }
    }
}
