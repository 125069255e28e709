using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    /// <summary>
    /// Aparição do SOS Remote. O logótipo forma-se a partir de partículas que voam
    /// até à posição de cada letra, sobre um fundo de pontos que derivam lentamente.
    /// Fecha sozinha no fim da animação, ou com um clique ou uma tecla.
    /// </summary>
    public partial class FormIntro : Form
    {
        private readonly Stopwatch relogio = new Stopwatch();
        private float k = 1f;
        private float pPasso = 2.7f;
        private readonly Random faisca = new Random(3);

        public FormIntro()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(5, 11, 20);
            KeyPreview = true;
            Opacity = 0;
            Text = NOME_APP;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            try
            {
                // Image.FromStream needs its stream to stay open for the image's lifetime, so the
                // stream is kept in a field.
                logoStream = new System.IO.MemoryStream(Convert.FromBase64String(LOGO_BASE64));
                logo = Image.FromStream(logoStream);
                silhueta = CriarSilhueta(logo);
                float w = ALTURA_LOGO * logo.Width / logo.Height;
                rLogoBase = new RectangleF(CX - w / 2, 79f, w, ALTURA_LOGO);
                CriarParticulas(logo);
            }
            catch { logo = null; silhueta = null; nPart = 0; }

            // Semente fixa, para a animação ser sempre a mesma.
            Random variancia = new Random(11);
            nos = new PointF[46];
            vel = new PointF[46];
            for (int i = 0; i < nos.Length; i++)
            {
                nos[i] = new PointF((float)variancia.NextDouble() * LARGURA,
                                    (float)variancia.NextDouble() * ALTURA);

                // Cada ponto com a sua velocidade (px/s) e a sua direção.
                double angulo = variancia.NextDouble() * Math.PI * 2;
                float velocidade = 6f + (float)variancia.NextDouble() * 10f;
                vel[i] = new PointF((float)Math.Cos(angulo) * velocidade,
                                   (float)Math.Sin(angulo) * velocidade);
            }

            timer = new Timer();
            timer.Interval = 15;
            timer.Tick += delegate { Avancar(); };
            MouseClick += delegate { Terminar(); };
            KeyDown += delegate { Terminar(); };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try { k = LerDpi(this) / 96f; } catch { k = 1f; }
            ClientSize = new Size((int)(LARGURA * k), (int)(ALTURA * k));
            CenterToScreen();
            try
            {
                using (GraphicsPath g = Arredondado(new RectangleF(0, 0, ClientSize.Width, ClientSize.Height), 18 * k))
                    Region = new Region(g);
            }
            catch { }
            relogio.Start();
            timer.Start();
        }

        /// <summary>
        /// DeviceDpi à parte: onde o Mono não o tem, a falta rebenta aqui, dentro do try de quem
        /// chama, e não no método inteiro.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int LerDpi(Control c) { return c.DeviceDpi; }

        /// <summary>
        /// Atualiza a opacidade e move os pontos do fundo; quem sai por uma margem
        /// reentra pela oposta.
        /// </summary>
        private void Avancar()
        {
            try
            {
                float decorrido = (float)relogio.Elapsed.TotalSeconds;
                // dt is capped at 0.05 s, so a stalled timer or a slow frame moves the points by
                // at most one short step.
                float dt = Math.Min(0.05f, decorrido - tAnterior);
                tAnterior = decorrido;

                if (decorrido < 0.3f) Opacity = decorrido / 0.3f;
                else if (decorrido > DURACAO - 0.4f) Opacity = Math.Max(0, (DURACAO - decorrido) / 0.4f);
                else Opacity = 1;

                for (int i = 0; i < nos.Length; i++)
                {
                    float x = nos[i].X + vel[i].X * dt;
                    float y = nos[i].Y + vel[i].Y * dt;

                    // Points wrap only once they are 20 px outside the area, so they leave fully
                    // before reappearing on the opposite side.
                    if (x < -20) x = LARGURA + 20;
                    if (x > LARGURA + 20) x = -20;
                    if (y < -20) y = ALTURA + 20;
                    if (y > ALTURA + 20) y = -20;

                    nos[i] = new PointF(x, y);
                }
                Invalidate();
                if (decorrido >= DURACAO) Terminar();
            }
            catch { Terminar(); }
        }

        private void Terminar()
        {
            // The timer, a click and a key can each call this; the flag lets Close run only once.
            if (aFechar) return;
            aFechar = true;
            try { timer.Stop(); } catch { }
            Close();
        }

        /// <summary>
        /// Guarda as posições de arranque e de chegada de cada partícula. Cada uma
        /// corresponde a um ponto opaco do logótipo; parte de um ponto à volta do centro
        /// e as de baixo arrancam mais cedo.
        /// </summary>
        private void CriarParticulas(Image origem)
        {
            using (Bitmap mascara = new Bitmap(origem.Width, origem.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(mascara)) g.DrawImage(origem, 0, 0, origem.Width, origem.Height);
                BitmapData d = mascara.LockBits(new Rectangle(0, 0, mascara.Width, mascara.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int stride = Math.Abs(d.Stride);
                byte[] px = new byte[stride * mascara.Height];
                Marshal.Copy(d.Scan0, px, 0, px.Length);
                mascara.UnlockBits(d);

                // Samples one pixel per 6×6 cell, at its centre (offset 3). A 300×120 logo gives
                // 50×20 = 1000 slots; only the first nPart are filled.
                int passo = 6, cols = mascara.Width / passo, lins = mascara.Height / passo;
                int n = cols * lins;
                pAlvoX = new float[n]; pAlvoY = new float[n];
                pIniX = new float[n]; pIniY = new float[n];
                pAtraso = new float[n]; pRodar = new float[n]; pCor = new int[n];

                Random alea = new Random(7);
                float sc = rLogoBase.Width / mascara.Width;
                // The grid step in form units, so the landed squares tile the logo without gaps.
                pPasso = passo * sc;
                int conta = 0;
                for (int a = 0; a < lins; a++)
                for (int b = 0; b < cols; b++)
                {
                    int x = b * passo + passo / 2, y = a * passo + passo / 2;
                    // Format32bppArgb is stored as B, G, R, A in memory, so idx+3 is alpha and
                    // px[idx] is blue.
                    int idx = y * stride + x * 4;
                    // Cells with alpha below 140 are skipped and get no particle.
                    if (px[idx + 3] < 140) continue;

                    float lum = (0.11f * px[idx] + 0.59f * px[idx + 1] + 0.30f * px[idx + 2]) / 255f;
                    int r = (int)(18 + 182f * lum), gC = (int)(90 + 154f * lum), bC = (int)(150 + 105f * lum);
                    pCor[conta] = unchecked((int)0xEB000000) | (r << 16) | (gC << 8) | bC;

                    pAlvoX[conta] = rLogoBase.X + x * sc;
                    pAlvoY[conta] = rLogoBase.Y + y * sc;
                    double ang = alea.NextDouble() * Math.PI * 2;
                    float dist = 240 + (float)alea.NextDouble() * 200;
                    pIniX[conta] = CX + (float)Math.Cos(ang) * dist;
                    // The 0.75 factor squashes the start ring into an ellipse.
                    pIniY[conta] = CY + (float)Math.Sin(ang) * dist * 0.75f;
                    // altura is 1 at the top row and 0 at the bottom, so lower particles get a
                    // smaller delay. The delay ranges from 0 to about 0.7 s.
                    float altura = 1f - y / (float)mascara.Height;
                    pAtraso[conta] = altura * 0.45f + (float)alea.NextDouble() * 0.25f;
                    pRodar[conta] = D_VOO + (float)alea.NextDouble() * D_VOO;
                    conta++;
                }
                nPart = conta;
            }
        }

        /// <summary>
        /// Posição de uma partícula no instante e (0 na partida, 1 pousada na letra):
        /// percorre o caminho em reta, rodado à volta do centro por um ângulo que se
        /// anula à chegada.
        /// </summary>
        private void PosicaoParticula(int i, float e, out float x, out float y)
        {
            float X = pIniX[i] + (pAlvoX[i] - pIniX[i]) * e;
            float Y = pIniY[i] + (pAlvoY[i] - pIniY[i]) * e;
            // The rotation falls off with (1-e)², so it is largest at departure and exactly 0 at e
            // = 1, where the particle lands on its target.
            float ang = pRodar[i] * (1f - e) * (1f - e) * 1.7f;
            float cos = (float)Math.Cos(ang), sen = (float)Math.Sin(ang);
            float dx = X - CX, dy = Y - CY;
            x = CX + dx * cos - dy * sen;
            y = CY + dx * sen + dy * cos;
        }

        /// <summary>
        /// Pinta o quadrado da partícula nos pixels da tela.
        /// </summary>
        private void Ponto(float x, float y, int cor, int tam, int w, int h)
        {
            // Positions are in form units; k converts them to device pixels. telaPx is row-major
            // with row length w.
            int px = (int)(x * k), py = (int)(y * k);
            for (int dy = 0; dy < tam; dy++)
            {
                int yy = py + dy;
                if (yy < 0 || yy >= h) continue;
                int off = yy * w;
                for (int dx = 0; dx < tam; dx++)
                {
                    int xx = px + dx;
                    if (xx < 0 || xx >= w) continue;
                    // Later squares overwrite earlier ones, so the trails drawn after a head cover
                    // it where they overlap.
                    telaPx[off + xx] = cor;
                }
            }
        }

        /// <summary>
        /// Mistura duas cores inteiras ARGB com a proporção pedida (0 a 1) e a
        /// transparência pedida (0 a 255).
        /// </summary>
        private static int Mistura(int c1, int c2, float f, int alfa)
        {
            if (alfa < 0) alfa = 0;
            if (alfa > 255) alfa = 255;
            int r = (int)((c1 >> 16 & 255) + ((c2 >> 16 & 255) - (c1 >> 16 & 255)) * f);
            int gC = (int)((c1 >> 8 & 255) + ((c2 >> 8 & 255) - (c1 >> 8 & 255)) * f);
            int bC = (int)((c1 & 255) + ((c2 & 255) - (c1 & 255)) * f);
            return alfa << 24 | r << 16 | gC << 8 | bC;
        }
        /// <summary>
        /// Desenha as partículas em voo: cada uma vai da sua partida até à letra, acendendo-se
        /// pelo caminho e deixando dois rastos mais fracos atrás de si. O brilho faz-se num
        /// bitmap quatro vezes mais pequeno, ampliado com suavidade. Para ser rápido, tudo é
        /// feito numa matriz de pixéis, copiada para o bitmap de uma só vez.
        /// </summary>
        private void DesenharParticulas(Graphics g, float t, float limiteY)
        {
            int w = ClientSize.Width, h = ClientSize.Height;
            if (w <= 0 || h <= 0 || nPart == 0) return;
            if (tela == null || tela.Width != w || tela.Height != h)
            {
                if (tela != null) tela.Dispose();
                if (telaBrilho != null) telaBrilho.Dispose();
                tela = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                // Max(1) keeps the glow bitmap valid on very small windows, because a zero-size
                // Bitmap cannot be created.
                telaBrilho = new Bitmap(Math.Max(1, w / 4), Math.Max(1, h / 4), PixelFormat.Format32bppArgb);
                telaPx = new int[w * h];
            }
            // Zero is fully transparent, so cleared pixels show the background.
            Array.Clear(telaPx, 0, telaPx.Length);

            int tam = Math.Max(2, (int)Math.Ceiling(pPasso * k));
            bool algumaVez = false;
            int ciano = CIANO.ToArgb();

            for (int i = 0; i < nPart; i++)
            {
                if (pAlvoY[i] > limiteY) continue;
                // vida is the fraction of the flight done. For example, if t − T_PART − pAtraso is
                // half of D_VOO, vida is 0.5.
                float vida = (t - T_PART - pAtraso[i]) / D_VOO;
                if (vida <= 0) continue;             // ainda não partiu
                if (vida > 1) vida = 1;

                // Cubic ease-out: vida 0.5 gives ease 0.875, so particles slow down as they
                // arrive.
                float ease = 1f - (1f - vida) * (1f - vida) * (1f - vida);
                PosicaoParticula(i, ease, out float x, out float y);
                // Alpha reaches full at vida 0.25.
                int alfaPart = (int)(255 * Math.Min(1f, vida * 4));
                // The colour moves from the bright tint toward the logo colour as vida². The alpha
                // never exceeds the particle's own alpha.
                Ponto(x, y, Mistura(ciano, pCor[i], vida * vida, Math.Min(alfaPart, pCor[i] >> 24 & 255)), tam, w, h);
                // Trails are dropped near arrival so landed particles show as single squares.
                if (vida < 0.95f)
                {
                    PosicaoParticula(i, Math.Max(0, ease - 0.07f), out float tx, out float ty);
                    Ponto(tx, ty, Mistura(ciano, ciano, 0f, alfaPart / 2), tam, w, h);
                    PosicaoParticula(i, Math.Max(0, ease - 0.14f), out tx, out ty);
                    Ponto(tx, ty, Mistura(ciano, ciano, 0f, alfaPart / 5), tam, w, h);
                }
                algumaVez = true;
            }
            // If no particle is in flight, the bitmap copy and glow pass are skipped.
            if (!algumaVez) return;

            BitmapData d = tela.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(telaPx, 0, d.Scan0, telaPx.Length);
            tela.UnlockBits(d);

            // O brilho: o desenho deste quadro, reduzido e depois ampliado.
            using (Graphics b = Graphics.FromImage(telaBrilho))
            {
                b.Clear(Color.Transparent);
                b.InterpolationMode = InterpolationMode.HighQualityBilinear;
                b.DrawImage(tela, 0, 0, telaBrilho.Width, telaBrilho.Height);
            }

            RectangleF dest = new RectangleF(0, 0, LARGURA, ALTURA);
            // The modes are saved and restored so later painting on g is unaffected.
            InterpolationMode imAnt = g.InterpolationMode;
            PixelOffsetMode pomAnt = g.PixelOffsetMode;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            DesenharComAlfa(g, telaBrilho, dest, 0.85f);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            // With nearest-neighbour scaling, Half offset keeps the squares from shifting by half
            // a pixel.
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.DrawImage(tela, dest);
            g.InterpolationMode = imAnt;
            g.PixelOffsetMode = pomAnt;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paint errors are swallowed so a failed frame does not stop the splash.
            try { Desenhar(e.Graphics, (float)relogio.Elapsed.TotalSeconds); }
            catch { }
        }
    }
}
