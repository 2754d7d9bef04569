using System.IO;
using UnityEngine;
using Xunit;

// Runs on the started game, whose ConfiguracionShadowBrawlers the mode reads.
[Collection("Juego")]
public class OpcionesDeModoTests
{
    readonly JuegoIniciado juego;

    public OpcionesDeModoTests(JuegoIniciado juego)
    {
        this.juego = juego;
    }

    [Fact]
    public void PuntajeDeHeadhuntersSobreviveAGuardarYCargarYReiniciarVuelveAlDefault()
    {
        string archivo = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        PlayerPrefs.UsarArchivo(archivo);
        var modo = new GameObject("Headhunters").AddComponent<ControlRondaHeadhunters>();
        Assert.Equal(100, modo.PuntajeParaGanar);

        PlayerPrefs.SetInt("ControlRondaHeadhunters.puntajeParaGanar", 30);
        PlayerPrefs.Save();
        PlayerPrefs.UsarArchivo(archivo);
        Assert.Equal(30, modo.PuntajeParaGanar);

        modo.ReiniciarConfig();
        Assert.Equal(100, modo.PuntajeParaGanar);
        File.Delete(archivo);

        // Leave the game as it was: no round controller, its own PlayerPrefs.
        modo.gameObject.SetActive(false);
        Object.Destroy(modo.gameObject);
        PlayerPrefs.UsarArchivo(juego.Prefs);
    }
}
