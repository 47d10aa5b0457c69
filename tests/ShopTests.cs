// The shop (scene 2): skins bought with gems or unlocked by wins, colours, maps, Play and Home.
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void ShopBuysGemSkinAndPlaysWithIt()
    {
        PlayerPrefs.SetInt("gems", 350);
        Run("type NameInput Zoe", "click OpenShop", "wait 0.1");
        Assert.Equal(2, EngineHost.ActiveScene);
        Assert.Equal("Zoe", PlayerPrefs.GetString("name"));
        Assert.Equal("350", TextOf("Gems"));
        Assert.Equal("0 wins", TextOf("Wins"));
        Assert.Equal(2, Find<ShopManager>().skinSlotList.Count);
        // The free skin is selected and owned.
        Assert.Equal("Skin0(Clone)", Find<SkinInfo>().name);
        Assert.True(HasButton("GoToPlay"));
        Assert.False(HasButton("BuyButton"));

        Run("click SkinSlot1(Clone)");
        Assert.Equal("Skin1(Clone)", Find<SkinInfo>().name);
        Assert.Equal("300", TextOf("Cost"));
        Assert.True(HasButton("BuyButton"));
        Assert.False(HasButton("GoToPlay"));

        Run("click BuyButton");
        Assert.Equal(50, PlayerPrefs.GetInt("gems"));
        Assert.Equal(1, PlayerPrefs.GetInt("2"));
        Assert.Null(TextOf("Cost"));
        Assert.False(HasButton("BuyButton"));
        Assert.True(HasButton("GoToPlay"));
        Run("wait 5.5");
        Assert.Equal("50", TextOf("Gems"));

        Run("click SelectANewColor 2");
        Assert.Equal("FF4B4B", ColorUtility.ToHtmlStringRGB(Find<SkinInfo>().elementsToChangeColor[0].color));
        Run("click GoToPlay");
        Assert.Equal(1, EngineHost.ActiveScene);
        Assert.Equal(1, PlayerPrefs.GetInt("skinSelected"));
        Assert.Equal(1, PlayerPrefs.GetInt("turkeyChosen"));
        Assert.Equal("FF4B4B", PlayerPrefs.GetString("savedColor"));
        Assert.Equal(1, PlayerPrefs.GetInt("indexOfColor"));
    }

    [Fact]
    public void ShopCostsAndWinUnlocks()
    {
        // Too few gems: nothing is bought.
        PlayerPrefs.SetInt("gems", 299);
        PlayerPrefs.SetInt("numberOfWins", 3);
        Run("click OpenShop", "wait 0.1", "click SkinSlot1(Clone)", "click BuyButton");
        Assert.Equal(299, PlayerPrefs.GetInt("gems"));
        Assert.Equal("299", TextOf("Gems"));
        Assert.Equal(0, PlayerPrefs.GetInt("2"));
        Assert.True(HasButton("BuyButton"));
        // Three wins unlock the skin costing 3 wins and the maps costing up to 3.
        Assert.Equal("3 wins", TextOf("Wins"));
        Assert.Equal(1, PlayerPrefs.GetInt("3"));
        Assert.Equal(1, PlayerPrefs.GetInt("desert"));
        Assert.Equal(1, PlayerPrefs.GetInt("rainbow"));
        Assert.Equal(0, PlayerPrefs.GetInt("happyglass"));

        // The maps panel shows Play even while a locked skin is selected.
        Run("call ShopManager.OpenMapsPanel");
        Assert.True(Find<ShopManager>().mapsPanel.activeSelf);
        Assert.False(Find<ShopManager>().skinPanel.activeSelf);
        Assert.True(HasButton("GoToPlay"));

        // Below the cost the win skin locks again; maps stay unlocked.
        Run("click GoToHome", "wait 0.1");
        Assert.Equal(0, EngineHost.ActiveScene);
        PlayerPrefs.SetInt("numberOfWins", 2);
        Run("click OpenShop", "wait 0.1");
        Assert.Equal(0, PlayerPrefs.GetInt("3"));
        Assert.Equal(1, PlayerPrefs.GetInt("rainbow"));
    }
}
