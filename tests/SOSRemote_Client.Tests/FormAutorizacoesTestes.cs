/*
 * Tests FormAutorizacoes against the real autorizacoes.txt. xUnit builds a new instance for each
 * test, so the constructor seeds the file and Dispose puts the earlier contents back around every
 * test. Each test opens the form, waits for it to load, and checks the list, the empty label, the
 * animated background or what is written back to disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SOSRemote_Client;
using Xunit;

/// <summary>
/// Trabalha no autorizacoes.txt verdadeiro, ao lado do idioma.txt; o que lá estava volta no fim.
/// </summary>
public class FormAutorizacoesTestes : IDisposable
{
    readonly string ficheiro = Path.Combine(Path.GetDirectoryName(Idioma.ficheiro), "autorizacoes.txt");
    readonly string antes;

    public FormAutorizacoesTestes()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ficheiro));
        antes = File.Exists(ficheiro) ? File.ReadAllText(ficheiro) : null;
        // Seed: two ip=name lines around one without '='; that line must be skipped, and the split
        // is at the first '=' only, so the name stays Rui=Silva.
        File.WriteAllText(ficheiro, "26.0.0.1=Ana\nlixo sem igual\n26.0.0.2=Rui=Silva\n");
    }

    public void Dispose()
    {
        // A null antes means the file did not exist before the test, so it is deleted, not left
        // empty.
        if (antes == null) File.Delete(ficheiro); else File.WriteAllText(ficheiro, antes);
    }

    static FormAutorizacoes Abrir()
    {
        FormAutorizacoes f = new FormAutorizacoes();
        f.Show();
        Ajuda.Esperar(200);
        return f;
    }

    [Fact]
    public void Lista_as_autorizacoes_guardadas_ou_o_texto_de_vazio()
    {
        using (FormAutorizacoes f = Abrir())
        {
            ListBox lista = Ajuda.Campo<ListBox>(f, "listBox1");
            Assert.Equal(2, lista.Items.Count);
            Assert.Contains("Ana", lista.Items[0].ToString());
            Assert.Contains("26.0.0.1", lista.Items[0].ToString());
            Assert.Contains("Rui=Silva", lista.Items[1].ToString());
            Assert.False(Ajuda.Campo<Label>(f, "aVazio").Visible);
        }
        // With no file at all, the form must show the aVazio label.
        File.Delete(ficheiro);
        using (FormAutorizacoes f = Abrir())
            Assert.True(Ajuda.Campo<Label>(f, "aVazio").Visible);
    }

    [Fact]
    public void Selecionar_revela_a_zona_dos_botoes()
    {
        using (FormAutorizacoes f = Abrir())
        {
            float k = Ajuda.Campo<float>(f, "aK");
            // The point is scaled by aK; before a selection aFundo shows the form's background
            // there, and after 500 ms of animation (aAnim at 1) the light cyan fill.
            Point zona = new Point((int)(200 * k), (int)(263 * k));
            Assert.Equal(f.BackColor.ToArgb(), Ajuda.Campo<Bitmap>(f, "aFundo").GetPixel(zona.X, zona.Y).ToArgb());

            Ajuda.Campo<ListBox>(f, "listBox1").SelectedIndex = 0;
            Ajuda.Esperar(500);
            Assert.Equal(1f, Ajuda.Campo<float>(f, "aAnim"));
            Assert.Equal(Color.FromArgb(168, 238, 255).ToArgb(), Ajuda.Campo<Bitmap>(f, "aFundo").GetPixel(zona.X, zona.Y).ToArgb());
        }
    }

    [Fact]
    public void Renomear_e_eliminar_ficam_guardados_para_a_proxima_abertura()
    {
        using (FormAutorizacoes f = Abrir())
        {
            ListBox lista = Ajuda.Campo<ListBox>(f, "listBox1");
            Button renomear = Ajuda.Campo<Button>(f, "btnRenomear");
            Button eliminar = Ajuda.Campo<Button>(f, "btnEliminar");

            // Sem nada selecionado, os botões não fazem nada.
            eliminar.PerformClick();
            Assert.Equal(2, lista.Items.Count);

            lista.SelectedIndex = 0;
            // Ajuda.Responder sets the answer the next rename gets; a null answer and a blank one
            // must both leave the file as it was, junk line included.
            Ajuda.Responder(null);
            renomear.PerformClick();
            Ajuda.Responder("   ");
            renomear.PerformClick();
            Assert.Equal("26.0.0.1=Ana\nlixo sem igual\n26.0.0.2=Rui=Silva\n", File.ReadAllText(ficheiro));

            Ajuda.Responder(" Ana Maria ");
            renomear.PerformClick();
            lista.SelectedIndex = 1;
            // The rename is trimmed to Ana Maria, deleting index 1 removes the Rui line, and the
            // rewrite drops the line without '='.
            eliminar.PerformClick();
        }
        Assert.Equal(new[] { "26.0.0.1=Ana Maria" }, File.ReadAllLines(ficheiro));
        // Reopening proves the saved file, not the old form's state, is what the list shows.
        using (FormAutorizacoes f = Abrir())
        {
            ListBox lista = Ajuda.Campo<ListBox>(f, "listBox1");
            Assert.Single(lista.Items);
            Assert.Contains("Ana Maria", lista.Items[0].ToString());
        }
    }
}
