/*
 * Tests XMLManager end to end through the stub engine. Each test writes a menu-ads XML, a games
 * XML and an image into a temp folder, maps the ads-server prefix onto that folder and sets the
 * bundle identifier. It then runs Awake and LoadXML. Assertions check which ad image and link win,
 * the links and push IDs read from the games node, and whether loading finishes.
 */
using System;
using System.IO;
using Xunit;

// One class, since the tests set process-wide variables. Each does Unity's part as the example does.
public class XMLManagerTests
{
    const string Bundle = "com.fenbenix.game";
    /// <summary>
    /// xUnit builds a new class instance per test, so each test gets its own folder; the trailing
    /// slash lets file names be appended directly.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName + "/";
    string Url(string name) { return new Uri(dir + name).AbsoluteUri; }

    XMLManager Load(string ads, string games, int width, int height)
    {
        File.WriteAllBytes(dir + "ad.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAAAAAC4HznGAAAAC0lEQVR42mNggAAAAAgAAST8BHIAAAAASUVORK5CYII="));
        if (ads != null) File.WriteAllText(dir + "MenuAds.xml", "<GameData>" + ads + "</GameData>");
        File.WriteAllText(dir + "games.xml", "<games>" + games + "</games>");
        // WWW rewrites URLs under this prefix into the temp folder, so they read files written
        // above; with ads null, MenuAds.xml is never written.
        Environment.SetEnvironmentVariable("WWW_URL_MAP", "https://ads.example/=" + Url(""));
        Environment.SetEnvironmentVariable("BUNDLE_IDENTIFIER", Bundle);
        new XMLManager().Awake();
        XMLManager.instance.LoadXML(Url("games.xml"), width, height);
        return XMLManager.instance;
    }

    string Game(string node, string extra = "")
    {
        // Each node gets distinct link values, so the asserts can tell which node XMLManager read.
        return $"<{node} mimg='{Url("ad.png")}' linkto='http://{node}/' MgLink='mg-{node}' exitLink='exit-{node}' {extra}/>";
    }

    [Fact]
    public void NewAdInPortraitTakesImgLinkPAndMarketLink()
    {
        var x = Load($"<Ads IsOn='1'/><{Bundle} ImgLink='{Url("none.png")}' ImgLinkP='{Url("ad.png")}' Linkto='com.other'/>", Game(Bundle), 1080, 1920);
        Assert.Equal(Url("ad.png"), x.MenuAdImgLink);
        Assert.Equal("market://details?id=com.other", x.MenuAdLinkTo);
        Assert.Equal(3, x.menuAdImg.rect.width);
        Assert.Equal(2, x.menuAdImg.rect.height);
        Assert.True(x.LoadingFinished);
    }

    [Theory]
    [InlineData("0", "none.png")]
    [InlineData("1", null)]
    [InlineData("'", "none.png")]
    public void LegacyAdWhenNewAdIsOffEmptyOrMalformed(string isOn, string image)
    {
        // IsOn "0", an empty ImgLink, or a stray quote that breaks the XML should all fall back to
        // the games node's mimg and linkto.
        var x = Load($"<Ads IsOn='{isOn}'/><{Bundle} ImgLink='{(image == null ? "" : Url(image))}' Linkto='com.other'/>", Game(Bundle), 1920, 1080);
        Assert.Equal(Url("ad.png"), x.MenuAdImgLink);
        Assert.Equal($"http://{Bundle}/", x.MenuAdLinkTo);
        Assert.Equal(3, x.menuAdImg.rect.width);
        Assert.True(x.LoadingFinished);
    }

    [Fact]
    public void LinksAndPushIdsFromBundleNode()
    {
        var x = Load("<Ads IsOn='0'/>", Game(Bundle, "onesignal='app-id_12345'") + Game("common"), 1920, 1080);
        Assert.Equal("mg-" + Bundle, x.MgLink);
        Assert.Equal("exit-" + Bundle, x.ExitLink);
        Assert.Equal("app-id", x.OneSignalAppID);
        Assert.Equal("12345", x.GoogleProjectID);
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData("<Ads IsOn='0'/>", false)]
    public void NoMenuAdsOrMalformedGamesLoadsNothing(string ads, bool gamesWellFormed)
    {
        // A lone "<" makes games.xml malformed.
        var x = Load(ads, gamesWellFormed ? Game(Bundle) : "<", 1920, 1080);
        Assert.False(x.LoadingFinished);
        Assert.Null(x.MenuAdImgLink);
        Assert.Null(x.MgLink);
    }

    [Fact]
    public void NoBundleNodeFallsBackToCommonInLandscape()
    {
        // In landscape, ImgLink is expected over ImgLinkP, and the common node's onesignal value
        // is expected to be ignored.
        var x = Load($"<Ads IsOn='1'/><common ImgLink='{Url("ad.png")}' ImgLinkP='{Url("none.png")}' Linkto='com.common'/>", Game("common", "onesignal='a_b'"), 1920, 1080);
        Assert.Equal(Url("ad.png"), x.MenuAdImgLink);
        Assert.Equal("market://details?id=com.common", x.MenuAdLinkTo);
        Assert.True(x.LoadingFinished);
        Assert.Equal("mg-common", x.MgLink);
        Assert.Null(x.OneSignalAppID);
    }
}
