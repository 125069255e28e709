/*
 * Checks that CodigoLigacao turns a 26.x.x.x IPv4 address into an SOS- code and back, and that
 * other addresses get no code.
 */
using Xunit;

public class CodigoLigacaoTestes
{
    [Theory]
    [InlineData("26.0.0.0", "SOS-AAAAA")]
    [InlineData("26.255.255.255", "SOS-R9999")]
    public void Codigo_e_IP_vao_e_voltam(string ip, string codigo)
    {
        Assert.Equal(codigo, CodigoLigacao.DeIP(ip));
        Assert.Equal(ip, CodigoLigacao.ParaIP(codigo));
    }

    [Theory]
    [InlineData("10.1.2.3")]
    [InlineData("::1")]
    [InlineData("nada")]
    public void So_um_IPv4_26_tem_codigo(string ip)
    {
        Assert.Null(CodigoLigacao.DeIP(ip));
    }

    /// <summary>
    /// ParaIP ignores case, spaces and a missing prefix; text it cannot read, such as a digit where
    /// a letter belongs or too few characters, comes back only trimmed, and null gives an empty
    /// string.
    /// </summary>
    [Theory]
    [InlineData(" sos-bepcy ", "26.18.52.86")]
    [InlineData("BEP CY", "26.18.52.86")]
    [InlineData(" 192.168.0.9 ", "192.168.0.9")]
    [InlineData("SOS-BEP0Y", "SOS-BEP0Y")]
    [InlineData("SOS-BEPC", "SOS-BEPC")]
    [InlineData("SOS-SAAAA", "SOS-SAAAA")]
    [InlineData(null, "")]
    public void ParaIP_le_o_codigo_como_for_ditado_e_devolve_o_resto_aparado(string texto, string esperado)
    {
        Assert.Equal(esperado, CodigoLigacao.ParaIP(texto));
    }
}
