// The tournament panel over three races, and the results screen (scene 3) after the final race.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TournamentTests : GameTest
{
    /// <summary>Starts a race from the pregame screen, the human in that skin, and the tournament over it.</summary>
    static Tournament StartTournament(int skin)
    {
        PlayerPrefs.SetInt("firstRace", 1);
        Run("click GoToPlay", "wait 0.02");
        Find<Globals>().referenceNumberOfSkinSelected = skin;
        Run("click StartTheRace", "call Tournament.StartTheTournament");
        return Find<Tournament>();
    }

    /// <summary>Scores the race by the given places (by racer), lets the rows settle, and calls races 2 and 3 and the results.</summary>
    static void PlayToResults(Tournament tournament, params int[] places)
    {
        tournament.positionsOfPlayersForNextRace = places.ToList();
        Run("call Tournament.UpdateScores", "wait 7", "call Tournament.GoToNextRaceButton", "wait 0.04", "call Tournament.GoToFinalRaceButton", "wait 0.04");
        Run("call Tournament.GoToResultButton", "wait 0.04");
        Assert.Equal(3, EngineHost.ActiveScene);
    }

    static List<string> Rows(Tournament tournament, int child)
    {
        return tournament.slotList.Select(s => s.transform.GetChild(child).GetComponentInChildren<Text>().text).ToList();
    }

    [Fact]
    public void ATournamentScoresThreeRacesAndLeadsToTheResults()
    {
        Tournament tournament = StartTournament(2);
        Manager manager = Find<Manager>();
        Globals globals = Find<Globals>();
        // The standings of the racers as they stand, with their colours and skins, all on 0.
        Assert.True(tournament.tournamentUI.activeSelf);
        Assert.Equal(manager.namesList, Rows(tournament, 1));
        Assert.All(Rows(tournament, 2), p => Assert.Equal("0", p));
        Assert.Equal(manager.playersList.Select(p => p.GetComponent<PlayerMov>().colorOfPlayer), tournament.slotList.Select(s => s.transform.GetChild(0).GetComponent<Image>().color));
        Assert.Equal(manager.playersList.Select(p => globals.actualSkinList[p == manager.mainPlayer ? 2 : 0]), tournament.skinOfEachPlayer);
        Assert.Equal(new[] { "500", "300", "200", "100" }, new[] { "FirstPrize", "SecondPrize", "ThirdPrize", "OtherPrize" }.Select(TextOf));
        Run("call Tournament.ShowTournamentTitle");
        Assert.Equal("Tournament - Race 1/3", TextOf("TournamentTitle"));
        Run("wait 3.1");
        Assert.Null(TextOf("TournamentTitle"));

        // Places 1 to 5 earn 10, 8, 6, 4 and 2, 6th to 8th 1, anything else nothing: the totals move
        // at once, the rows show the gain, count it up after 4 s and settle in order of points.
        int[] places = { 0, 5, 6, 3, 1, 2 };
        List<string> names = tournament.nameOfEachPlayer.ToList();
        tournament.positionsOfPlayersForNextRace = places.ToList();
        Run("call Tournament.UpdateScores");
        Assert.Equal(new[] { 0, 2, 1, 6, 10, 8 }, tournament.pointsOfEachPlayer);
        Assert.Equal(new[] { "+0", "+2", "+1", "+6", "+10", "+8" }, Rows(tournament, 3));
        Assert.All(Rows(tournament, 2), p => Assert.Equal("0", p));
        Run("wait 7");
        int[] order = { 4, 5, 3, 1, 2, 0 };
        Assert.Equal(order.Select(i => names[i]), Rows(tournament, 1));
        Assert.Equal(new[] { "10", "8", "6", "2", "1", "0" }, Rows(tournament, 2));
        Assert.Equal(order.Select(i => places[i]), tournament.positionsOfPlayersForNextRace);
        Assert.All(tournament.slotList, s => Assert.False(s.transform.GetChild(3).gameObject.activeSelf));

        // The end of the race brings the panel back without prizes, over a cleared race screen.
        Run("call Tournament.EndOfTheRace", "wait 1.1");
        Assert.True(tournament.tournamentUI.activeSelf);
        Assert.False(tournament.prizesSlot.activeSelf);
        Assert.False(manager.IngameUI.activeSelf);
        Assert.False(manager.scoreboardUI.activeSelf);
        // Next race, final race: the race reloads as races 2 and 3, the standings kept.
        foreach (string button in new[] { "GoToNextRaceButton", "GoToFinalRaceButton" })
        {
            Run("click " + button, "wait 0.02", "call Tournament.ShowTournamentTitle");
            Assert.NotSame(manager, Find<Manager>());
            manager = Find<Manager>();
            Assert.Equal("Tournament - Race " + (button == "GoToNextRaceButton" ? 2 : 3) + "/3", TextOf("TournamentTitle"));
            Assert.Equal(order.Select(i => names[i]), Rows(tournament, 1));
        }
        Run("click GoToResultButton", "wait 0.02");
        Assert.Equal(3, EngineHost.ActiveScene);
        Assert.False(HasButton("GoToResultButton"));
    }

    [Fact]
    public void RowsCountingUpSideBySideStillSettleInOrder()
    {
        // Rows gaining alike in pairs count up together, so their sorting passes run side by side
        // and meet the same pairs.
        Tournament tournament = StartTournament(0);
        List<string> names = tournament.nameOfEachPlayer.ToList();
        tournament.positionsOfPlayersForNextRace = new List<int> { 3, 3, 2, 2, 1, 1 };
        Run("call Tournament.UpdateScores", "wait 7");
        Assert.Equal(new[] { "10", "10", "8", "8", "6", "6" }, Rows(tournament, 2));
        Assert.Equal(new[] { 4, 5, 2, 3, 0, 1 }.Select(i => names[i]), Rows(tournament, 1));
    }

    [Fact]
    public void ResultsPayTheHumansPlaceShowTheLeaderAndClearTheTournament()
    {
        // The human second: 300 gems; the leader, a bot, on the podium.
        Tournament tournament = StartTournament(0);
        Manager manager = Find<Manager>();
        int human = manager.playersList.IndexOf(manager.mainPlayer), leader = (human + 1) % 6;
        PlayerMov winner = manager.playersList[leader].GetComponent<PlayerMov>();
        string name = manager.namesList[leader];
        Color colour = winner.colorOfPlayer;
        int skin = winner.transform.GetChild(0).GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin;
        int[] places = Enumerable.Range(0, 6).Select(i => i == leader ? 1 : i == human ? 2 : 3 + (i + 6 - human) % 6).ToArray();
        PlayToResults(tournament, places);
        Results results = Find<Results>();
        Assert.Equal("2", TextOf("Position"));
        Assert.Equal("300", TextOf("GemsObtained"));
        Assert.Equal(300, PlayerPrefs.GetInt("gems"));
        Assert.Equal(name, TextOf("WinnerName"));
        SkinInfo podium = results.firstPlacePlayer.transform.GetChild(0).GetComponent<SkinInfo>();
        Assert.Equal(skin, podium.uniqueReferenceNumberOfSkin);
        Assert.All(podium.elementsToChangeColor, e => Assert.Equal(colour, e.color));
        // The background turns through the hues, a little each frame, a third opaque.
        Color.RGBToHSV(results.colorPanel.GetComponent<SpriteRenderer>().color, out float before, out _, out _);
        Run("wait 0.5");
        Color now = results.colorPanel.GetComponent<SpriteRenderer>().color;
        Color.RGBToHSV(now, out float after, out _, out _);
        Assert.Equal(before + 30 * 0.002f, after, 2);
        Assert.Equal(0.33f, now.a, 3);

        // Continue: back to the race, the tournament cleared.
        Run("click Continue", "wait 0.02");
        Assert.Equal(1, EngineHost.ActiveScene);
        AssertCleared(tournament);

        // A new one, which the human wins in the gem skin, then Home.
        Find<Globals>().referenceNumberOfSkinSelected = 1;
        Run("click StartTheRace", "call Tournament.StartTheTournament");
        int race = tournament.numberOfActualRace;
        manager = Find<Manager>();
        human = manager.playersList.IndexOf(manager.mainPlayer);
        PlayToResults(tournament, Enumerable.Range(0, 6).Select(i => (i + 6 - human) % 6 + 1).ToArray());
        Assert.Equal("1", TextOf("Position"));
        Assert.Equal("500", TextOf("GemsObtained"));
        Assert.Equal(800, PlayerPrefs.GetInt("gems"));
        Assert.Equal(Find<Globals>().nameOfPlayer, TextOf("WinnerName"));
        Assert.Equal(2, Find<Results>().firstPlacePlayer.transform.GetChild(0).GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin);
        Run("click GoToHome", "wait 0.02");
        Assert.Equal(0, EngineHost.ActiveScene);
        AssertCleared(tournament);
        // Cleared, the new tournament began at race 1.
        Assert.Equal(1, race);
    }

    static void AssertCleared(Tournament tournament)
    {
        Assert.False(tournament.tournamentHasStarted);
        Assert.Empty(tournament.nameOfEachPlayer);
        Assert.Empty(tournament.skinOfEachPlayer);
        Assert.Empty(tournament.pointsOfEachPlayer);
        Assert.Empty(tournament.isControlledByHumanList);
        Assert.Empty(GameObject.FindGameObjectsWithTag("slotTournament"));
    }
}
