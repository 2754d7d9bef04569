using System.IO;
using UnityEngine;
using Xunit;

public class OpcionesDeModoTests
{
    [Fact]
    public void PuntajeDeHeadhuntersSobreviveAGuardarYCargarYReiniciarVuelveAlDefault()
    {
        string archivo = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        PlayerPrefs.UsarArchivo(archivo);
        new GameObject("Configuracion").AddComponent<ConfiguracionShadowBrawlers>();
        var modo = new GameObject("Headhunters").AddComponent<ControlRondaHeadhunters>();
        Assert.Equal(100, modo.PuntajeParaGanar);

        PlayerPrefs.SetInt("ControlRondaHeadhunters.puntajeParaGanar", 30);
        PlayerPrefs.Save();
        PlayerPrefs.UsarArchivo(archivo);
        Assert.Equal(30, modo.PuntajeParaGanar);

        modo.ReiniciarConfig();
        Assert.Equal(100, modo.PuntajeParaGanar);
        File.Delete(archivo);
    }
}
