/*
 * Draws one frame of an animated intro screen for elapsed time t in seconds, and releases the
 * form's drawing resources. Desenhar paints layers in a fixed order, each later one on top:
 * background, grid, node network, corner brackets and percentage, glow, lock rings, logo scan-in,
 * scan line, title, subtitle, progress bar and frame. Each effect turns t into a 0–1 factor with
 * Lim or Suave, keyed to the phase constants. CriarSilhueta builds a white copy of the logo, and
 * DesenharComAlfa overlays it at partial opacity for the scan band, lock flash and shine sweep.
 * Dispose frees the timer, images and stream, with the logo stream last.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    public partial class FormIntro : Form
    {
        /// <summary>
        /// Logical canvas size; every coordinate in Desenhar is in this 640×400 space.
        /// </summary>
        const float LARGURA = 640f, ALTURA = 400f;
        /// <summary>
        /// Centre of the logo, glow, rings and arcs: (320, 150).
        /// </summary>
        const float CX = LARGURA / 2f, CY = 150f;

        /// <summary>
        /// Phase timeline in seconds. Particles start at T_PART, and D_VOO is also the life of the
        /// expanding ring after lock.
        /// </summary>
        const float T_PART = 0.15f, D_VOO = 0.7f;
        /// <summary>
        /// The logo scan runs from T_SCAN for D_SCAN seconds, ending at 1.95 s, which is exactly
        /// T_LOCK.
        /// </summary>
        const float T_SCAN = 1.30f, D_SCAN = 0.65f;
        /// <summary>
        /// Lock moment: the flash, rings, rotating arcs and the fade-out of the corner brackets all
        /// key off this.
        /// </summary>
        const float T_LOCK = 1.95f;
        /// <summary>
        /// Title reveal start; the subtitle follows 0.45 s later.
        /// </summary>
        const float T_TEXTO = 2.15f;

        /// <summary>
        /// Disposed in Dispose along with the images below.
        /// </summary>
        readonly Timer timer;
        /// <summary>
        /// Kept alive while logo exists and disposed after it in Dispose, because GDI+ reads an
        /// image's source stream for the image's lifetime.
        /// </summary>
        MemoryStream logoStream = null;
        Image logo = null;
        /// <summary>
        /// White, alpha-preserving copy of the logo from CriarSilhueta, used for flashes and
        /// highlights.
        /// </summary>
        Bitmap silhueta = null;
        RectangleF rLogoBase;
        /// <summary>
        /// Points of the background network; pairs closer than 110 units are joined by lines.
        /// </summary>
        readonly PointF[] nos;
        Bitmap tela = null, telaBrilho = null;

        const string NOME_APP = "SOS Remote Client";
        // Marcador: um PNG 300×120 de uma só cor, no lugar do logótipo que falta.
        const string LOGO_BASE64 = "iVBORw0KGgoAAAANSUhEUgAAASwAAAB4CAIAAADHd1h3AAABEElEQVR42u3TQQ0AAAjEsBOCYBSiBxnwaFIFS5bqAQ5FAjAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQTKgCmBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYED5aPsKwYk0rhNgAAAAASUVORK5CYII=";
        const float ALTURA_LOGO = 142f;
        // O fade-out começa aos 3.7 s e dura 0.4 s.
        const float DURACAO = 4.1f;
        /// <summary>
        /// Main accent colour, used at many alpha levels throughout the frame.
        /// </summary>
        static readonly Color CIANO = Color.FromArgb(168, 238, 255);
        /// <summary>
        /// Left colour of the progress-bar gradient, which runs to CIANO.
        /// </summary>
        static readonly Color AZUL = Color.FromArgb(28, 136, 214);

        readonly PointF[] vel;
        float tAnterior;
        bool aFechar;
        int nPart;
        float[] pAlvoX, pAlvoY, pIniX, pIniY, pAtraso, pRodar;
        int[] pCor;
        int[] telaPx;

        /// <summary>
        /// Renders the full frame for time t onto g. It clears, scales to the logical canvas, then
        /// draws every layer in stacking order, so moving a block changes what covers what.
        /// </summary>
        void Desenhar(Graphics g, float t)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            g.Clear(BackColor);
            // Set after Clear. All drawing below uses LARGURA × ALTURA units scaled by k.
            g.ScaleTransform(k, k);

            using (GraphicsPath gp = new GraphicsPath())
            {
                // The ellipse is much larger than the canvas, so the rectangle's corners still lie
                // inside the path the gradient brush paints.
                gp.AddEllipse(-200, -260, LARGURA + 400, ALTURA + 420);
                using (PathGradientBrush pg = new PathGradientBrush(gp))
                {
                    pg.CenterPoint = new PointF(CX, CY);
                    pg.CenterColor = Color.FromArgb(14, 50, 88);
                    pg.SurroundColors = new Color[] { Color.FromArgb(5, 11, 20) };
                    g.FillRectangle(pg, 0, 0, LARGURA, ALTURA);
                }
            }

            using (Pen trama = new Pen(Color.FromArgb(12, 140, 196, 240), 1f))
            {
                for (float x = 0f; x <= LARGURA; x += 32f) g.DrawLine(trama, x, 0f, x, ALTURA);
                for (float y = 0f; y <= ALTURA; y += 32f) g.DrawLine(trama, 0f, y, LARGURA, y);
            }

            // The network fades in from 0.10 s to 1.00 s; at t = 0.55 the factor is 0.5.
            float fRede = Lim((t - 0.10f) / 0.90f);

            // Every pair of nodes is tested once, so cost grows with the square of the node count.
            for (int i = 0; i < nos.Length; i++)
                for (int j = i + 1; j < nos.Length; j++)
                {
                    float dx = nos[i].X - nos[j].X, dy = nos[i].Y - nos[j].Y;
                    float d = (float)Math.Sqrt(dx * dx + dy * dy);
                    if (d > 110f) continue;
                    // Dims parts near the centre so the logo area stays clear: zero at distance 0,
                    // full from 170 units out.
                    float rad = Lim(Dist(nos[i], CX, CY) / 170f);
                    // Alpha falls with length and is scaled by both fades; for example d = 55 with
                    // both factors at 1 gives 90·0.5 = 45.
                    int al = (int)(90f * (1f - d / 110f) * fRede * rad);
                    // Skips near-invisible lines to avoid creating pens for nothing.
                    if (al > 2)
                    {
                        using (Pen pl = new Pen(Color.FromArgb(al, CIANO), 1f)) g.DrawLine(pl, nos[i], nos[j]);
                    }
                }

            for (int i = 0; i < nos.Length; i++)
            {
                float rad = Lim(Dist(nos[i], CX, CY) / 170f);
                int al = (int)(190f * fRede * rad);
                if (al > 2)
                {
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(al, CIANO))) g.FillEllipse(b, nos[i].X - 2f, nos[i].Y - 2f, 4f, 4f);
                }
            }

            // Brackets fade in over 0.10–0.50 s and out over T_LOCK to T_LOCK+0.35; at t = 0.30
            // the factor is 0.5.
            float fCant = Lim((t - 0.10f) / 0.4f) * (1f - Lim((t - T_LOCK) / 0.35f));
            if (fCant > 0f && logo != null)
            {
                // Brackets start 34 units outside the logo box and ease in to 16 by t = 0.70.
                float exp = 16f + 18f * (1f - Suave(Lim((t - 0.10f) / 0.60f)));
                RectangleF cant = RectangleF.Inflate(rLogoBase, exp, exp);
                float tam = 16f;
                using (Pen pc = new Pen(Color.FromArgb((int)(170f * fCant), CIANO), 1.6f))
                {
                    g.DrawLine(pc, cant.Left, cant.Top, cant.Left + tam, cant.Top);
                    g.DrawLine(pc, cant.Left, cant.Top, cant.Left, cant.Top + tam);
                    g.DrawLine(pc, cant.Right, cant.Top, cant.Right - tam, cant.Top);
                    g.DrawLine(pc, cant.Right, cant.Top, cant.Right, cant.Top + tam);
                    g.DrawLine(pc, cant.Left, cant.Bottom, cant.Left + tam, cant.Bottom);
                    g.DrawLine(pc, cant.Left, cant.Bottom, cant.Left, cant.Bottom - tam);
                    g.DrawLine(pc, cant.Right, cant.Bottom, cant.Right - tam, cant.Bottom);
                    g.DrawLine(pc, cant.Right, cant.Bottom, cant.Right, cant.Bottom - tam);
                }
                // Progress counts from T_PART to T_LOCK; at t = 1.05 it is 0.9/1.8, so 50%. The
                // "00" format pads single digits, and 100 still prints as "100".
                int perc = (int)(100f * Lim((t - T_PART) / (T_LOCK - T_PART)));
                using (Font f = new Font("Consolas", 10f, FontStyle.Regular, GraphicsUnit.Pixel))
                using (SolidBrush b = new SolidBrush(Color.FromArgb((int)(150f * fCant), CIANO)))
                {
                    g.DrawString(perc.ToString("00") + "%", f, b, cant.Right + 6f, cant.Bottom - 12f);
                }
            }

            // A radial glow behind the logo brightens from 1.30 s to 2.25 s.
            float fPulso = Lim((t - T_SCAN) / 0.95f);
            if (fPulso > 0f)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    float r = 120f;
                    gp.AddEllipse(CX - r, CY - r, r * 2f, r * 2f);
                    using (PathGradientBrush pg = new PathGradientBrush(gp))
                    {
                        pg.CenterColor = Color.FromArgb((int)(120f * fPulso), 30, 140, 220);
                        pg.SurroundColors = new Color[] { Color.FromArgb(0, 30, 140, 220) };
                        g.FillEllipse(pg, CX - r, CY - r, r * 2f, r * 2f);
                    }
                }
            }

            float fLock = 0f;
            if (t > T_LOCK)
            {
                // Lock effects fade in over 0.5 s after T_LOCK.
                fLock = Lim((t - T_LOCK) / 0.5f);
                for (int i = 0; i < 3; i++)
                {
                    // Three rings share a 1.7 s cycle, offset by a third. For example, at
                    // T_LOCK+0.85 ring 0 has phase 0.5, radius 147 and alpha 45·fLock; each ring
                    // grows from 72 to 222 as it fades.
                    float desfasagem = (((t - T_LOCK) / 1.7f) + i / 3f) % 1f;
                    float rAnel = 72f + 150f * desfasagem;
                    using (Pen pAnel = new Pen(Color.FromArgb((int)(90f * (1f - desfasagem) * fLock), CIANO), 1.4f))
                        g.DrawEllipse(pAnel, CX - rAnel, CY - rAnel, rAnel * 2f, rAnel * 2f);
                }
                // The arcs rotate at 70 degrees per second; each pair is 180 degrees apart and
                // sweeps open to its full length as fLock reaches 1.
                float angulo = t * 70f;
                float rarco = 92f;
                using (Pen pArco = new Pen(Color.FromArgb((int)(190f * fLock), CIANO), 3f))
                {
                    pArco.StartCap = LineCap.Round;
                    pArco.EndCap = LineCap.Round;
                    g.DrawArc(pArco, CX - rarco, CY - rarco, rarco * 2f, rarco * 2f, angulo, 60f * fLock);
                    g.DrawArc(pArco, CX - rarco, CY - rarco, rarco * 2f, rarco * 2f, angulo + 180f, 60f * fLock);
                }
                using (Pen pArco2 = new Pen(Color.FromArgb((int)(110f * fLock), CIANO), 2f))
                {
                    float r2 = 104f;
                    // The inner-radius pair turns the opposite way at 0.7 of the speed.
                    g.DrawArc(pArco2, CX - r2, CY - r2, r2 * 2f, r2 * 2f, (-angulo * 0.7f) + 30f, 35f * fLock);
                    g.DrawArc(pArco2, CX - r2, CY - r2, r2 * 2f, r2 * 2f, (-angulo * 0.7f) + 210f, 35f * fLock);
                }
            }

            float fVarre = Lim((t - T_SCAN) / D_SCAN);
            // The scan line moves from 2 units below the logo box at fVarre 0 up to 4 above its
            // top at fVarre 1. With a 100-unit box at fVarre 0.5 it sits 53 above Bottom+2.
            float yVarre = (rLogoBase.Bottom + 2f) - ((rLogoBase.Height + 6f) * fVarre);

            if (logo != null && t >= T_SCAN)
            {
                // The scale stays 1.0 before lock, then pulses to 1.05 at T_LOCK+0.175 and back to
                // 1.0 by T_LOCK+0.35, since the sine of π·Lim ends at 0.
                float escala = 1.0f + 0.05f * (float)Math.Sin(Math.PI * Lim((t - T_LOCK) / 0.35f));
                // After T_LOCK+0.6 the logo bobs ±2.2 units.
                float flutuar = t > T_LOCK + 0.60f ? (float)Math.Sin((t - T_LOCK - 0.6f) * 2.4f) * 2.2f : 0f;
                RectangleF rLogo = new RectangleF(CX - (rLogoBase.Width * escala) / 2f, CY - (rLogoBase.Height * escala) / 2f + flutuar, rLogoBase.Width * escala, rLogoBase.Height * escala);

                GraphicsState gsim = g.Save();
                // Clipping from the scan line downward reveals the logo bottom to top; once the
                // scan ends the logo is drawn unclipped.
                if (fVarre < 1f) g.SetClip(new RectangleF(0f, yVarre, LARGURA, ALTURA));
                g.DrawImage(logo, rLogo);
                g.Restore(gsim);
                if (fVarre < 1f && silhueta != null)
                {
                    gsim = g.Save();
                    // A 12-unit band just under the scan line is brightened with the silhouette.
                    g.SetClip(new RectangleF(0f, yVarre, LARGURA, 12f));
                    DesenharComAlfa(g, silhueta, rLogo, 0.45f);
                    g.Restore(gsim);
                }
                float forca = 1f - Lim((t - T_LOCK) / 0.35f);
                // White flash at lock, falling from 0.55 alpha to 0 over 0.35 s.
                if (t >= T_LOCK && forca > 0f && silhueta != null) DesenharComAlfa(g, silhueta, rLogo, 0.55f * forca);

                // The shine sweep runs from T_LOCK+0.45 (2.40 s) to 3.05 s.
                float fe = (t - T_LOCK - 0.45f) / D_SCAN;
                if (silhueta != null && fe > 0f && fe < 1f)
                {
                    // The beam centre eases from 60 left of the logo to 60 right of it.
                    float xHaz = (rLogo.Left - 60f) + ((rLogo.Width + 120f) * Suave(fe));
                    gsim = g.Save();
                    for (int camada = 0; camada < 2; camada++)
                    {
                        // A wide soft layer (68 wide, 0.28 alpha) is drawn first, then a narrow
                        // brighter core (28 wide, 0.50).
                        float meia = camada == 0 ? 34f : 14f;
                        float alfa = camada == 0 ? 0.28f : 0.50f;
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            // A parallelogram leaning 60 units right at the top clips the
                            // silhouette into a slanted beam.
                            gp.AddPolygon(new PointF[] {
                                new PointF(xHaz - meia, rLogo.Bottom + 10f),
                                new PointF(xHaz + meia, rLogo.Bottom + 10f),
                                new PointF(xHaz + meia + 60f, rLogo.Top - 10f),
                                new PointF(xHaz - meia + 60f, rLogo.Top - 10f)
                            });
                            g.SetClip(gp);
                            DesenharComAlfa(g, silhueta, rLogo, alfa);
                            g.ResetClip();
                        }
                    }
                    g.Restore(gsim);
                }
            }

            // Particles are drawn only until 2 s, just after lock. The scan line position is
            // passed once scanning starts, and float.MaxValue before.
            if (t < 2f) DesenharParticulas(g, t, t >= T_SCAN ? yVarre : float.MaxValue);

            // Scan-line decoration exists only while the scan is running.
            if (t >= T_SCAN && fVarre < 1f)
            {
                float xEsq = rLogoBase.Left - 26f, xDir = rLogoBase.Right + 26f;
                // A 24-unit glow fades downward from the line across the logo width plus 26 on
                // each side.
                using (LinearGradientBrush pl = new LinearGradientBrush(new PointF(0f, yVarre), new PointF(0f, yVarre + 24f), Color.FromArgb(90, CIANO), Color.FromArgb(0, CIANO)))
                    g.FillRectangle(pl, xEsq, yVarre, xDir - xEsq, 24f);
                using (LinearGradientBrush pl = new LinearGradientBrush(new PointF(xEsq, 0f), new PointF(xDir, 0f), Color.Transparent, Color.Transparent))
                {
                    // Three stops make the line transparent at both ends and brightest in the
                    // middle.
                    ColorBlend cb = new ColorBlend(3);
                    cb.Colors = new Color[] { Color.FromArgb(0, CIANO), Color.FromArgb(255, 210, 248, 255), Color.FromArgb(0, CIANO) };
                    cb.Positions = new float[] { 0f, 0.50f, 1f };
                    pl.InterpolationColors = cb;
                    using (Pen pl2 = new Pen(pl, 2f)) g.DrawLine(pl2, xEsq, yVarre, xDir, yVarre);
                }
                using (SolidBrush pt = new SolidBrush(Color.FromArgb(220, 230, 252, 255)))
                    for (int i = 0; i < 7; i++)
                    {
                        // Seven random sparks per frame ride along the line, up to 4 units above
                        // it, so they flicker each redraw.
                        float x = rLogoBase.Left + (float)(faisca.NextDouble() * rLogoBase.Width);
                        float tam = 1.5f + (float)faisca.NextDouble() * 2f;
                        g.FillEllipse(pt, x - tam / 2f, yVarre - tam / 2f - (float)(faisca.NextDouble() * 4f), tam, tam);
                    }
            }

            // A shock ring expands from radius 70 to 240 over 0.7 s after lock, thinning from
            // width 3 to 0.5 and fading out.
            float fAnel = Lim((t - T_LOCK) / D_VOO);
            if (t >= T_LOCK && fAnel < 1f)
            {
                float ra = 70f + 170f * Suave(fAnel);
                using (Pen pa = new Pen(Color.FromArgb((int)(200f * (1f - fAnel)), CIANO), 2.5f * (1f - fAnel) + 0.5f))
                    g.DrawEllipse(pa, CX - ra, CY - ra, ra * 2f, ra * 2f);
            }

            // The title is revealed left to right over 0.55 s from T_TEXTO, eased.
            float foTit = Suave(Lim((t - T_TEXTO) / 0.55f));
            if (foTit > 0f)
            {
                using (Font ftS = new Font("Segoe UI", 30f, FontStyle.Bold, GraphicsUnit.Pixel))
                using (Font ftR = new Font("Segoe UI Light", 30f, FontStyle.Regular, GraphicsUnit.Pixel))
                using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    // Needed so the width of "SOS " includes its space and "Remote" starts after
                    // it.
                    sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    float wS = g.MeasureString("SOS ", ftS, 1000, sf).Width;
                    float wR = g.MeasureString("Remote", ftR, 1000, sf).Width;
                    float xT = CX - (wS + wR) / 2f;
                    float yT = 238f;
                    GraphicsState gsT = g.Save();
                    // The clip width grows with foTit; at 0.5, the left half of the title (plus
                    // padding) shows.
                    g.SetClip(new RectangleF(xT - 4f, yT - 6f, (wS + wR + 8f) * foTit, 50f));
                    using (SolidBrush b1 = new SolidBrush(Color.White)) using (SolidBrush b2 = new SolidBrush(CIANO))
                    {
                        g.DrawString("SOS ", ftS, b1, xT, yT, sf);
                        g.DrawString("Remote", ftR, b2, xT + wS, yT, sf);
                    }
                    g.Restore(gsT);
                    // A cursor bar marks the reveal edge until the title is complete.
                    if (foTit < 1f)
                    {
                        float fimV = (xT - 4f) + (wS + wR + 8f) * foTit;
                        using (Pen pv = new Pen(CIANO, 2f)) g.DrawLine(pv, fimV, yT - 2f, fimV, yT + 38f);
                    }
                }
            }

            float foLin = Lim((t - T_TEXTO - 0.45f) / 0.5f);
            if (foLin > 0f)
            {
                string sub = Idioma.T("SUPORTE TÉCNICO À DISTÂNCIA", "REMOTE TECHNICAL SUPPORT");
                using (Font ft = new Font("Segoe UI Semibold", 11f, FontStyle.Regular, GraphicsUnit.Pixel))
                using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    float esp = 3.2f, total = 0f;
                    // Each character is measured separately plus 3.2 units of letter spacing; the
                    // trailing spacing is then removed so the text centres exactly.
                    foreach (char c in sub) total += g.MeasureString(c.ToString(), ft, 100, sf).Width + esp;
                    total -= esp;
                    // The subtitle rises 6 units into place as it fades in.
                    float x = CX - total / 2f, yb = 284f + 6f * (1f - foLin);
                    using (SolidBrush bs = new SolidBrush(Color.FromArgb((int)(220f * foLin), 166, 183, 199)))
                        foreach (char c in sub) { g.DrawString(c.ToString(), ft, bs, x, yb, sf); x += g.MeasureString(c.ToString(), ft, 100, sf).Width + esp; }
                    using (Pen pl = new Pen(Color.FromArgb((int)(170f * foLin), CIANO), 1.5f))
                    {
                        // Side rules grow to 26 units, with a 12-unit gap from the text.
                        float w = 26f * foLin;
                        float yl = yb + 7f;
                        g.DrawLine(pl, CX - total / 2f - 12f - w, yl, CX - total / 2f - 12f, yl);
                        g.DrawLine(pl, CX + total / 2f + 12f, yl, CX + total / 2f + 12f + w, yl);
                    }
                }
            }

            // The bar fills from 0.30 s to 3.50 s. At t = 1.90 the input is 0.5 and Suave gives
            // 0.5, so the end point is 48 + 544·0.5 = 320.
            float fBarra = Suave(Lim((t - 0.30f) / 3.20f));
            // The track spans 48 to 592 at y = 352.
            float xIni = 48f, xFim = 592f, yB = 352f;
            using (Pen bf = new Pen(Color.FromArgb(30, 140, 196, 240), 3f))
            {
                bf.StartCap = LineCap.Round; bf.EndCap = LineCap.Round;
                g.DrawLine(bf, xIni, yB, xFim, yB);
            }
            float fimB = xIni + (xFim - xIni) * fBarra;
            // Skips the fill and the end dot until the bar has moved past its start.
            if (fimB > xIni + 1f)
            {
                using (LinearGradientBrush bg = new LinearGradientBrush(new PointF(xIni, yB), new PointF(xFim, yB), AZUL, CIANO))
                using (Pen pb = new Pen(bg, 3f))
                {
                    pb.StartCap = LineCap.Round; pb.EndCap = LineCap.Round;
                    g.DrawLine(pb, xIni, yB, fimB, yB);
                }
                using (SolidBrush pc = new SolidBrush(Color.FromArgb(70, CIANO))) g.FillEllipse(pc, fimB - 7f, yB - 7f, 14f, 14f);
                using (SolidBrush pb = new SolidBrush(Color.White)) g.FillEllipse(pb, fimB - 3f, yB - 3f, 6f, 6f);
            }
            using (Font ftBar = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Pixel))
            using (SolidBrush bsB = new SolidBrush(Color.FromArgb(150, 166, 183, 199)))
            {
                // Switches to the ready text once the bar is 98% full.
                string la = fBarra < 0.98f ? Idioma.T("A iniciar o ", "Starting ") + "SOS Remote Client..." : Idioma.T("Pronto", "Ready");
                g.DrawString(la, ftBar, bsB, xIni - 2f, yB + 10f);
                SizeF szV = g.MeasureString("v1.1", ftBar);
                g.DrawString("v1.1", ftBar, bsB, xFim - szV.Width + 2f, yB + 10f);
            }

            // Brackets in the top-left and top-right corners, 22 units long and inset 18.
            using (Pen cant = new Pen(Color.FromArgb(70, 140, 196, 240), 1.5f))
            {
                float t2 = 18f, l = 22f;
                g.DrawLine(cant, t2, t2, t2 + l, t2); g.DrawLine(cant, t2, t2, t2, t2 + l);
                g.DrawLine(cant, LARGURA - t2, t2, LARGURA - t2 - l, t2); g.DrawLine(cant, LARGURA - t2, t2, LARGURA - t2, t2 + l);
            }
            using (Font ftN = new Font("Segoe UI Semibold", 10f, FontStyle.Regular, GraphicsUnit.Pixel))
            using (SolidBrush bsN = new SolidBrush(Color.FromArgb((int)(160f * fRede), CIANO)))
            {
                // The label fades in with the network.
                g.DrawString(Idioma.T("MODO CLIENTE", "CLIENT MODE"), ftN, bsN, 46f, 24f);
            }

            // The border is inset half a unit, so the stroke is not cut off at the canvas edges.
            using (GraphicsPath gpB = Arredondado(new RectangleF(0.5f, 0.5f, LARGURA - 1f, ALTURA - 1f), 18f))
            using (Pen borda = new Pen(Color.FromArgb(80, CIANO), 1.2f))
            {
                g.DrawPath(borda, gpB);
            }
        }

        /// <summary>
        /// Clamps to the 0–1 range; for example 1.3 gives 1 and -0.2 gives 0.
        /// </summary>
        static float Lim(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }
        /// <summary>
        /// Smoothstep on the clamped value: 0.25 gives 0.15625, 0.5 gives 0.5 and 0.75 gives
        /// 0.84375.
        /// </summary>
        static float Suave(float v) { v = Lim(v); return v * v * (3f - 2f * v); }
        static float Dist(PointF p, float x, float y) { float a = p.X - x, b = p.Y - y; return (float)Math.Sqrt(a * a + b * b); }

        /// <summary>
        /// Builds a closed rounded rectangle from four quarter arcs of diameter 2·raio. The path
        /// joins consecutive arcs with straight edges, and the caller must dispose it.
        /// </summary>
        static GraphicsPath Arredondado(RectangleF r, float raio)
        {
            float d = raio * 2f;
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(r.X, r.Y, d, d, 180f, 90f);
            gp.AddArc(r.Right - d, r.Y, d, d, 270f, 90f);
            gp.AddArc(r.Right - d, r.Bottom - d, d, d, 0f, 90f);
            gp.AddArc(r.X, r.Bottom - d, d, d, 90f, 90f);
            gp.CloseFigure();
            return gp;
        }

        /// <summary>
        /// Draws img into destino at the given opacity. Near-zero alpha draws nothing and near-one
        /// alpha uses a plain draw. Otherwise a colour matrix scales alpha through Matrix33, which
        /// needs the three-point overload (upper-left, upper-right, lower-left) that accepts
        /// ImageAttributes.
        /// </summary>
        static void DesenharComAlfa(Graphics g, Image img, RectangleF destino, float alfa)
        {
            if (alfa <= 0.001f) return;
            if (alfa >= 0.999f) { g.DrawImage(img, destino); return; }
            ColorMatrix cm = new ColorMatrix();
            cm.Matrix33 = alfa;
            using (ImageAttributes ia = new ImageAttributes())
            {
                ia.SetColorMatrix(cm);
                PointF[] ptos = new PointF[] { new PointF(destino.Left, destino.Top), new PointF(destino.Right, destino.Top), new PointF(destino.Left, destino.Bottom) };
                g.DrawImage(img, ptos, new RectangleF(0f, 0f, img.Width, img.Height), GraphicsUnit.Pixel, ia);
            }
        }

        /// <summary>
        /// Returns a new bitmap, owned by the caller, with the same alpha as origem but with every
        /// colour channel set to 255, so it is a white silhouette.
        /// </summary>
        static Bitmap CriarSilhueta(Image origem)
        {
            // Drawing into 32bppArgb fixes the byte layout at blue, green, red, alpha per pixel.
            Bitmap b = new Bitmap(origem.Width, origem.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(b)) g.DrawImage(origem, 0, 0, origem.Width, origem.Height);
            Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
            BitmapData bd = b.LockBits(r, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Math.Abs covers bottom-up bitmaps with a negative stride. At 4 bytes per pixel each
            // row has no padding, so stepping by 4 visits every pixel.
            int n = Math.Abs(bd.Stride) * b.Height;
            byte[] buf = new byte[n];
            Marshal.Copy(bd.Scan0, buf, 0, n);
            // Only bytes 0–2 of each pixel are set, keeping byte 3 (alpha) and thus the logo's
            // shape.
            for (int i = 0; i < n; i += 4) { buf[i] = 255; buf[i + 1] = 255; buf[i + 2] = 255; }
            Marshal.Copy(buf, 0, bd.Scan0, n);
            b.UnlockBits(bd);
            return b;
        }

        /// <summary>
        /// Each release is wrapped on its own, so one failure does not skip the rest. logoStream
        /// comes after logo because the image depends on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { timer.Dispose(); } catch { }
                try { if (logo != null) logo.Dispose(); } catch { }
                try { if (silhueta != null) silhueta.Dispose(); } catch { }
                try { if (tela != null) tela.Dispose(); } catch { }
                try { if (telaBrilho != null) telaBrilho.Dispose(); } catch { }
                try { if (logoStream != null) logoStream.Dispose(); } catch { }
            }
            base.Dispose(disposing);
        }
    }
}
