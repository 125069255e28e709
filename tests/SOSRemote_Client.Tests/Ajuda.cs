/*
 * Test helpers: reflection access to private members, a message-loop pump, an automatic answer to
 * the next plain dialog, and a search for the repository root. Call Responder before the dialog
 * opens, because its timer fires only while messages are pumped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>O que os testes usam para chegar às janelas como o programa as monta.</summary>
static class Ajuda
{
    const BindingFlags Tudo = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    public static T Campo<T>(object o, string nome)
    {
        // A Type argument means a static field, which is read with a null target.
        Type t = o as Type ?? o.GetType();
        return (T)t.GetField(nome, Tudo).GetValue(o is Type ? null : o);
    }

    public static void Chamar(object o, Type t, string metodo, params object[] args)
    {
        t.GetMethod(metodo, Tudo).Invoke(o, args);
    }

    /// <summary>Deixa correr a fila de mensagens (timers, pinturas) durante ms.</summary>
    public static void Esperar(int ms)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(5); }
    }

    /// <summary>Responde à próxima caixa InputBox com o texto, ou cancela-a (null).</summary>
    public static void Responder(string texto)
    {
        System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
        t.Interval = 100;
        // Only a form whose exact type is Form matches, so the program's own Form subclasses are
        // skipped.
        t.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
                if (f.GetType() == typeof(Form))
                {
                    // Disposing the timer first stops later ticks from answering another dialog.
                    t.Dispose();
                    foreach (Control c in f.Controls) if (c is TextBox) c.Text = texto;
                    (texto == null ? f.CancelButton : f.AcceptButton).PerformClick();
                    return;
                }
        };
        t.Start();
    }

    public static string Raiz()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "stubs", "vpn.sh"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
        return d;
    }
}
