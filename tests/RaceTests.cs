// The race scene (scene 1): the course and terrain, the start, racing and jumping, the boost start,
// contacts, the finish and what follows it, two players and the character panel.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RaceTests : GameTest
{
    /// <summary>Loads the race from home after the first launch, so it waits on the pregame screen.</summary>
    static Manager Pregame()
    {
        PlayerPrefs.SetInt("firstRace", 1);
        Run("click GoToPlay", "wait 0.02");
        return Find<Manager>();
    }

    /// <summary>Starts the race from the pregame screen and runs the 3-2-1 countdown.</summary>
    static Manager Racing()
    {
        Manager manager = Pregame();
        Run("click StartTheRace", "wait 2.1");
        Assert.True(manager.raceHasStarted);
        return manager;
    }

    static PlayerMov Human(Manager manager)
    {
        return manager.mainPlayer.GetComponent<PlayerMov>();
    }

    static List<T> All<T>() where T : Object
    {
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();
    }

    /// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
    static void Until(System.Func<bool> condition, float seconds = 5)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Run("wait 0.017");
        Assert.True(condition());
    }

    [Fact]
    public void FirstLaunchBuildsTheCourseAndStartsARaceAtOnce()
    {
        Run("click GoToPlay", "wait 0.02");
        Manager manager = Find<Manager>();
        Assert.Equal(1, EngineHost.ActiveScene);
        // Every rotation trigger but the last at a local x of 50 to 1799, the finish trigger at 2200
        // and its line 4 before it.
        List<ChangeCameraTrigger> triggers = All<ChangeCameraTrigger>();
        Assert.Equal(manager.changeRotationTriggers.Count - 1, triggers.Count(t => !t.finishRace));
        Assert.All(triggers.Where(t => !t.finishRace), t => Assert.InRange(t.transform.localPosition.x, 50, 1799));
        Assert.Equal(2200, triggers.Single(t => t.finishRace).transform.position.x);
        Assert.Equal(new Vector2(2200, 0), manager.finishPosition);
        Transform line = manager.groundParent.transform.Cast<Transform>().Single(c => c.name == manager.finishLinePrefab.name + "(Clone)");
        Assert.Equal(new Vector3(2196, 6.66f, 0), line.localPosition);
        // The very first launch goes straight into the countdown.
        Assert.Equal(6, manager.playersList.Count);
        Assert.True(manager.startCountdown);
        Assert.False(manager.preGameUI.activeSelf);

        // Later loads wait on the pregame screen; the boost button is hidden in the first 30 s.
        Run("click GoToHome", "click GoToPlay", "wait 0.02");
        manager = Find<Manager>();
        Assert.Empty(manager.playersList);
        Assert.True(manager.preGameUI.activeSelf);
        Assert.False(manager.IngameUI.activeSelf);
        Assert.True(HasButton("StartTheRace"));
        Assert.False(HasButton("StartTheRaceWithBoost"));
    }

    [Fact]
    public void EachMapLaysOutItsOwnTerrain()
    {
        // Per map: tiles (count and height), floor colour and sky, as the Create* methods lay them.
        int[] tiles = { 353, 353, 353, 253, 253, 503 };
        float[] heights = { -8.23f, -8.23f, -6.1f, 2.81f, 2.83f, -7f };
        int[] floor = { 0, 1, 5, 5, 5, 5 };
        int ramps = 0;
        for (int map = 0; map < 6; map++)
        {
            Find<Globals>().referenceNumberOfMapSelected = map;
            Run(map == 0 ? "click GoToPlay" : "call Manager.Restart", "wait 0.04");
            Manager manager = Find<Manager>();
            TerrainCreation terrain = Find<TerrainCreation>();
            List<Transform> ground = manager.groundParent.transform.Cast<Transform>().ToList();
            List<Transform> laid = ground.Where(c => c.name == terrain.groundTiles[map].name + "(Clone)").ToList();
            Assert.Equal(tiles[map], laid.Count);
            Assert.Equal(heights[map], laid[0].localPosition.y);
            Assert.Equal(map, terrain.colorIndex);
            Assert.Equal(terrain.colorsOfMainFloorList[floor[map]], terrain.mainFloorTop.GetComponent<SpriteRenderer>().color);
            List<Color>[] skies = { terrain.IcySkyColorListTop, terrain.desertSkyColorListTop, terrain.meadowSkyColorListTop, terrain.rainbowSkyColorListTop };
            if (map < 4) Assert.Same(skies[map], manager.topColorSky);
            // Happy glass and the beach leave the sky as it is.
            if (map < 4) Assert.Equal(manager.topColorSky[0], manager.skyMat.GetColor("_Color1"));
            // Mountains on the first three maps only; the beach alone shows its picture background.
            Assert.Equal(map < 3 ? 45 : 0, terrain.mountainsGroup.transform.childCount);
            Assert.Equal(map == 5, terrain.bgImagePanel.activeSelf);
            Assert.Equal(map == 4, terrain.happyGlassBGPanel.activeSelf);
            // Weather on the ice map only.
            if (map > 0) Assert.False(terrain.snowParticles.activeSelf || terrain.ventiscaParticles.activeSelf);
            // Race 0 is a multiple of 3 and 5: the second tree kind, and the three dense rows.
            string[] trees = { terrain.snowParticles.activeSelf || terrain.ventiscaParticles.activeSelf ? "Tree2" : "Tree1", "Tree4", "Tree6" };
            List<Transform> planted = ground.Where(c => c.name.StartsWith("Tree")).ToList();
            Assert.Equal(map == 0 ? 150 + 910 : map < 3 ? 80 + 150 + 910 : 0, planted.Count);
            if (map < 3) Assert.All(planted, t => Assert.Equal(trees[map] + "(Clone)", t.name));
            // A ramp by chance, in the map's ramp colour.
            foreach (Transform ramp in All<Transform>().Where(t => t.name == manager.rampPrefab.name + "(Clone)"))
            {
                ramps++;
                Assert.InRange(ramp.position.x, 300, 1999);
                Assert.Equal(1.52f, ramp.position.y);
                Assert.Equal(terrain.rampsColorsList[map], ramp.GetComponentInChildren<SpriteRenderer>().color);
            }
            Run("wait 0.1");
            // Rainbow: stars, white names, the second boulder colour; happy glass: glass obstacles.
            Assert.Equal(map == 3 ? 40 : 0, All<StarGroup>().Sum(s => s.transform.childCount));
            Assert.Equal(map == 3, terrain.isLetterWhite);
            Assert.Equal(map == 3 ? 1 : 0, terrain.boulderColorIndex);
            Assert.Equal(map == 4, All<Transform>().Any(t => t.name == "Glass(Clone)"));
        }
        // Some loads drew a ramp and some did not.
        Assert.InRange(ramps, 1, 5);
    }

    [Fact]
    public void StartTheRaceMakesSixRacersCountsDownAndPushesThemAlong()
    {
        Run("type NameInput Ada");
        Manager manager = Pregame();
        Globals globals = Find<Globals>();
        Run("click StartTheRace");
        Assert.False(manager.preGameUI.activeSelf);
        Assert.Equal(6, manager.playersList.Count);
        PlayerMov human = Human(manager);
        List<PlayerMov> racers = manager.playersList.Select(p => p.GetComponent<PlayerMov>()).ToList();
        Assert.Equal(new[] { human }, racers.Where(r => r.isControledByHuman));
        Assert.Equal("Ada", human.nameOfPlayer);
        Assert.Equal(globals.playersActualColor, human.colorOfPlayer);
        Assert.Equal(1, human.levelOfPlayer);
        Assert.False(human.GetComponent<AI>().enabled);
        // Bots: named, flagged, the five colours after the human's, levels 1 to 13, the free skin.
        List<PlayerMov> bots = racers.Where(r => !r.isControledByHuman).ToList();
        Assert.All(bots, b => Assert.NotEqual("", b.nameOfPlayer));
        Assert.All(bots, b => Assert.Contains(b.flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite, manager.flagsList));
        Assert.Equal(manager.colorsList.Skip(1).Take(5).OrderBy(c => c.ToString()), bots.Select(b => b.colorOfPlayer).OrderBy(c => c.ToString()));
        Assert.All(bots, b => Assert.InRange(b.levelOfPlayer, 1, 13));
        Assert.All(racers, r => Assert.Equal(1, r.transform.GetChild(0).GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin));
        // The grid, 3 apart from x 4.5, and one scoreboard row a racer.
        for (int i = 0; i < 6; i++) Assert.Equal(new Vector3(4.5f - i * 3, 0.45f, 0), manager.playersList[i].transform.position);
        Assert.Equal(manager.namesList, manager.scoreboardParent.transform.Cast<Transform>().Select(r => r.GetChild(1).GetComponent<Text>().text));

        // 3, 2, 1 with everyone still, then off they go.
        List<string> counts = new List<string>();
        while (!manager.raceHasStarted)
        {
            Assert.Equal(4.5f, manager.playersList[0].transform.position.x);
            if (counts.LastOrDefault() != TextOf("Countdown")) counts.Add(TextOf("Countdown"));
            Run("wait 0.02");
        }
        Assert.Equal(new[] { "3", "2", "1" }, counts);
        Assert.Null(TextOf("Countdown"));
        // Each racer's eyes follow the rival nearest to them within 5 units, if any; the leader's none.
        void EyesFollowTheNearest()
        {
            foreach (GameObject racer in manager.playersList)
            {
                // Child 1 of the skin; a blink hides it for a moment, and hidden eyes don't look round.
                EyeMov eye = racer.transform.GetChild(0).GetChild(1).GetComponent<EyeMov>();
                if (!eye.gameObject.activeSelf) continue;
                float Gap(GameObject other) => ((Vector2)(eye.transform.position - other.transform.position)).sqrMagnitude;
                GameObject nearest = racer == manager.playersList[0] ? null : eye.otherPlayersList.Where(o => Gap(o) < 25).OrderBy(Gap).FirstOrDefault();
                Assert.Same(nearest, eye.otherPlayer);
            }
        }
        EyesFollowTheNearest();
        Run("wait 3");
        EyesFollowTheNearest();
        Assert.All(manager.playersList, p => Assert.True(p.transform.position.x > 10));
        // The leader wears the one scarf and fills the progress bar.
        GameObject leader = manager.playersList[0];
        Assert.True(manager.playersList.All(p => p.transform.position.x <= leader.transform.position.x + 0.5f));
        Transform scarf = All<Transform>().Single(t => t.name == manager.scarfPrefab.name + "(Clone)");
        Assert.Same(leader.transform, scarf.parent.parent);
        Assert.Equal(leader.transform.position.x / 2200, manager.progressLine.fillAmount, 3);
    }

    [Fact]
    public void ATapJumpsASecondTapDoubleJumpsAndBotsJumpByThemselves()
    {
        Manager manager = Racing();
        PlayerMov human = Human(manager);
        float ground = human.transform.position.y;
        Assert.True(human.isInFloor);
        Run("tap");
        Assert.True(human.hasJumped);
        Run("wait 0.1");
        Assert.True(human.transform.position.y > ground + 0.5f);
        Run("tap");
        Assert.True(human.hasDoubleJumped);
        Assert.Equal(human.jumpForce, human.rb.velocity.y, 0);
        float top = ground;
        for (int i = 0; i < 120 && !(human.isInFloor && human.transform.position.y <= ground + 0.01f); i++)
        {
            top = Mathf.Max(top, human.transform.position.y);
            Run("wait 0.02");
        }
        Assert.True(top > ground + 4);
        Assert.Equal(ground, human.transform.position.y, 2);
        Assert.False(human.hasDoubleJumped);
        // The top of a jump, where the rise stops, is not the floor: a tap after it still double jumps.
        Run("tap", "wait 1.1", "tap");
        Assert.True(human.hasDoubleJumped);
        // A bot made to jump whenever it stands never jumps again in the air: a jump and a double jump at most.
        AI jumper = manager.playersList.First(p => p != manager.mainPlayer).GetComponent<AI>();
        float botTop = jumper.transform.position.y;
        for (int i = 0; i < 150; i++)
        {
            jumper.timer = 0;
            Run("wait 0.02");
            botTop = Mathf.Max(botTop, jumper.transform.position.y);
        }
        Assert.InRange(botTop, ground + 4, ground + 8.5f);

        // No bot waits more than 8 s (races under 5) to jump.
        HashSet<GameObject> jumped = new HashSet<GameObject>();
        for (int i = 0; i < 9 * 30; i++)
        {
            Run("wait 0.033");
            foreach (GameObject bot in manager.playersList.Where(p => p.GetComponent<PlayerMov>().rb.velocity.y > 1)) jumped.Add(bot);
        }
        Assert.Equal(manager.playersList.Where(p => p != manager.mainPlayer), jumped.Where(p => p != manager.mainPlayer).OrderBy(p => manager.playersList.IndexOf(p)));
    }

    [Fact]
    public void BotsTakeLevelsFromTheRollAndColoursAfterTheHumans()
    {
        Manager manager = Pregame();
        // The roll of 1 to 100 picks levels 1 to 13 with 9, 20, 20, 10, 10, 10, 5, 4, 4, 2, 2, 2, 2 in 100.
        int[] upTo = { 9, 29, 49, 59, 69, 79, 84, 88, 92, 94, 96, 98, 100 };
        HashSet<int> levels = new HashSet<int>();
        for (int seed = 0; seed < 500; seed++)
        {
            Random.InitState(seed);
            int roll = Random.Range(1, 101);
            Random.InitState(seed);
            int level = manager.SetRandomLevelOfBots();
            Assert.Equal(System.Array.FindIndex(upTo, top => roll <= top) + 1, level);
            levels.Add(level);
        }
        Assert.Equal(13, levels.Count);

        // The sixth colour chosen: the bots take the next ones, wrapping past the last of eight.
        Run("click OpenPanel", "click SelectANewColor 6", "click StartTheRace");
        Assert.Equal(manager.colorsList[5], Human(manager).colorOfPlayer);
        int[] wrapped = { 6, 7, 0, 1, 2 };
        Assert.Equal(wrapped.Select(i => manager.colorsList[i].ToString()).OrderBy(c => c),
            manager.playersList.Where(p => p != manager.mainPlayer).Select(p => p.GetComponent<PlayerMov>().colorOfPlayer.ToString()).OrderBy(c => c));
    }

    [Fact]
    public void StartWithBoostShowsTheAdAndBoostsTheHuman()
    {
        Manager manager = Pregame();
        Assert.False(manager.boostButton.activeSelf);
        Run("wait 30", "call Manager.Restart", "wait 0.04");
        manager = Find<Manager>();
        Assert.True(HasButton("StartTheRaceWithBoost"));
        Run("click StartTheRaceWithBoost", "wait 0.02");
        Assert.Contains("The ad was successfully shown.", log);
        PlayerMov human = Human(manager);
        Assert.True(human.hasStartingBoost);
        Assert.Equal(human.initialSizeOfPlayer + Vector3.one, human.sizeOfPlayer);
        // The level's advantage, 1 - level / 11, with the boost's 0.6 on top.
        Assert.Equal(1 - 1 / 11f + 0.6f, human.playerVentaja, 3);
        Run("wait 2.1");
        // At the start the boost (180 forward, 60 up) goes off, its particles playing.
        Assert.True(human.boostIsActive);
        Assert.True(human.rb.velocity.y > 40);
        Assert.True(human.transform.GetChild(8).GetComponent<ParticleSystem>().isPlaying);
        // Thrown high, it can cross the finish far above the ground (here at y 150); that still ends the race.
        human.transform.position = new Vector3(2198, 150, 0);
        Run("wait 0.5");
        Assert.True(manager.raceHasFinished);

        foreach (bool watched in new[] { true, false })
        {
            Run("call Manager.Restart", "wait 0.04", "call Manager.MyRewardedVideoBoostCallback " + watched, "wait 0.02");
            manager = Find<Manager>();
            Assert.True(manager.startCountdown);
            Assert.Equal(watched, Human(manager).hasStartingBoost);
            Assert.Equal(1 - 1 / 11f + (watched ? 0.6f : 0f), Human(manager).playerVentaja, 3);
        }
    }

    [Fact]
    public void RacersMeetingFromAboveSquashOrKnockBackTheOther()
    {
        Manager manager = Pregame();
        // The human in the win skin, which wears a red bumper.
        Find<Globals>().referenceNumberOfSkinSelected = 2;
        Run("click StartTheRace", "wait 2.1");
        PlayerMov human = Human(manager);
        List<PlayerMov> bots = manager.playersList.Select(p => p.GetComponent<PlayerMov>()).Where(p => !p.isControledByHuman).ToList();
        float clear = manager.playersList.Max(p => p.transform.position.x) + 30;
        // The human drops onto a bot on the ground from 1.6 above: the bot is squashed, the human
        // earns 10 gems and grows.
        PlayerMov below = bots[0];
        below.GetComponent<AI>().timer = 100;
        below.transform.position = new Vector3(clear, below.transform.position.y, 0);
        human.transform.position = below.transform.position + new Vector3(0, 1.6f, 0);
        human.rb.velocity = new Vector2(below.rb.velocity.x, -2);
        Run("wait 0.05");
        Assert.True(below.playerIsSquashed);
        Assert.Equal(5, below.squashCounterForce);
        Assert.Equal(10, manager.gems);
        Assert.Equal("+10", human.gemsText.GetComponent<TextMesh>().text);
        Assert.Equal(human.initialSizeOfPlayer + new Vector3(0.4f, 0.4f, 0.4f), human.sizeOfPlayer);

        // A bot drops onto the human rising on a double jump: the bot is knocked back, the human
        // earns 10 more for its defence, and the bot meets the red bumper of the human's skin.
        Until(() => human.isInFloor && !human.playerIsSquashed);
        human.transform.position = new Vector3(clear + 60, human.transform.position.y, 0);
        Run("tap", "wait 0.05", "tap");
        Assert.True(human.hasDoubleJumped);
        PlayerMov above = bots[1];
        Animation bumper = human.redBumperObject.GetComponent<Animation>();
        Assert.False(bumper.isPlaying);
        above.transform.position = human.transform.position + new Vector3(0, 1.6f, 0);
        above.rb.velocity = new Vector2(human.rb.velocity.x, -2);
        Run("wait 0.05");
        Assert.True(above.rb.velocity.y > 20);
        Assert.True(above.rb.velocity.x < human.rb.velocity.x - 20);
        Assert.False(human.playerIsSquashed);
        Assert.Equal(20, manager.gems);
        Assert.True(human.defenseText.activeSelf);
        Assert.True(bumper.isPlaying);
    }

    [Fact]
    public void ARampLaunchesTheRacerAndATapOnItsPerfectZoneBoosts()
    {
        Manager manager = Racing();
        PlayerMov human = Human(manager);
        RaceEvents events = Find<RaceEvents>();
        GameObject ramp = Object.Instantiate(manager.rampPrefab, new Vector3(human.transform.position.x + 45, 1.52f, 0), Quaternion.identity);
        // The notice 40 before the ramp shows the ramp sign; the ramp start hides it, pushes by 25 and flies.
        Until(() => manager.rampIcon.activeSelf);
        Assert.False(events.isFlying);
        float speed = human.rb.velocity.x;
        Until(() => events.isFlying);
        Assert.False(manager.rampIcon.activeSelf);
        Assert.True(human.rb.velocity.x > speed + 25);
        // Leaving the ramp counts as a jump; landing ends the flight.
        Until(() => human.returnToDefaultRotation);
        Until(() => !events.isFlying);
        Assert.False(human.returnToDefaultRotation);

        // A tap inside the perfect zone boosts forward instead of jumping.
        ramp.transform.position = human.transform.position + new Vector3(-1.2f, 0, 0);
        human.rb.velocity = new Vector2(5, 0);
        Until(() => human.isOnPerfectZone, 0.1f);
        float height = human.transform.position.y;
        Run("tap");
        Assert.True(human.boostIsActive);
        Assert.True(human.perfectText.activeSelf);
        Assert.True(human.rb.velocity.x > 50);
        Assert.Equal(height, human.transform.position.y, 2);
        Until(() => !human.isOnPerfectZone, 0.5f);

        // A mini ramp pushes forward by 10 (once for each of the racer's colliders that meets it).
        speed = human.rb.velocity.x;
        Object.Instantiate(manager.miniRampPrefab, human.transform.position, Quaternion.identity);
        Run("wait 0.017");
        Assert.True(human.rb.velocity.x >= speed + 10);
    }

    [Fact]
    public void DiamondsBubblesBombsAndBouldersActOnTheRacerThatMeetsThem()
    {
        Manager manager = Racing();
        PlayerMov human = Human(manager);
        PlayerMov bot = manager.playersList.Select(p => p.GetComponent<PlayerMov>()).First(p => !p.isControledByHuman);
        // Out ahead of the pack: a diamond in the human's way counts a gem; one that a bot takes does not.
        human.transform.position = new Vector3(manager.playersList.Max(p => p.transform.position.x) + 30, human.transform.position.y, 0);
        GameObject mine = Object.Instantiate(manager.diamondPrefab, human.transform.position + new Vector3(3, 0, 0), Quaternion.identity);
        GameObject theirs = Object.Instantiate(manager.diamondPrefab, bot.transform.position, Quaternion.identity);
        Run("wait 0.5");
        Assert.False(mine.GetComponent<BoxCollider2D>().enabled);
        Assert.False(theirs.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal("+1", human.gemsText.GetComponent<TextMesh>().text);
        int gems = manager.gems;

        // A boost bubble bursts and boosts by 60; its bomb goes off for the first racer and knocks
        // back the next.
        GameObject bubble = Object.Instantiate(manager.bubblePrefab, manager.groundParent.transform);
        bubble.transform.localPosition = new Vector3(human.transform.position.x + 20, 0, 0);
        Run("wait 0.02");
        Transform burst = bubble.transform.GetChild(0).GetChild(0).GetChild(0), bomb = bubble.transform.GetChild(0).GetChild(0).GetChild(1);
        human.transform.position = burst.position - new Vector3(2, 0, 0);
        human.rb.velocity = new Vector2(20, 0);
        Run("wait 0.1");
        Assert.True(human.boostIsActive);
        Assert.True(human.rb.velocity.x > 75);
        Assert.True(burst.GetComponent<Animation>().isPlaying);
        human.transform.position = bomb.position - new Vector3(2, 0, 0);
        human.rb.velocity = new Vector2(20, 0);
        Run("wait 0.1");
        Assert.True(bubble.GetComponent<BoostBubble>().hasExploded);
        Assert.Same(human.gameObject, bubble.GetComponent<BoostBubble>().playerThatExplodedTheBomb);
        Assert.True(human.rb.velocity.x > 15);
        bot.transform.position = bomb.position - new Vector3(2, 0, 0);
        bot.rb.velocity = new Vector2(20, 0);
        Run("wait 0.1");
        Assert.True(bot.rb.velocity.x < -40);
        Assert.True(bot.rb.velocity.y > 40);

        // A boulder from behind lands in a puff of dust and squashes the racer on the ground.
        Until(() => human.isInFloor);
        Boulder boulder = Object.Instantiate(manager.boulderPrefab, human.transform.position - new Vector3(20, 0, 0), Quaternion.identity).GetComponent<Boulder>();
        Until(() => boulder.ps.isPlaying);
        Assert.False(human.playerIsSquashed);
        Until(() => human.playerIsSquashed);
        // The one diamond paid one gem.
        Assert.Equal(1, gems);
    }

    [Fact]
    public void TheRaceFinishesByItselfAndPaysOut()
    {
        Manager manager = Pregame();
        Run("click StartTheRace");
        for (int i = 0; i < 60 && !manager.raceHasFinished; i++) Run("wait 1");
        // The human crossing the finish trigger at 2200 ended it.
        Assert.True(manager.raceHasFinished);
        Assert.True(manager.mainPlayer.transform.position.x > 2190);
        int place = manager.staticPlayerList.IndexOf(manager.mainPlayer), earned = manager.gems;
        Run("wait 4");
        // The place's prize (250, 150, 100, else 50) and the race points, saved as gems and rank points.
        int[] prizes = { 250, 150, 100, 50, 50, 50 };
        Assert.Equal(earned + prizes[place] + manager.pointsList[place], manager.gems);
        Assert.Equal(manager.gems, PlayerPrefs.GetInt("gems"));
        Assert.Equal(manager.gems, PlayerPrefs.GetInt("points"));
        Assert.Contains(log, l => l.StartsWith("Leaderboard globalscoreboard: reported " + manager.gems + ","));
        Assert.Equal(1, PlayerPrefs.GetInt("race"));
        Assert.Equal(place == 0 ? 1 : 0, PlayerPrefs.GetInt("numberOfWins"));
        Run("wait 1");
        // The first three on the podium, the rest gone; then the restart button.
        Transform podium = All<SpriteRenderer>().Single(r => r.name == manager.podiumPrefab.name + "(Clone)").transform;
        for (int i = 0; i < 3; i++)
        {
            Assert.True(manager.playersList[i].activeSelf);
            Assert.Equal(manager.playersList[i].GetComponent<PlayerMov>().nameOfPlayer, podium.GetChild(2).GetChild(i).GetComponent<Text>().text);
        }
        Assert.All(manager.playersList.Skip(3), p => Assert.False(p.activeSelf));
        Assert.True(HasButton("Restart"));
    }

    [Fact]
    public void ThePrizeTrophyAndWinGoByPlaceAndANewLevelShows()
    {
        Manager manager = Pregame();
        int[] prizes = { 250, 150, 100, 50 };
        int saved = 0;
        for (int place = 0; place < 4; place++)
        {
            if (place > 0) Run("call Manager.Restart", "wait 0.04");
            manager = Find<Manager>();
            Run("click StartTheRace", "wait 2.1");
            // Far ahead of the pack, 20 apart, the human with `place` bots before it.
            float front = manager.playersList.Max(p => p.transform.position.x) + 100;
            List<GameObject> order = manager.playersList.Where(p => p != manager.mainPlayer).ToList();
            order.Insert(place, manager.mainPlayer);
            for (int i = 0; i < order.Count; i++) order[i].transform.position = new Vector3(front - 20 * i, order[i].transform.position.y, 0);
            Run("wait 0.2");
            Assert.Equal(place, manager.staticPlayerList.IndexOf(manager.mainPlayer));
            int earned = manager.gems;
            Run("call Manager.HasFinished", "wait 4");
            Assert.Equal(earned + prizes[place] + manager.pointsList[place], manager.gems);
            Assert.Equal(manager.gems.ToString(), manager.finalDiamondsText.text);
            saved += manager.gems;
            Assert.Equal(saved, PlayerPrefs.GetInt("gems"));
            Assert.Equal(place < 3, manager.trophyImage.gameObject.activeSelf);
            if (place < 3) Assert.Same(new[] { manager.trophyGold, manager.trophySilver, manager.trophyBronze }[place], manager.trophyImage.sprite);
            Assert.Equal(place == 0, manager.confettiGold.activeSelf);
            Assert.Equal(place <= 1, manager.confettiSilver.activeSelf);
            Assert.Equal(place == 0 || place == 2, manager.confettiBronze.activeSelf);
            // Only a win is counted and posted.
            Assert.Equal(1, PlayerPrefs.GetInt("numberOfWins"));
            if (place == 0)
            {
                Assert.Contains(log, l => l.StartsWith("Leaderboard winners: reported 1,"));
                // 250 rank points pass the first level's 100: the count-up ends on the new level's panel.
                Run("wait 8");
                Assert.Equal("150 / 200", manager.globalRankPointsText.text);
                Assert.Equal("Level 2", manager.levelNumberText.text);
                Assert.True(manager.newRankPanel.activeSelf);
                Assert.Equal(2, Find<Globals>().levelOfPlayer);
            }
        }
    }

    [Fact]
    public void RestartAndHomeGoThroughAnAdAfterTheFinishUnlessAdsAreBought()
    {
        Manager manager = Racing();
        // Before the finish home comes at once, with no ad.
        Run("click GoToHome");
        Assert.Equal(0, EngineHost.ActiveScene);
        Assert.DoesNotContain(log, l => l.StartsWith("Ad stand-in"));
        foreach (string button in new[] { "Restart", "GoToHome" })
        {
            foreach (int noAds in new[] { 0, 1 })
            {
                PlayerPrefs.SetInt("NoAds", noAds);
                if (EngineHost.ActiveScene == 0) Run("click GoToPlay", "wait 0.02");
                manager = Find<Manager>();
                Run("click StartTheRace", "wait 2.1", "call Manager.HasFinished", "wait 5");
                int ads = log.Count(l => l.StartsWith("Ad stand-in"));
                Run("click " + button, "wait 0.02");
                Assert.Equal(button == "Restart" ? 1 : 0, EngineHost.ActiveScene);
                Assert.NotSame(manager, Find<Manager>());
                Assert.Equal(ads + 1 - noAds, log.Count(l => l.StartsWith("Ad stand-in")));
            }
        }
    }

    [Fact]
    public void TwoPlayersRaceOnSplitScreensWithTheirOwnHalvesToTap()
    {
        Manager manager = Pregame();
        Run("click SelectTwoPlayersMode", "click StartTheRace");
        OneVsOne versus = Find<OneVsOne>();
        List<PlayerMov> humans = manager.playersList.Select(p => p.GetComponent<PlayerMov>()).Where(p => p.isControledByHuman).ToList();
        Assert.Equal(6, manager.playersList.Count);
        Assert.Equal(2, humans.Count);
        // Created in order: the first human keeps the name, the second is "Guest"; the first two colours.
        PlayerMov first = versus.camerasList[0].GetComponent<CameraMov>().player, second = versus.camerasList[1].GetComponent<CameraMov>().player;
        Assert.Equal(Find<Globals>().nameOfPlayer, first.nameOfPlayer);
        Assert.Equal("Guest", second.nameOfPlayer);
        Assert.Equal(manager.colorsList[0], first.colorOfPlayer);
        Assert.Equal(manager.colorsList[1], second.colorOfPlayer);
        Assert.Equal(manager.colorsList.Skip(2).Take(4).OrderBy(c => c.ToString()),
            manager.playersList.Select(p => p.GetComponent<PlayerMov>()).Where(p => !p.isControledByHuman).Select(p => p.colorOfPlayer).OrderBy(c => c.ToString()));
        // Split cameras, the long bar with a marker per racer, and the choice saved.
        Assert.True(versus.oneVsOne.activeSelf);
        Assert.False(versus.normalCamera.activeSelf);
        Assert.True(manager.longProgressBar.activeSelf);
        Assert.False(manager.shortProgressBar.activeSelf);
        Assert.Equal(manager.playersList, manager.longProgressBar.transform.Cast<Transform>().Select(m => m.GetComponent<CirclePosition>().player));
        Assert.Equal(2, PlayerPrefs.GetInt("numberOfPlayers"));
        Run("wait 2.1");
        // The top half of the screen jumps the first, the bottom half the second.
        Run("tap top");
        Assert.True(first.hasJumped);
        Assert.False(second.hasJumped);
        Run("wait 0.02", "tap bottom");
        Assert.True(second.hasJumped);
        // A ramp's notice lights the sign of the camera that follows the racer meeting it.
        Object.Instantiate(manager.rampPrefab, second.transform.position + new Vector3(40.5f, 0, 0), Quaternion.identity);
        Until(() => versus.rampWarningSignalsList[1].activeSelf, 0.2f);
        // The next load shows two players chosen, and has them.
        Run("call Manager.Restart", "wait 0.04");
        versus = Find<OneVsOne>();
        Assert.Equal(1, versus.twoPlayersButton.color.a);
        Assert.Equal(0.3f, versus.onePlayerButton.color.a, 3);
        Assert.True(Find<Globals>().oneVsOneModeSelected);
        // Switching back to one player is kept too.
        Run("click SelectOnePlayerMode");
        Assert.Equal(1, PlayerPrefs.GetInt("numberOfPlayers"));
    }

    [Fact]
    public void TheCharacterPanelPicksMapsSkinsAndColours()
    {
        PlayerPrefs.SetInt("numberOfWins", 3);
        Manager manager = Pregame();
        CharacterSelection selection = Find<CharacterSelection>();
        // Maps: those costing up to 3 wins are open, a locked one shows its price, the choice is
        // saved and the race reloads on it.
        Run("click OpenMapPanel");
        Assert.True(selection.characterSelectionPanel.activeSelf);
        Assert.True(selection.mapSection.activeSelf);
        Assert.False(selection.skinSection.activeSelf);
        Run("click Map_happyglass(Clone)");
        Assert.Equal("To unlock: 3/4 wins", TextOf("PriceText"));
        Run("click Map_rainbow(Clone)");
        Assert.True(selection.mapsSlotList[3].transform.GetChild(1).gameObject.activeSelf);
        Assert.False(selection.mapsSlotList[0].transform.GetChild(1).gameObject.activeSelf);
        Run("click RefreshSceneWithNewMap", "wait 0.02");
        Assert.Equal(3, PlayerPrefs.GetInt("mapSelected"));
        Assert.NotSame(manager, Find<Manager>());
        Assert.Equal(3, Find<TerrainCreation>().colorIndex);

        // Skins: the win skin (cost 3) is open and shows in the preview; the gem skin is not.
        manager = Find<Manager>();
        selection = Find<CharacterSelection>();
        Run("click OpenPanel");
        Assert.True(selection.skinSection.activeSelf);
        Assert.False(selection.mapSection.activeSelf);
        Run("click SkinSlot2(Clone)");
        Assert.Equal("SkinSlot2(Clone)", selection.currentSelectedShopImage.name);
        Assert.Equal(2, PlayerPrefs.GetInt("skinSelected"));
        Run("click SkinSlot1(Clone)");
        Assert.Equal("SkinSlot2(Clone)", selection.currentSelectedShopImage.name);
        Assert.Equal("To unlock: 3/300 wins", TextOf("PriceText"));
        // A colour shows on the preview and is saved.
        Run("click SelectANewColor 3");
        Color picked = manager.colorsList[2];
        Assert.Equal(picked, selection.currentSelectedShopImage.GetComponent<ShopImage>().imagesToChangeColorList[0].color);
        Assert.Equal(ColorUtility.ToHtmlStringRGB(picked), PlayerPrefs.GetString("savedColor"));
        Assert.Equal(2, PlayerPrefs.GetInt("indexOfColor"));
        Run("click ClosePanel");
        Assert.False(selection.characterSelectionPanel.activeSelf);
        // The race then wears the chosen skin and colour.
        Run("click StartTheRace");
        Assert.Equal(3, Human(manager).transform.GetChild(0).GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin);
        Assert.Equal(picked, Human(manager).colorOfPlayer);
    }
}
