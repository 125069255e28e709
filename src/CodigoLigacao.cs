using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

/// <summary>
/// Codigo facil de ditar ao telefone ("SOS-AB3K7"), codificado a partir do IP Radmin. E so
/// um disfarce de leitura: quem recebe o codigo escreve-o e a app converte-o de volta no IP.
/// </summary>
public static class CodigoLigacao
{
    // Alfabeto base-32 sem caracteres ambiguos: nada de 0/O nem 1/I.
    const string Letras = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    [DllImport("iphlpapi.dll", SetLastError = true)]
    static extern uint GetExtendedTcpTable(IntPtr tabela, ref int tamanho, bool ordenar, int versaoIP, int tipoTabela, uint reservado);

    const int AF_INET = 2, AF_INET6 = 23;
    const int TCP_TABLE_OWNER_PID_ALL = 5;
    const int ESTADO_LISTEN = 2, ESTADO_ESTABLISHED = 5;

    /// <summary>"26.x.x.x" -> "SOS-" + 5 letras. Null se o IP nao for Radmin.</summary>
    public static string DeIP(string ip)
    {
        IPAddress endereco;
        if (!IPAddress.TryParse(ip, out endereco) ||
            endereco.AddressFamily != AddressFamily.InterNetwork)
            return null;
        byte[] b = endereco.GetAddressBytes();
        if (b[0] != 26)
            return null;

        int valor = (b[1] << 16) | (b[2] << 8) | b[3];
        char[] sai = new char[5];
        for (int i = 4; i >= 0; i--)
        {
            sai[i] = Letras[valor % 32];
            valor /= 32;
        }
        return "SOS-" + new string(sai);
    }

    /// <summary>Converte um codigo no IP; devolve o texto aparado se nao for um codigo valido.</summary>
    public static string ParaIP(string texto)
    {
        if (texto == null) return "";
        string limpo = texto.Trim();

        // Se ja for um IP valido, usa-o sem mexer.
        IPAddress ja;
        // Any IPv4 or IPv6 address is returned as typed, not only 26.x ones.
        if (IPAddress.TryParse(limpo, out ja))
            return limpo;

        // Case, dashes, spaces and the SOS prefix are optional, so "sos-acasd" and "ACASD" decode
        // alike.
        string codigo = limpo.ToUpperInvariant().Replace("-", "").Replace(" ", "");
        if (codigo.StartsWith("SOS"))
            codigo = codigo.Substring(3);
        if (codigo.Length != 5)
            return limpo;

        int valor = 0;
        foreach (char c in codigo)
        {
            int i = Letras.IndexOf(c);
            if (i < 0)
                return limpo;
            valor = valor * 32 + i;
        }
        // Five letters can reach 32^5 - 1, so values from 2^24 up match no address and the text is
        // returned unchanged.
        if (valor >= 0x1000000)
            return limpo;

        return "26." + ((valor >> 16) & 255) + "." + ((valor >> 8) & 255) + "." + (valor & 255);
    }

    /// <summary>O IP Radmin deste PC (da interface com prefixo 26.x), ou null se nao houver Radmin.</summary>
    public static string IPRadminLocal()
    {
        // Sem o canal Radmin ligado o PC nao tem nada para codificar: melhor nao anunciar codigo algum.
        if (!RadminLigada())
            return null;

        try
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                    continue;
                foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;
                    byte[] b = info.Address.GetAddressBytes();
                    // The first interface that is up with a 26.x IPv4 address wins.
                    if (b[0] == 26)
                        return info.Address.ToString();
                }
            }
        }
        catch
        {
            // Falha a ler -> deixa funcionar (pior caso: o utilizador usa o IP direto).
        }
        return null;
    }

    /// <summary>
    /// Verifica se o servico do Radmin (RvControlSvc) tem alguma ligacao TCP a escutar ou
    /// estabelecida. Se nao der para conferir, assume que o canal esta ligado.
    /// </summary>
    public static bool RadminLigada()
    {
        try
        {
            HashSet<int> pids = new HashSet<int>();
            foreach (string nome in new[] { "RvControlSvc" })
                foreach (Process p in Process.GetProcessesByName(nome))
                {
                    try { pids.Add(p.Id); }
                    catch { }
                    p.Dispose();
                }

            // Sem o processo nao da para conferir: assume ligado,
            // para nao esconder o atalho sem motivo.
            if (pids.Count == 0)
                return true;

            // IPv6 is only read when no IPv4 row matched.
            return TemLigacao(pids, AF_INET) || TemLigacao(pids, AF_INET6);
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Le a tabela TCP deste PC e diz se algum dos processos dados tem uma ligacao
    /// LISTEN ou ESTABLISHED.
    /// </summary>
    static bool TemLigacao(HashSet<int> pids, int versaoIP)
    {
        // Row sizes and field offsets follow MIB_TCPROW_OWNER_PID (24 bytes, state at 0, PID at
        // 20) and MIB_TCP6ROW_OWNER_PID (56 bytes, state at 48, PID at 52).
        int entrada = versaoIP == AF_INET ? 24 : 56;
        int ofsEstado = versaoIP == AF_INET ? 0 : 48;
        int ofsPid = versaoIP == AF_INET ? 20 : 52;

        int tamanho = 0;
        // This first call, with no buffer, only fills tamanho with the size the table needs.
        GetExtendedTcpTable(IntPtr.Zero, ref tamanho, false, versaoIP, TCP_TABLE_OWNER_PID_ALL, 0);
        for (int tentativa = 0; tentativa < 3; tentativa++)
        {
            // The extra 4096 bytes leave room for connections opened between calls. After error
            // 122, tamanho holds the newly required size, so each retry grows from that. After
            // three failed tries the answer is false.
            tamanho += 4096;
            IntPtr tabela = Marshal.AllocHGlobal(tamanho);
            try
            {
                uint resultado = GetExtendedTcpTable(tabela, ref tamanho, false, versaoIP, TCP_TABLE_OWNER_PID_ALL, 0);
                if (resultado == 122u /* ERROR_INSUFFICIENT_BUFFER */)
                    continue;
                if (resultado != 0)
                    return false;

                int total = Marshal.ReadInt32(tabela);
                for (int i = 0; i < total; i++)
                {
                    // Rows start right after the 4-byte entry count.
                    IntPtr linha = IntPtr.Add(tabela, 4 + i * entrada);
                    int estado = Marshal.ReadInt32(linha, ofsEstado);
                    int pid = Marshal.ReadInt32(linha, ofsPid);
                    if (pids.Contains(pid) && (estado == ESTADO_LISTEN || estado == ESTADO_ESTABLISHED))
                        return true;
                }
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(tabela);
            }
        }
        return false;
    }
}
