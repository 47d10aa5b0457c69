// The language file follows the system language; unknown keys and missing files.
using System.Globalization;
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
    [Fact]
    public void SpanishSystemShowsSpanishLabels()
    {
        // The culture is set before the relaunch so that startup picks the language file for
        // Spanish.
        CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        Relaunch();
        Assert.Equal("Jugar", TextOf("playLabel"));
        Assert.Equal("Tienda", TextOf("shopLabel"));
        Assert.Equal("Opciones", TextOf("optionsLabel"));
        Assert.Equal("Sin anuncios", TextOf("noadsLabel"));
        Assert.Equal("Restaurar compras", TextOf("restoreLabel"));
    }

    [Fact]
    public void EachSystemLanguageLoadsItsFile()
    {
        // Each pair is a culture and its expected play label: both Chinese cultures expect the
        // same label, and Dutch expects the English "Play".
        var cases = new[]
        {
            ("fr-FR", "Jouer"), ("de-DE", "Spielen"), ("it-IT", "Gioca"), ("ja-JP", "プレイ"), ("ru-RU", "Играть"),
            ("pt-BR", "Jogar"), ("zh-CN", "开始"), ("zh-TW", "开始"), ("nl-NL", "Play"),
        };
        foreach (var (culture, play) in cases)
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Relaunch();
            // Prefixing both sides with the culture makes a failed comparison show which culture
            // broke.
            Assert.Equal(culture + " " + play, culture + " " + TextOf("playLabel"));
        }
    }

    [Fact]
    public void UnknownKeyAndMissingFile()
    {
        LocalizationManager manager = LocalizationManager.instance;
        // An unknown key gives this fixed fallback text rather than an error.
        Assert.Equal("localized text not found", manager.GetLocalizedValue("nosuchkey"));

        manager.LoadLocalizedText("klingon.json");
        Assert.Contains("Error, cannot find file", log);
        // A failed load still leaves the manager reporting ready.
        Assert.True(manager.GetIsReady());
        // The earlier language is dropped.
        Assert.Equal("localized text not found", manager.GetLocalizedValue("play"));
    }
}
