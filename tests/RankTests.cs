// Levels from points. The scene's table asks 100, 200, ..., 1200 points for each step, so the
// levels begin at 0, 100, 300, 600, ... and the table ends at 7800 points (level 13); past it every
// level costs the last entry, 1200.
using UnityEngine;
using Xunit;

public class RankTests : GameTest
{
    [Fact]
    public void HomeLevelBarKeepsLevelingPastTheTable()
    {
        Home home = Find<Home>();
        var cases = new[]
        {
            // points, level, label, bar, sprite
            (250, 2, "Level 2", "150 / 200", "Rank2"),
            (300, 3, "Level 3", "0 / 300", "Rank3"),
            // Every entry passed, less than one more level of 1200 past the end.
            (8000, 13, "Level 13", "200 / 1200", "Rank13"),
            // One level of 1200 past the table's end, nothing yet toward the next.
            (9000, 14, "Level 14", "0 / 1200", "Rank13"),
            // Two more levels of 1200 past the end, 500 left toward the next.
            (10700, 15, "Level 15", "500 / 1200", "Rank13"),
        };
        foreach (var (points, level, label, bar, sprite) in cases)
        {
            PlayerPrefs.SetInt("points", points);
            Run("call Home.FindInfiniteRank");
            Assert.Equal(level, home.level);
            Assert.Equal(points + ": " + bar, points + ": " + TextOf("LevelPoints"));
            Assert.Equal(points + ": " + label, points + ": " + TextOf("LevelText"));
            Assert.Equal(sprite, home.rankImageNew.sprite.name);
        }
        Assert.Equal(500 / 1200f, home.progressLineFillNew.fillAmount, 4);
    }

    [Fact]
    public void HomeClassStopsAtTheTableEnd()
    {
        Home home = Find<Home>();
        PlayerPrefs.SetInt("points", 300);
        Run("call Home.FindRank");
        Assert.Equal(3, home.level);
        Assert.Equal("Class 3", home.levelText.text);
        Assert.Equal("0 / 300", home.pointsText.text);
        Assert.Equal("Rank3", home.rankImage.sprite.name);

        PlayerPrefs.SetInt("points", 10700);
        Run("call Home.FindRank");
        Assert.Equal(13, home.level);
        Assert.Equal("Class 13", home.levelText.text);
        Assert.Equal("10700", home.pointsText.text);
        Assert.Equal("Rank13", home.rankImage.sprite.name);
        Assert.False(home.progressLineFill.gameObject.activeSelf);
        Assert.False(home.progressLineBG.gameObject.activeSelf);
    }

    [Fact]
    public void RaceLevelsFromPoints()
    {
        Run("click GoToPlay", "wait 0.1");
        Manager manager = Find<Manager>();
        var levels = new[] { (0, 1), (99, 1), (100, 2), (299, 2), (300, 3), (7799, 12), (7800, 13), (8999, 13), (9000, 14), (10700, 15) };
        foreach (var (points, level) in levels)
        {
            Assert.Equal(points + ": " + level, points + ": " + manager.CheckIfPlayerHasNewRank(points));
        }

        Run("call Manager.FindRank 250");
        Assert.Equal("Class 2", manager.levelText.text);
        Assert.Equal("150 / 200", manager.globalRankPointsText.text);
        Assert.Equal(0.75f, manager.rankProgressBarImage.fillAmount);
        Assert.Equal("Rank2", manager.rankImage.sprite.name);

        Run("call Manager.FindRank 7800");
        Assert.Equal("7800", manager.globalRankPointsText.text);
        Assert.Equal("Rank13", manager.rankImage.sprite.name);
        Assert.False(manager.rankProgressBarImage.gameObject.activeSelf);
        Assert.False(manager.barImage.gameObject.activeSelf);

        // Finishing past the table's end, less than one more level: the bar shows it.
        PlayerPrefs.SetInt("points", 8000);
        Run("wait 2.1", "call Manager.HasFinished", "wait 4");
        Assert.Equal("200 / 1200", manager.globalRankPointsText.text);
        Assert.Equal("Level 13", manager.levelNumberText.text);
    }
}
