/*
 * Checks FormIntro's lifetime: run as the main form it is fully opaque 1.5 s in and closes by
 * itself 4 to 6 s after start, while a key press closes and disposes it at once.
 */
using System.Diagnostics;
using System.Windows.Forms;
using SOSRemote_Client;
using Xunit;

public class FormIntroTestes
{
    class IntroTeste : FormIntro
    {
        /// <summary>
        /// OnKeyDown is protected, so this subclass exposes it to send Enter.
        /// </summary>
        public void Tecla() { OnKeyDown(new KeyEventArgs(Keys.Enter)); }
    }

    [Fact]
    public void Aparece_e_fecha_sozinha_ao_fim_da_animacao()
    {
        double opacidade = 0;
        Stopwatch sw = Stopwatch.StartNew();
        using (FormIntro f = new FormIntro())
        using (Timer meio = new Timer())
        {
            meio.Interval = 1500;
            meio.Tick += delegate { meio.Stop(); opacidade = f.Opacity; };
            meio.Start();
            Application.Run(f);
        }
        Assert.Equal(1.0, opacidade, 2);
        Assert.InRange(sw.Elapsed.TotalSeconds, 4.0, 6.0);
    }

    [Fact]
    public void Uma_tecla_fecha_logo()
    {
        IntroTeste f = new IntroTeste();
        f.Show();
        Ajuda.Esperar(300);
        f.Tecla();
        Assert.True(f.IsDisposed);
    }
}
