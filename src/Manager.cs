/*
 * Runs one race scene from setup to results. Start lays out the track pieces (rotation triggers,
 * end trigger, finish line, an optional ramp) and shows the pre-game UI. StartTheRace spawns
 * humans and bots, their scoreboard rows and the progress bars, then arms a countdown; it runs
 * straight away on the very first launch, otherwise from a button or a rewarded-ad callback. Each
 * frame Update re-sorts playersList by x and mirrors every swap into pointsList, staticPlayerList,
 * scoreTextList, namesList and rankList, which must stay equal in length and order. HasFinished
 * starts a coroutine that awards gems, saves totals to PlayerPrefs, stages a podium and animates
 * the rank bar. Restart and GoToHome can show an ad before loading a scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Most public fields are scene references set in the Inspector. CreatePlayers fills the parallel
/// lists, and afterwards each index in those lists means a race position, not a fixed racer.
/// </summary>
public class Manager : MonoBehaviour
{   
    public List<GameObject> groundTiles;
    public GameObject groundParent;
    public List<GameObject> changeRotationTriggers;
    public GameObject endTrigger;
    /// <summary>
    /// Index 0 is the racer furthest along x; UpdatePlayersList keeps this order one bubble pass
    /// per frame.
    /// </summary>
    public List<GameObject> playersList; //to verify who is the winner with a List 
    /// <summary>
    /// Filled in the same shuffled order as playersList and swapped at the same indices during the
    /// race, so row i of the scoreboard shows the racer in place i.
    /// </summary>
    public List<GameObject> staticPlayerList; //to update the UI
    /// <summary>
    /// Indexed by place, not by racer: Update copies entry i into whichever racer is at place i, so
    /// a racer's extra force changes as it gains or loses places.
    /// </summary>
    public List<float> extraForcePerPlayer;
    public List<Text> scoreTextList;
    /// <summary>
    /// Points for each scoreboard row. UpdateScores refreshes them from PlayerMov.totalPoints, and
    /// they move together with the racers when places swap.
    /// </summary>
    public List<int> pointsList;
    public List<string> namesList;
    public List<GameObject> scoreboardsList;
    /// <summary>
    /// Levels of the racers, kept in the same row order as namesList.
    /// </summary>
    public List<int> rankList;
    public bool raceHasFinished;
    public bool raceHasStarted;
    public Text countdownText;
    /// <summary>
    /// Counts down from 3 in Update; the race starts once it drops to 1 or below.
    /// </summary>
    public float countDownTimer;
    public Image progressLine;
    /// <summary>
    /// World position of the end trigger, set by CreateNewCircuit and read by the progress bars and
    /// CreatePointLines.
    /// </summary>
    public Vector2 finishPosition;
    /// <summary>
    /// The main player's spawn position, taken in CreatePlayersNow after the shuffle has placed it.
    /// </summary>
    public Vector2 startPosition;
    public GameObject pointLinePrefab;
    public GameObject IngameUI;
    public GameObject aftergameUI;
    public GameObject finishGameUI;
    public GameObject scoreboardUI;
    public GameObject preGameUI;
    public GameObject scoreboardParent;
    public GameObject scorePrefab;
    public GameObject scoreWithCheckpointsPrefab;
    public GameObject finalScoreboardParent;
    public GameObject scoreFinalPrefab;
    private Globals globals;
    public GameObject playerPrefab;
    public GameObject botPrefab;
    public List<Color> colorsList;
    public AudioSource startFinishSound;
    public AudioSource finishedGameSound;
    public AudioSource hasWonSound;

    public AudioSource windSound;

    public GameObject mainPlayer;
    public GameObject confettiGold;
    public GameObject confettiSilver;
    public GameObject confettiBronze;
    public List<Color> topColorSky;
    public List<Color> bottomColorSky;
    public Material skyMat;
    public GameObject reflectionPrefab;
    public Sprite trophyGold;
    public Sprite trophySilver;
    public Sprite trophyBronze;
    public Image trophyImage;
    public GameObject mountainsGroup;
    public GameObject mountainsGroupLayer2;
    public GameObject mountainPrefab;
    public GameObject newRankPanel;
    public Image rankImageBefore;
    public Image rankImageAfter;
    public GameObject encourageTextPrefab;
    public GameObject finishLinePrefab;
    public GameObject podiumPrefab;
    public GameObject victoryText;
    public Text finalDiamondsText;
    /// <summary>
    /// While true, Update raises Time.timeScale by 0.02 per frame until it reaches 1, which undoes
    /// the slow motion at the finish.
    /// </summary>
    private bool speedUpTime;
    public GameObject finalFlash;
    public Text globalRankPointsText;
    public Image rankProgressBarImage;
    public Image rankImage;
    public Text levelText;
    public Image barImage;
    /// <summary>
    /// Running total of the points spent on the levels already passed. FindRank and
    /// FindRankInfinite write it, and UpdatePointsLogic reads it to show progress inside the
    /// current level.
    /// </summary>
    int differenceInLevels;
    /// <summary>
    /// Points needed for the level being filled, set by the rank finders when they stop at an unmet
    /// step.
    /// </summary>
    int currentRankNumber;
    
    public Text levelNumberText;

    /// <summary>
    /// Level reached by the last FindRank or FindRankInfinite call. CheckIfPlayerHasNewRank uses
    /// its own local variable of the same name and leaves this field alone.
    /// </summary>
    int level;
    /// <summary>
    /// Levels before and after this race's gems are added, compared in UpdatePointsLogic to decide
    /// whether the new-rank panel opens.
    /// </summary>
    int rankAfter;
    int rankBefore;

    public List<Sprite> mountainPrefabList;
    TestApp testApp;
    public GameObject progressBarParent;
    public GameObject homeButton;
    public bool startCountdown;
   
    public GameObject rampIcon;
    public GameObject rampPrefab;
    public GameObject rampPrefabImproved;
    /// <summary>
    /// Gems earned this race: a reward for the place plus one per race point, built in
    /// HasFinishedLogic.
    /// </summary>
    public int gems;
    
    public GameObject boostButton;
    public GameObject scarfPrefab;
    /// <summary>
    /// The single scarf instance; it is destroyed and recreated on whoever takes the lead, so only
    /// one racer wears it at a time.
    /// </summary>
    GameObject oneScarf;
    public List<Sprite> flagsList;
    int adsEvery2RacesCounter;

    public GameObject diamondGroupPrefab;
    public GameObject diamondPrefab;

    public GameObject circlePositionPrefab;
    public GameObject longProgressBar;
    public GameObject shortProgressBar;

    /// <summary>
    /// Seconds left until the next bubble spawns; Update counts it down only while the race runs.
    /// </summary>
    float startSpawnTimer;
    float afterStartSpawnTimer;
    public GameObject bubblePrefab;
    bool hasSpawnedFirst;

    /// <summary>
    /// Set by the rewarded-ad callbacks before StartTheRace; CreatePlayers copies it into each
    /// human's hasStartingBoost.
    /// </summary>
    public bool mainPlayerHasinitialBoost;

    TerrainCreation terrainCreation;

    public PhysicsMaterial2D playersPhysicMaterial;
    public GameObject progressBarBottom;
    public GameObject homeButtonBottom;
    public Image progressLineBottom;
    public GameObject boulderPrefab;

    public GameObject miniRampPrefab;

    public GameObject topPanelImage;
    public GameObject bottomLine;
    public GameObject nextRaceMiddleButton;
    public GameObject characterSelectionPanel;
    public GameObject charactrSelectedButton;
    public GameObject newSkinUnlockedPanel;
    public GameObject newSkinUnlockedShopImageParent;
    public AudioSource unlockSkinSound;
    public Text newSkinUnlockedText;
    public GameObject mapButton;
    public Text newMapUnlockedText;

    OneVsOne oneVsOneManager;

    public GameObject bombWeaponPrefab;

    float startSpawnTimer2;
    bool hasSpawnedFirst2;

    /// <summary>
    /// The order of these calls matters. CreateNewCircuit must run before any progress-bar math,
    /// because it sets finishPosition. Terrain selection runs before CreateRamp, which reads
    /// terrainCreation's ramp color list and colorIndex.
    /// </summary>
    private void Start() 
    {
        globals = FindObjectOfType<Globals>();
        testApp = FindObjectOfType<TestApp>();
        terrainCreation = FindObjectOfType<TerrainCreation>();
        oneVsOneManager = FindObjectOfType<OneVsOne>();

        CreateNewCircuit();
        IngameUI.SetActive(false);
        aftergameUI.SetActive(false);
        finishGameUI.SetActive(false);
        scoreboardUI.SetActive(false);
        preGameUI.SetActive(true);
        nextRaceMiddleButton.SetActive(false);
        countDownTimer = 3;
        countdownText.gameObject.SetActive(true);
        confettiGold.SetActive(false);
        confettiBronze.SetActive(false);
        confettiSilver.SetActive(false);
        terrainCreation.GetTerrainToCreateIfOnlyOne(globals.referenceNumberOfMapSelected);
        CreateRamp();
        trophyImage.gameObject.SetActive(false);
        newRankPanel.SetActive(false);
        // Time.timeScale is global and survives a scene load, and HasFinishedLogic drops it to
        // 0.1, so a reloaded race must reset it.
        Time.timeScale = 1;
        victoryText.SetActive(false);
        finalFlash.SetActive(false);
        if(testApp.progressBarIsOn == false)
        {
            progressBarParent.SetActive(false);
        }
        if(testApp.leaderBoardIsOn == false)
        {
            scoreboardParent.SetActive(false);
        }
        if(testApp.homeButtonIsOn == false)
        {
            homeButton.SetActive(false);
        }
        // Racers are only created in StartTheRace, so here this only hides entries already in
        // playersList; with an empty list it does nothing.
        ShowHideThePlayers(false);
        rampIcon.SetActive(false);
        
        // On the very first launch the pre-game screen is skipped and the race starts at once; the
        // flag is then stored so later launches show the menu.
        int firstRace = PlayerPrefs.GetInt("firstRace", 0);
        if(firstRace == 0)
        {
            StartTheRace();
            PlayerPrefs.SetInt("firstRace", 1);
        }
        
        // The integer overload of Random.Range excludes the maximum, so the first bubble timer is
        // a whole number from 5 to 19 seconds.
        startSpawnTimer = UnityEngine.Random.Range(5, 20);
        startSpawnTimer2 = UnityEngine.Random.Range(5, 20);

        // Time.time counts from application start, not from scene load, so the boost button
        // appears only in races loaded after 30 seconds of play.
        if(Time.time <= 30)
        {
            boostButton.SetActive(false);
        }
        else
        {
            boostButton.SetActive(true);
        }

        charactrSelectedButton.SetActive(false);
        characterSelectionPanel.SetActive(false);
        newSkinUnlockedPanel.SetActive(false);
    }

    private void Update() 
    {
        if(raceHasStarted == false && startCountdown == true)
        {
            // countdownText uses the format "0", which rounds: values from 2.5 to 3 show "3", from
            // 1.5 to 2.5 show "2", and from 1 to 1.5 show "1". After about two seconds the else
            // branch starts the race.
            if(countDownTimer > 1)
            {
                
                countDownTimer -= Time.deltaTime;
                countdownText.text = countDownTimer.ToString("0");
            }
            else
            {
                startFinishSound.Play();
                raceHasStarted = true;
                countdownText.gameObject.SetActive(false);

                // Racers stay frozen as kinematic bodies until the countdown ends; this hands them
                // to the physics engine so every racer starts moving in the same frame.
                for (int i = 0; i < playersList.Count; i++)
                {
                    playersList[i].GetComponent<Rigidbody2D>().isKinematic = false;
                }
                // Boosts go on only after the bodies are released, so the starting boost acts on a
                // moving rigidbody.
                CheckForBoost();
            }
        }
        // Parallax: the two mountain layers scroll left against the main player's speed, divided
        // by 40 and by 50. At a speed of 20, the front layer moves 0.5 units per second and the
        // back layer 0.4.
        if(raceHasStarted == true && mainPlayer)
        {
            //make the mountains follow the player
            mountainsGroup.transform.Translate(-(mainPlayer.GetComponent<PlayerMov>().rb.velocity.x)/40 * Time.deltaTime, 0, 0);
            mountainsGroupLayer2.transform.Translate(-(mainPlayer.GetComponent<PlayerMov>().rb.velocity.x)/50 * Time.deltaTime, 0, 0);
        }

        // Re-sorts the places before the force loop below, so this frame's forces match this
        // frame's order.
        UpdatePlayersList();

        //following lines just so we can see the forces in the console
        for (int i = 0; i < playersList.Count; i++)
        {
            playersList[i].GetComponent<PlayerMov>().extraForce = extraForcePerPlayer[i];
        }

        if(raceHasStarted == true)
        {
            // Uses the leader's raw x over the track length. For example, a leader at x 1100 with
            // finish 2200 and start -1.5 gives 1100 / 2201.5, about 0.5. Image.fillAmount clamps
            // the result to the range 0 to 1.
            progressLine.fillAmount = playersList[0].transform.position.x / (finishPosition.x - startPosition.x);
            progressLineBottom.fillAmount = playersList[0].transform.position.x / (finishPosition.x - startPosition.x);
        }

        // From the 0.1 set at the finish, steps of 0.02 take about 45 frames to climb back to 1.
        if(speedUpTime == true)
        {
            if(Time.timeScale < 1)
            {
                Time.timeScale += 0.02f;
            }
            else
            {
                Time.timeScale = 1;
                speedUpTime = false;
            }
        }

        // After the race starts a bubble appears every 5 to 17 seconds, and the very first after
        // the 5 to 19 seconds chosen in Start. The timer keeps running after the finish, but no
        // bubble spawns then. Bubbles are parented to the camera's parent so they travel with the
        // view.
        if(raceHasStarted == true)
        {
            //spawning the bubbles
            startSpawnTimer -= Time.deltaTime;
            if(raceHasFinished == false)
            {
                if(hasSpawnedFirst == false)
                {
                    if(startSpawnTimer <= 0)
                    {
                        Instantiate(bubblePrefab, Camera.main.transform.parent);
                        hasSpawnedFirst = true;
                        startSpawnTimer = UnityEngine.Random.Range(5, 18);
                    }
                }
                else
                {
                    if(startSpawnTimer <= 0)
                    {
                        startSpawnTimer = UnityEngine.Random.Range(5, 18);
                        Instantiate(bubblePrefab, Camera.main.transform.parent);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Volume is the main player's x speed divided by 80, and AudioSource clamps it between 0 and
    /// 1. A speed of 40 gives half volume, 80 or more gives full volume, and moving backwards gives
    /// silence.
    /// </summary>
    private void FixedUpdate() 
    {
        if(mainPlayer)
        {
            //wind sound
            windSound.volume = mainPlayer.GetComponent<Rigidbody2D>().velocity.x / 80;
        }
    }

    /// <summary>
    /// Chooses a sky gradient per race with a modulo on the race counter. Race 7 with 5 colors uses
    /// index 2. topColorSky is indexed with the same value, so it must be at least as long as
    /// bottomColorSky.
    /// </summary>
    public void ChangeSkyColors()
    {
        int indexColors = globals.numberOfRace % bottomColorSky.Count;
        skyMat.SetColor("_Color", bottomColorSky[indexColors]);
        skyMat.SetColor("_Color1", topColorSky[indexColors]);

        // A non-empty hex string from TestApp replaces the chosen top or bottom color after the
        // per-race choice, so the override always wins.
        if(testApp.ingameBGColorTop != "")
        {
            Color newColor = new Color();
            ColorUtility.TryParseHtmlString(testApp.ingameBGColorTop, out newColor);
            skyMat.SetColor("_Color1", newColor);
        }
        if(testApp.ingameBGColorBottom != "")
        {
            Color newColor = new Color();
            ColorUtility.TryParseHtmlString(testApp.ingameBGColorBottom, out newColor);
            skyMat.SetColor("_Color", newColor);
        }
    }

    /// <summary>
    /// Adds one marker per racer to the long bar. Each marker holds its racer's GameObject rather
    /// than a place, so the marker keeps following that racer when playersList is re-sorted.
    /// </summary>
    void CreateCirclePositionForLongProgressBar()
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            GameObject oneCircle = Instantiate(circlePositionPrefab, longProgressBar.transform);
            oneCircle.GetComponent<CirclePosition>().player = playersList[i];
        }
    }

    /// <summary>
    /// Instantiates a skin prefab under the racer and copies the skin's parts (white sprite, tail,
    /// eyes, recolorable sprites) into PlayerMov. SetAsFirstSibling makes the skin child 0, which
    /// CreatePlayers tints and the scarf code attaches to.
    /// </summary>
    void GetSkinOfPlayer(bool isHuman, GameObject onePlayer)
    {
        if(isHuman == true)
        {
            GameObject chosenSkin = Instantiate(globals.actualSkinList[globals.referenceNumberOfSkinSelected], onePlayer.transform);
            chosenSkin.transform.SetAsFirstSibling();
            onePlayer.GetComponent<PlayerMov>().whiteSprite = chosenSkin.GetComponent<SkinInfo>().white;
            onePlayer.GetComponent<PlayerMov>().tail = chosenSkin.GetComponent<SkinInfo>().tail;
            onePlayer.GetComponent<PlayerMov>().normalEye = chosenSkin.GetComponent<SkinInfo>().eye;
            onePlayer.GetComponent<PlayerMov>().happyEye = chosenSkin.GetComponent<SkinInfo>().happyEye;
            onePlayer.GetComponent<PlayerMov>().spritesToChangeColorList = chosenSkin.GetComponent<SkinInfo>().elementsToChangeColor;
            chosenSkin.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            int randomSkinNumber = 0;
            int randomNumber = 0;

            // Chooses the skin for bots. When isTurkeyChosen is true, the roll runs from 1 to 100
            // and rolls under 40 (39%) give skin 1. Otherwise the roll runs from 50 to 69, so it
            // never falls under 40 and bots get skin 0.
            if(globals.isTurkeyChosen == true)
            {
                randomNumber = UnityEngine.Random.Range(1, 101);
            }
            else
            {
                randomNumber = UnityEngine.Random.Range(50, 70);
            }
            if(randomNumber < 40)
            {
                randomSkinNumber = 1;
            }
            else
            {
                randomSkinNumber = 0;
            }
            

            GameObject chosenSkin = Instantiate(globals.actualSkinList[randomSkinNumber], onePlayer.transform);
            chosenSkin.transform.SetAsFirstSibling();
            onePlayer.GetComponent<PlayerMov>().whiteSprite = chosenSkin.GetComponent<SkinInfo>().white;
            onePlayer.GetComponent<PlayerMov>().tail = chosenSkin.GetComponent<SkinInfo>().tail;
            onePlayer.GetComponent<PlayerMov>().normalEye = chosenSkin.GetComponent<SkinInfo>().eye;
            onePlayer.GetComponent<PlayerMov>().happyEye = chosenSkin.GetComponent<SkinInfo>().happyEye;
            onePlayer.GetComponent<PlayerMov>().spritesToChangeColorList = chosenSkin.GetComponent<SkinInfo>().elementsToChangeColor;
            chosenSkin.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// The order of these calls matters. CreatePlayers fills the lists and sets mainPlayer.
    /// CreateScoreBoard reads namesList. SetForces needs extraForcePerPlayer filled. startPosition
    /// needs mainPlayer placed. UpdateScores reads each racer's totalPoints.
    /// </summary>
    public void CreatePlayersNow()
    {
        CreatePlayers();
        CreateScoreBoard();
        SetForces();
        startPosition = mainPlayer.transform.position;
        progressLine.fillAmount = 0;
        CreatePointLines();
        UpdateScores();

        longProgressBar.SetActive(false);
        shortProgressBar.SetActive(true);
        scoreboardParent.SetActive(true);
        homeButton.SetActive(true);
        progressBarBottom.SetActive(false);
        homeButtonBottom.SetActive(false);
        // In one-versus-one mode the per-racer long bar replaces the short bar and the scoreboard.
        if(globals.oneVsOneModeSelected == true)
        {
            CreateCirclePositionForLongProgressBar();
            longProgressBar.SetActive(true);
            shortProgressBar.SetActive(false);
            scoreboardParent.SetActive(false);
            progressBarBottom.SetActive(false);
            homeButtonBottom.SetActive(false);
   
        }
    }

    /// <summary>
    /// Places every rotation-trigger prefab in the list except the last at a random local x from 50
    /// to 1799. The end trigger goes at local x 2200 under groundParent.
    /// </summary>
    public void CreateNewCircuit()
    {
        for (int i = 0; i < changeRotationTriggers.Count-1; i++)
        {
            int randomInt = UnityEngine.Random.Range(50, 1800);
            GameObject oneRotationTrigger = Instantiate(changeRotationTriggers[i], new Vector3(randomInt, 0, 0), Quaternion.identity, groundParent.transform);
            // Instantiate with a parent treats the position as world space, so the local position
            // and rotation are set again to place each piece relative to groundParent.
            oneRotationTrigger.transform.localPosition = new Vector3(randomInt, 0, 0);
            oneRotationTrigger.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        int endPositionX = 2200;
        GameObject oneEndTrigger = Instantiate(endTrigger, new Vector3(endPositionX, 0, 0), Quaternion.identity, groundParent.transform);
        oneEndTrigger.transform.localPosition = new Vector3(endPositionX, 0, 0);
        oneEndTrigger.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Stored in world space, since the progress bars compare it with racers' world x.
        finishPosition = oneEndTrigger.transform.position;

        GameObject oneLine = Instantiate(finishLinePrefab, groundParent.transform);
        // The finish line graphic sits 4 units before the end trigger, at local x 2196.
        oneLine.transform.localPosition = new Vector2(endPositionX - 4, 6.66f);
    }

    /// <summary>
    /// Rolls 0 to 10 and adds one ramp on rolls under 5, a 5-in-11 chance. The ramp gets a random x
    /// from 300 to 1999, no parent, and the terrain's current ramp color.
    /// </summary>
    void CreateRamp()
    {
        GameObject prefabRamp = new GameObject();
        prefabRamp = rampPrefab;
        int randomInt = UnityEngine.Random.Range(0, 11);
        if(randomInt < 5)
        {
            int randomPositionOfRamp = UnityEngine.Random.Range(300, 2000);
            GameObject justOneRamp = Instantiate(prefabRamp);
            justOneRamp.transform.localPosition = new Vector3(randomPositionOfRamp, 1.52f, 0);
            justOneRamp.GetComponentInChildren<SpriteRenderer>().color = terrainCreation.rampsColorsList[terrainCreation.colorIndex];
        }
    }

    /// <summary>
    /// Adds 2 to 4 mini ramps at random x from 150 to 2099, tinted like the main ramp.
    /// </summary>
    void CreateMiniRamps()
    {
        Debug.Log("mini ramp have been created");
        int randomInt = UnityEngine.Random.Range(2, 5);
        for (int i = 0; i < randomInt; i++)
        {
            int randomPositionOfRamp = UnityEngine.Random.Range(150, 2100);
            GameObject justOneRamp = Instantiate(miniRampPrefab);
            justOneRamp.transform.localPosition = new Vector3(randomPositionOfRamp, 0.87f, 0);
            justOneRamp.GetComponentInChildren<SpriteRenderer>().color = terrainCreation.rampsColorsList[terrainCreation.colorIndex];
        }
    }

    /// <summary>
    /// With the same 5-in-11 chance, six boulders are lined up behind the start, 40 units apart, at
    /// x -250, -290, -330, -370, -410 and -450.
    /// </summary>
    void CreateBoulder()
    {
        int randomInt = UnityEngine.Random.Range(0, 11);
        if(randomInt < 5)
        {
            for (int i = 0; i < 6; i++)
            {
                int randomPositionOfBoulder = UnityEngine.Random.Range(-250, -50);
                GameObject oneBoulder = Instantiate(boulderPrefab, new Vector3(-250 - i*40, 0, 0), Quaternion.identity);
            }
        }
        
    }

    /// <summary>
    /// Spreads 8 to 13 diamond groups over about 2000 units. Integer division sets the spacing:
    /// with 9 groups it is 222. Group i then sits at x 200 + i × 222, shifted by -100 to 99, and
    /// each group holds six diamonds 10 units apart at local y -1.
    /// </summary>
    void CreateDiamondLines()
    {
        int randomNumber = UnityEngine.Random.Range(8, 14);
        int spacing = 2000/randomNumber;
        for (int i = 0; i < randomNumber; i++)
        {
            GameObject groupDiamonds = Instantiate(diamondGroupPrefab);
            int randomDiamondInt = UnityEngine.Random.Range(-100, 100);
            groupDiamonds.transform.position = new Vector3(200 + i*spacing + randomDiamondInt, 0, 0);
            for (int j = 0; j < 6; j++)
            {
                 GameObject diamond = Instantiate(diamondPrefab, groupDiamonds.transform);
                 diamond.transform.localPosition = new Vector3(j*10, -1, 0);
            }
            
        }
    }

    /// <summary>
    /// Builds humans first, then bots, then shuffles the starting grid. Every list touched here
    /// gets one entry per racer.
    /// </summary>
    public void CreatePlayers()
    {
        for (int i = 0; i < globals.numberOfPlayers; i++)
        {
            GameObject onePlayer = Instantiate(playerPrefab);
            playersList.Add(onePlayer);
            if(globals.oneVsOneModeSelected == true)
            {
                // OneVsOne gets the creation index, so it can bind the first and second human to
                // their own cameras.
                oneVsOneManager.AssignPlayersToCameras(onePlayer, i);
            }

            GetSkinOfPlayer(true, onePlayer);

            extraForcePerPlayer.Add(0);
            pointsList.Add(0);

            onePlayer.GetComponent<PlayerMov>().nameOfPlayer = globals.nameOfPlayer;
            onePlayer.GetComponent<PlayerMov>().colorOfPlayer = globals.playersActualColor; //change the color of the body

            // numberOfSkinList needs an entry for each human index. A value of 0 tints child 0,
            // the skin placed first by GetSkinOfPlayer, with the chosen color.
            if(globals.numberOfSkinList[i] == 0)
            {
                onePlayer.transform.GetChild(0).GetComponent<SpriteRenderer>().color = globals.playersActualColor; //change the color of the body  
            }

            

            onePlayer.GetComponent<PlayerMov>().isControledByHuman = true;
            onePlayer.GetComponent<AI>().enabled = false;
            // Each human becomes camera target and mainPlayer in turn, so when several humans are
            // created the last one ends as mainPlayer.
            Camera.main.GetComponentInParent<CameraMov>().player = onePlayer.GetComponent<PlayerMov>(); //assign the player to the Camera
            mountainsGroup.GetComponentInParent<CameraMov>().player = onePlayer.GetComponent<PlayerMov>();//assign the player to the mountains
            mainPlayer = onePlayer;

            //setting the level of the player
            onePlayer.GetComponent<PlayerMov>().levelOfPlayer = globals.levelOfPlayer;
            // Caps the level at rankImages.Count - 1, so the scoreboard's rankImages[level - 1]
            // lookup stays in range.
            if(onePlayer.GetComponent<PlayerMov>().levelOfPlayer > globals.rankImages.Count - 1)
            {
                onePlayer.GetComponent<PlayerMov>().levelOfPlayer = globals.rankImages.Count - 1;
            }

            onePlayer.GetComponent<PlayerMov>().hasStartingBoost = mainPlayerHasinitialBoost;
            //oneVsOne mode
            if(globals.oneVsOneModeSelected == true)
            {
                onePlayer.GetComponent<PlayerMov>().colorOfPlayer = colorsList[i]; //change the color of the body
                if(i == 1)
                {
                    onePlayer.GetComponent<PlayerMov>().nameOfPlayer = "Guest";
                }
                globals.indexOfColorChosen = 1;
            }
            else
            {
                mainPlayer = onePlayer;
            }

        }

        for (int i = 0; i < globals.numberOfBots; i++)
        {
            GameObject oneBot = Instantiate(playerPrefab);

            playersList.Add(oneBot);

            GetSkinOfPlayer(false, oneBot);

            extraForcePerPlayer.Add(0);
            pointsList.Add(0);
            oneBot.GetComponent<PlayerMov>().nameOfPlayer = SelectRandomName(i, oneBot);
            // Bots take the colors after the player's color and wrap around once. With 8 colors,
            // indexOfColorChosen 5 and bot i = 3, the index is 9, which wraps to 1. The wrap
            // subtracts the count only once, so indexOfColorChosen + i + 1 must stay below twice
            // the list size.
            int colorIndex = globals.indexOfColorChosen + i + 1;
            if(colorIndex > (colorsList.Count - 1))
            {
                colorIndex = globals.indexOfColorChosen + i + 1 - colorsList.Count;
            }
            oneBot.GetComponent<PlayerMov>().colorOfPlayer = colorsList[colorIndex];   //change the color of the body
            oneBot.GetComponent<PlayerMov>().isControledByHuman = false;

            oneBot.GetComponent<PlayerMov>().levelOfPlayer = SetRandomLevelOfBots();
            
            oneBot.GetComponent<PlayerMov>().SetIfTheyHaveInitialBoost();


        }

        //randomize the list
        for (int i = 0; i < playersList.Count; i++)
        {
            GameObject temp = playersList[i];
            int randomIndex = UnityEngine.Random.Range(i, playersList.Count);
            playersList[i] = playersList[randomIndex];
            playersList[randomIndex] = temp;
            playersList[i].transform.position = new Vector3(4.5f - i * 3, 0.45f, 0);
            staticPlayerList.Add(playersList[i]);
            namesList.Add(playersList[i].GetComponent<PlayerMov>().nameOfPlayer);
            rankList.Add(staticPlayerList[i].GetComponent<PlayerMov>().levelOfPlayer);

            // Whoever starts in slot 0, at the front of the grid, gets the leader's scarf.
            if(i == 0) 
            {
                if(oneScarf)
                {
                    Destroy(oneScarf);
                }
                
                oneScarf = Instantiate(scarfPrefab, playersList[i].transform.GetChild(0).transform);
                oneScarf.transform.localPosition = new Vector2(-playersList[i].transform.GetChild(0).transform.localPosition.x, -playersList[i].transform.GetChild(0).transform.localPosition.y);
                
            }
        }
    }

    /// <summary>
    /// Rolls 1 to 100 and maps the roll onto levels 1 to 13. Level 1 has 9%, levels 2 and 3 have
    /// 20% each, levels 4 to 6 have 10% each, level 7 has 5%, levels 8 and 9 have 4% each, and
    /// levels 10 to 13 have 2% each. The scoreboard reads rankImages[level - 1], so rankImages
    /// needs at least 13 entries for bots.
    /// </summary>
    public int SetRandomLevelOfBots()
    {
        int randomLevel = UnityEngine.Random.Range(1, 101);
        if(randomLevel < 10)
        {
            return 1;
        }
        else if(randomLevel < 30)
        {
            return 2;
        }
        else if(randomLevel < 50)
        {
            return 3;
        }
        else if(randomLevel < 60)
        {
            return 4;
        }
        else if(randomLevel < 70)
        {
            return 5;
        }
        else if(randomLevel < 80)
        {
            return 6;
        }
        else if(randomLevel < 85)
        {
            return 7;
        }
        else if(randomLevel < 89)
        {
            return 8;
        }
        else if(randomLevel < 93)
        {
            return 9;
        }
        else if(randomLevel < 95)
        {
            return 10;
        }
        else if(randomLevel < 97)
        {
            return 11;
        }
        else if(randomLevel < 99)
        {
            return 12;
        }
        else
        {
            return 13;
        }
    }

    /// <summary>
    /// Adds one row per racer in place order. Child 1 holds the name, child 2 the score text (kept
    /// in scoreTextList), child 3 a marker shown only for humans, and child 4 the rank icon.
    /// </summary>
    public void CreateScoreBoard()
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            GameObject oneScore = new GameObject();
            oneScore = Instantiate(scorePrefab, scoreboardParent.transform);
            scoreboardsList.Add(oneScore);
            scoreTextList.Add(oneScore.transform.GetChild(2).GetComponent<Text>());
            oneScore.GetComponent<Image>().color = playersList[i].GetComponent<PlayerMov>().colorOfPlayer;
            oneScore.transform.GetChild(1).GetComponent<Text>().text = namesList[i];
            oneScore.transform.GetChild(3).GetComponent<Image>().color = playersList[i].GetComponent<PlayerMov>().colorOfPlayer;

            oneScore.transform.GetChild(4).GetComponent<Image>().sprite = globals.rankImages[playersList[i].GetComponent<PlayerMov>().levelOfPlayer - 1];
            if(playersList[i].GetComponent<PlayerMov>().isControledByHuman == true)
            {
                oneScore.transform.GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                oneScore.transform.GetChild(3).gameObject.SetActive(false);
            }
       
        }
    }

    /// <summary>
    /// One bubble-sort pass per frame, ordered by x. A racer that falls behind can sink several
    /// places in one pass, but a racer that pulls ahead rises only one place per frame. Starting
    /// with A at x 10, B at x 20 and C at x 30, one pass gives B, C, A.
    /// </summary>
    public void UpdatePlayersList()
    {
        if(raceHasFinished == false)
        {
            for (int i = 1; i < playersList.Count; i++)
            {
                if(playersList[i].transform.position.x > playersList[i-1].transform.position.x)
                {
                    // A swap at i == 1 means a new racer takes first place: it gets a happy
                    // animation and the scarf moves to it.
                    if(i == 1)
                    {
                        playersList[i].GetComponent<PlayerMov>().PlayerIsHappy(4f);

                        if(oneScarf)
                        {
                            Destroy(oneScarf);
                        }
                        oneScarf = Instantiate(scarfPrefab, playersList[i].transform.GetChild(0).transform);
                        oneScarf.transform.localPosition = new Vector2(-playersList[i].transform.GetChild(0).transform.localPosition.x, -playersList[i].transform.GetChild(0).transform.localPosition.y);
                    }

                    //creates the text encourage message
                    if(playersList[i] == mainPlayer && i<2 && raceHasFinished == false)
                    {
                        CreateEncourageMessage(playersList[i]);
                    }

                    GameObject temporaryPlayer = playersList[i];
                    playersList[i] = playersList[i-1];
                    playersList[i-1] = temporaryPlayer;

                    
   
                    // Every row list swaps at the same two indices as playersList; skipping one
                    // would show one racer's points or name against another racer.
                    int temporaryPoints = pointsList[i];
                    pointsList[i] = pointsList[i-1];
                    pointsList[i-1] = temporaryPoints;

                    GameObject temporaryPlayerStatic = staticPlayerList[i];
                    staticPlayerList[i] = staticPlayerList[i-1];
                    staticPlayerList[i-1] = temporaryPlayerStatic;

                    Text tempText = scoreTextList[i];
                    scoreTextList[i] = scoreTextList[i-1];
                    scoreTextList[i-1] = tempText;

                    string tempString = namesList[i];
                    namesList[i] = namesList[i-1];
                    namesList[i-1] = tempString;

                    int tempInt = rankList[i];
                    rankList[i] = rankList[i-1];
                    rankList[i-1] = tempInt;

                    //attribute the new colors to the UI elements
                    for (int j = 0; j < playersList.Count; j++)
                    {
                        scoreboardsList[j].GetComponent<Image>().color = staticPlayerList[j].GetComponent<PlayerMov>().colorOfPlayer;
                        scoreboardsList[j].transform.GetChild(1).GetComponent<Text>().text = namesList[j];
                        scoreboardsList[j].transform.GetChild(2).GetComponent<Text>().text = pointsList[j].ToString();
                        scoreboardsList[j].transform.GetChild(3).GetComponent<Image>().color = staticPlayerList[j].GetComponent<PlayerMov>().colorOfPlayer;
                        scoreboardsList[j].transform.GetChild(4).GetComponent<Image>().sprite = globals.rankImages[staticPlayerList[j].GetComponent<PlayerMov>().levelOfPlayer - 1];
                        if(staticPlayerList[j].GetComponent<PlayerMov>().isControledByHuman == true)
                        {
                            scoreboardsList[j].transform.GetChild(3).gameObject.SetActive(true);
                        }
                        else
                        {
                            scoreboardsList[j].transform.GetChild(3).gameObject.SetActive(false);
                        }
                    }
                }
            }
        } 
    }

    /// <summary>
    /// One bubble pass that moves higher points toward row 0. It touches only the row lists,
    /// leaving playersList and the UI as they are. One pass may not fully sort: 1, 2, 3 becomes 2,
    /// 3, 1.
    /// </summary>
    public void OrderLeaderBoard()
    {
        for (int i = 1; i < playersList.Count; i++)
        {
            if(pointsList[i] > pointsList[i-1])
            {
                int temporaryPoints = pointsList[i];
                pointsList[i] = pointsList[i-1];
                pointsList[i-1] = temporaryPoints;

                GameObject temporaryPlayerStatic = staticPlayerList[i];
                staticPlayerList[i] = staticPlayerList[i-1];
                staticPlayerList[i-1] = temporaryPlayerStatic;

                Text tempText = scoreTextList[i];
                scoreTextList[i] = scoreTextList[i-1];
                scoreTextList[i-1] = tempText;

                string tempString = namesList[i];
                namesList[i] = namesList[i-1];
                namesList[i-1] = tempString;

                int tempInt = rankList[i];
                rankList[i] = rankList[i-1];
                rankList[i-1] = tempInt;
            }
        }
    }

    public void CreatePointLines()
    {
        GameObject lastPointLine = Instantiate(pointLinePrefab, groundParent.transform);
        lastPointLine.transform.position = new Vector2(finishPosition.x - 5, 0);
        lastPointLine.GetComponent<PointLine>().isTheLastOne = true;
    }

    /// <summary>
    /// Gives each place 5 more extra force than the place ahead of it. With six racers the values
    /// are 0, 5, 10, 15, 20 and 25, so the leader gets none and last place gets the most.
    /// </summary>
    public void SetForces()
    {
        float offset = 0;
        for (int i = 0; i < extraForcePerPlayer.Count; i++)
        {
            extraForcePerPlayer[i] = offset;
            offset += 5;
        }
    }

    /// <summary>
    /// Copies each row racer's totalPoints into pointsList and that row's text, keeping them in the
    /// same row order.
    /// </summary>
    public void UpdateScores()
    {
        for (int i = 0; i < scoreTextList.Count; i++)
        {
            pointsList[i] = staticPlayerList[i].GetComponent<PlayerMov>().totalPoints;
            scoreTextList[i].text = pointsList[i].ToString();
        }
    }

    /// <summary>
    /// A stored NoAds value of 1 reloads scene 1 straight away. Otherwise an ad plays first, and
    /// its callback does the reload.
    /// </summary>
    public void Restart()
    {
        int noAdsValue = PlayerPrefs.GetInt("NoAds", 0);
        if(noAdsValue != 1)
        {
            Advertisement.Show(new ShowOptions { resultCallback = AdCallbackhandler });
        }
        else
        {
            SceneManager.LoadScene(1);
        }
    }

    /// <summary>
    /// Every ad result, whether finished, skipped or failed, reloads scene 1, so the player is
    /// never stuck on this scene.
    /// </summary>
    private void AdCallbackhandler(ShowResult result)
    {
         switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                SceneManager.LoadScene(1);
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                SceneManager.LoadScene(1);
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                SceneManager.LoadScene(1);
                break;
        }
    }

    /// <summary>
    /// Reloads scene 1 without an ad.
    /// </summary>
    void RestartCallBackFunc()
    {
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Leaving during the race goes straight to scene 0. After the finish, an ad may come first,
    /// following the same NoAds rule as Restart.
    /// </summary>
    public void GoToHome()
    {
        if(raceHasFinished == true)
        {
            int noAdsValue = PlayerPrefs.GetInt("NoAds", 0);
            if(noAdsValue != 1)
            {
                Advertisement.Show(new ShowOptions { resultCallback = GoToHomeAdCallbackhandler });
            }
            else
            {
                SceneManager.LoadScene(0);
            }
        }
        else
        {
            GoToHomeCallBack();
        }
    }

    /// <summary>
    /// Every ad result loads scene 0.
    /// </summary>
    private void GoToHomeAdCallbackhandler(ShowResult result)
    {
         switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                SceneManager.LoadScene(0);
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                SceneManager.LoadScene(0);
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                SceneManager.LoadScene(0);
                break;
        }
    }

    void GoToHomeCallBack()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The coroutine is started by its name as a string, so the string must match the method name
    /// exactly.
    /// </summary>
    public void HasFinished()
    {
        StartCoroutine("HasFinishedLogic");
    }

    IEnumerator HasFinishedLogic()
    {
        // raceHasFinished is set true before the first yield, so every call after the first does
        // nothing.
        if(raceHasFinished == false)
        {
            HideBanner();
            //for all scenarios
            globals.numberOfRace++;
            PlayerPrefs.SetInt("race", globals.numberOfRace);
            startFinishSound.Play();

            finalFlash.SetActive(true);

            raceHasFinished = true;
            IngameUI.SetActive(false);
            finishGameUI.SetActive(true);
            
            // Shows each racer's place, counted from 1, on both the text mesh and its outline
            // child, and plays their animations.
            for (int i = 0; i < playersList.Count; i++)
            {
                //number of player/1v1 winner
                playersList[i].GetComponent<PlayerMov>().scoreText.SetActive(true);
                playersList[i].GetComponent<PlayerMov>().scoreText.GetComponent<TextMesh>().text = (i+1).ToString();
                playersList[i].GetComponent<PlayerMov>().scoreText.transform.GetChild(0).GetComponent<TextMesh>().text = (i+1).ToString(); //we have to do it 2 times because of the outlint
                playersList[i].GetComponent<PlayerMov>().scoreText.GetComponent<Animation>().Play();
                playersList[i].GetComponent<PlayerMov>().scoreText.transform.GetChild(0).GetComponent<Animation>().Play();
            }
            

            // finalList holds the same List object as playersList, not a copy, so both names see
            // the final order.
            List<GameObject> finalList = playersList;
            // Searches staticPlayerList for the main player. That list is swapped in step with
            // playersList, so the index found is the player's place, and pointsList[i] holds the
            // player's points.
            for (int i = 0; i < finalList.Count; i++)
            {
                if(staticPlayerList[i] == mainPlayer )
                {
                    //if you are hte main player...
                    Time.timeScale = 0.1f;
                    yield return new WaitForSeconds(0.2f);
                    speedUpTime = true;


                    //Focus the camera on the winning player
                    yield return new WaitForSeconds(1.5f);
                    if(globals.oneVsOneModeSelected == true)
                    {
                        oneVsOneManager.OnOffDoubleCamera(false);
                    }

                    Camera.main.GetComponentInParent<CameraMov>().player = null;
                    // GetComponentInParent checks the object itself first, so this is the camera's
                    // own Transform. The camera stops following, snaps to y 1.8 and zooms out by
                    // 1.
                    Camera.main.GetComponentInParent<Transform>().transform.position = new Vector3(Camera.main.GetComponentInParent<Transform>().transform.position.x, 1.8f, -10);
                    Camera.main.orthographicSize += 1;

                    // The place reward is 250 gems for first, 150 for second, 100 for third and 50
                    // otherwise; race points are added on top. Second place with 40 points earns
                    // 190 gems.
                    if(i == 0)
                    {
                        
                        //activate confetti and other stuff
                        hasWonSound.Play();
                        victoryText.SetActive(true);
                        confettiGold.SetActive(true);
                        confettiSilver.SetActive(true);
                        confettiBronze.SetActive(true);
                        confettiGold.GetComponent<ParticleSystem>().Play();
                        confettiSilver.GetComponent<ParticleSystem>().Play();
                        confettiBronze.GetComponent<ParticleSystem>().Play();
                        gems += 250;
                        trophyImage.gameObject.SetActive(true);
                        trophyImage.sprite = trophyGold;

                        //for the gema center
                        int numberOfWins = PlayerPrefs.GetInt("numberOfWins", 0);
                        numberOfWins++;
                        PlayerPrefs.SetInt("numberOfWins", numberOfWins);
                        globals.GetComponent<GameCenter>().PostScoreOnLeaderBoard(numberOfWins, "winners");
                        
                    }
                    else if(i == 1)
                    {
                        confettiSilver.SetActive(true);
                        confettiSilver.GetComponent<ParticleSystem>().Play();
                        gems += 150;
                        trophyImage.gameObject.SetActive(true);
                        trophyImage.sprite = trophySilver;
                    }
                    else if(i == 2)
                    {
                        confettiBronze.SetActive(true);
                        confettiBronze.GetComponent<ParticleSystem>().Play();
                        gems += 100;
                        trophyImage.gameObject.SetActive(true);
                        trophyImage.sprite = trophyBronze;
                    }
                    else
                    {
                        gems += 50;
                    }
                    
                    gems += pointsList[i]; //1 point in the race = 1 gem

                    // Adds this race's gems to the saved gem total; finalDiamondsText shows only
                    // this race's gain.
                    int totalGems = PlayerPrefs.GetInt("gems", 0);
                    totalGems += gems;
                    PlayerPrefs.SetInt("gems", totalGems);
                    finalDiamondsText.text = "+" + gems.ToString();
                }

                
            }
            // Hides every racer and restores its starting size and white sprite, so only the three
            // podium racers reappear below.
            for (int i = 0; i < finalList.Count; i++)
            {
                finalList[i].SetActive(false);
                finalList[i].GetComponent<PlayerMov>().sizeOfPlayer = finalList[i].GetComponent<PlayerMov>().initialSizeOfPlayer;
                finalList[i].GetComponent<PlayerMov>().transform.localScale = finalList[i].GetComponent<PlayerMov>().initialSizeOfPlayer;
                finalList[i].GetComponent<PlayerMov>().whiteSprite.SetActive(false);
            }

            // The podium is placed at the camera's x and keeps its prefab y. The lines below read
            // finalList[0] to finalList[2], so a race needs at least three racers.
            GameObject podium = Instantiate(podiumPrefab);
            podium.transform.localPosition = new Vector2(Camera.main.GetComponentInParent<Transform>().transform.position.x, podium.transform.position.y);

            //activate the player and position it on the podium, it is happpy and jumping
            finalList[0].SetActive(true);
            finalList[0].GetComponent<PlayerMov>().rb.isKinematic = true;
            finalList[0].GetComponent<PlayerMov>().enabled = false;
            finalList[0].transform.position = new Vector2(podium.transform.position.x, 3.2f);
            finalList[0].GetComponent<PlayerMov>().gemsText.SetActive(false);
            finalList[0].GetComponent<PlayerMov>().biggerText.SetActive(false);
            finalList[0].GetComponent<PlayerMov>().scoreText.SetActive(false);
            finalList[0].GetComponent<PlayerMov>().transform.GetChild(4).gameObject.SetActive(false);
            finalList[0].GetComponent<PlayerMov>().transform.GetChild(5).gameObject.SetActive(false);
            finalList[0].GetComponent<PlayerMov>().transform.GetChild(6).gameObject.SetActive(false);

            finalList[1].SetActive(true);
            finalList[1].GetComponent<PlayerMov>().rb.isKinematic = true;
            finalList[1].GetComponent<PlayerMov>().enabled = false;
            finalList[1].transform.position = new Vector2(podium.transform.position.x - 2.252f, 1.95f);
            finalList[1].GetComponent<PlayerMov>().gemsText.SetActive(false);
            finalList[1].GetComponent<PlayerMov>().biggerText.SetActive(false);
            finalList[1].GetComponent<PlayerMov>().scoreText.SetActive(false);
            finalList[1].GetComponent<PlayerMov>().transform.GetChild(4).gameObject.SetActive(false);
            finalList[1].GetComponent<PlayerMov>().transform.GetChild(5).gameObject.SetActive(false);
            finalList[1].GetComponent<PlayerMov>().transform.GetChild(6).gameObject.SetActive(false);

            finalList[2].SetActive(true);
            finalList[2].GetComponent<PlayerMov>().rb.isKinematic = true;
            finalList[2].GetComponent<PlayerMov>().enabled = false;
            finalList[2].transform.position = new Vector2(podium.transform.position.x + 2.252f, 1.1f);
            finalList[2].GetComponent<PlayerMov>().gemsText.SetActive(false);
            finalList[2].GetComponent<PlayerMov>().biggerText.SetActive(false);
            finalList[2].GetComponent<PlayerMov>().scoreText.SetActive(false);
            finalList[2].GetComponent<PlayerMov>().transform.GetChild(4).gameObject.SetActive(false);
            finalList[2].GetComponent<PlayerMov>().transform.GetChild(5).gameObject.SetActive(false);
            finalList[2].GetComponent<PlayerMov>().transform.GetChild(6).gameObject.SetActive(false);

            //now making the players happy
            finalList[0].GetComponent<PlayerMov>().PlayerIsHappy(12);
            finalList[1].GetComponent<PlayerMov>().PlayerIsHappy(12);
            finalList[2].GetComponent<PlayerMov>().PlayerIsHappy(12);

            // Third place reuses the second-place clip at 0.7 speed.
            finalList[0].transform.GetChild(0).GetComponent<Animation>().Play("Position_First");
            finalList[1].transform.GetChild(0).GetComponent<Animation>().Play("Position_Second");
            finalList[2].transform.GetChild(0).GetComponent<Animation>().Play("Position_Second");
            finalList[2].transform.GetChild(0).GetComponent<Animation>().GetComponent<Animation>()["Position_Second"].speed = 0.7f;

            //attribute the first, secind and third name to the podium
            podium.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = finalList[0].GetComponent<PlayerMov>().nameOfPlayer;
            podium.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = finalList[1].GetComponent<PlayerMov>().nameOfPlayer;
            podium.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = finalList[2].GetComponent<PlayerMov>().nameOfPlayer;
            podium.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
            podium.transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
            podium.transform.GetChild(2).GetChild(2).gameObject.SetActive(false);

            // Draws the rank bar from the saved total before this race. The total then grows by
            // this race's gems, rankBefore and rankAfter are taken on either side of that sum, and
            // UpdatePointsLogic counts the bar up from the old total.
            int totalPoints = PlayerPrefs.GetInt("points", 0);
            FindRankInfinite(totalPoints);
            levelNumberText.gameObject.SetActive(true);
            rankImage.gameObject.SetActive(false);

            //store the number of points now, or calculate the level of the guy
            int totalPointsBeforeSum = totalPoints;

            rankBefore = CheckIfPlayerHasNewRank(totalPointsBeforeSum);
            totalPoints += gems;
            rankAfter = CheckIfPlayerHasNewRank(totalPoints);
            PlayerPrefs.SetInt("points", totalPoints);
            UpdatePointsOnRankPanel(gems, totalPointsBeforeSum);
            globals.GetComponent<GameCenter>().PostScoreOnLeaderBoard(totalPoints, "globalscoreboard");

            HideBanner();
            HideBanner();

            // After a 0.6-second pause, callbackFunc opens the after-game UI.
            yield return new WaitForSeconds(0.6f);
            callbackFunc();
        }
    }

    /// <summary>
    /// Shows the after-game UI and scoreboard and plays the end sound.
    /// </summary>
    public void callbackFunc()
    {
        aftergameUI.SetActive(true);
        scoreboardParent.SetActive(true);
        finishedGameSound.Play();
    }

    /// <summary>
    /// Rolls 1 to 100 and picks a flag and a name list for a bot. Rolls under 10 (9%) give "Racer"
    /// plus a number from 1 to 999 with a random flag. The highest band, 70 to 100, covers 31% and
    /// uses flag 0. Fixed flag indices up to 10 are used, so flagsList needs at least 11 entries,
    /// and the Names component must sit on this same GameObject.
    /// </summary>
    public string SelectRandomName(int number, GameObject aPlayer)
    {
        int randomNumber = UnityEngine.Random.Range(1, 101);
        if(randomNumber < 10)   //randomys names
        {
            int randomFlag = UnityEngine.Random.Range(0, flagsList.Count);
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[randomFlag];

            int randomNameIndex = UnityEngine.Random.Range(1, 1000);
            return "Racer" + randomNameIndex.ToString();
        }
        else if(randomNumber < 13)   //spanish names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[7];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().spanishNames.Length);
            return GetComponent<Names>().spanishNames[randomNameIndex];
        }
        else if(randomNumber < 16)  //usa names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[6];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        else if(randomNumber < 19)   //greek names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[8];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().spanishNames.Length);
            return GetComponent<Names>().spanishNames[randomNameIndex];
        }
        else if(randomNumber < 22)  //japan names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[10];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        else if(randomNumber < 25)   //italy names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[9];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        
        else if(randomNumber < 30)  //french names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[5];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        else if(randomNumber < 40)  //germany names
        {   
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[4];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        else if(randomNumber < 50)  //china names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[3];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().chineseNames.Length);
            return GetComponent<Names>().chineseNames[randomNameIndex];
        }
        else if(randomNumber < 60)  //japan names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[2];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().japaneseNames2.Length);
            return GetComponent<Names>().japaneseNames2[randomNameIndex];
        }
        else if(randomNumber < 70)  //us names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[1];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        else   //uk names
        {
            aPlayer.GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = flagsList[0];
            int randomNameIndex = UnityEngine.Random.Range(0, GetComponent<Names>().names.Length);
            return GetComponent<Names>().names[randomNameIndex];
        }
        
    }

    /// <summary>
    /// Counts levels from a points total. rankNumbers holds the points each step costs, and past
    /// the table every further level costs the last step. With [100, 200, 300] and 350 points, the
    /// steps leave level 3. With 1000 points the table gives level 4 (600 spent), then the loop
    /// adds one more for level 5. The locals hide the fields, so the rank panel's state is left as
    /// it was.
    /// </summary>
    public int CheckIfPlayerHasNewRank(int numberOfPoints)
    {
        int level = 1;
        int differenceInLevels = 0;
        int pointsLeft = numberOfPoints;

        //goes from 1 to 12
        for (int i = 0; i < globals.rankNumbers.Count; i++)
        {
            if(pointsLeft - differenceInLevels >= globals.rankNumbers[i])
            {
                level++;
                differenceInLevels += globals.rankNumbers[i];
            }
            //if the pointss are below the rank's limit
            else
            {
                return level;
            }
        }

        //beyong 12 the levels increase slower
        while(pointsLeft - differenceInLevels >= globals.rankNumbers[globals.rankNumbers.Count - 1])
        {
            level++;
            differenceInLevels += globals.rankNumbers[globals.rankNumbers.Count - 1];
        }

        return level;
    }

    /// <summary>
    /// Attaches a random cheer as a child of the racer, offset 2 units ahead and 0.6 up, with the
    /// camera's local rotation, and plays its animation.
    /// </summary>
    public void CreateEncourageMessage(GameObject player)
    {
        if(raceHasFinished == false)
        {
            GameObject oneEncourageText = Instantiate(encourageTextPrefab, player.transform);
            oneEncourageText.transform.localPosition = new Vector2(2, 0.6f);
            oneEncourageText.transform.localRotation = Camera.main.transform.localRotation;
            oneEncourageText.transform.localScale = new Vector3(1, 1, 1);
            string[] words = {"Good!", "Nice!", "Leader!", "Perfect", "Unstoppable!", "First!", "Beast!"};
            int randomInt = UnityEngine.Random.Range(0, words.Length);
            oneEncourageText.GetComponentInChildren<TextMesh>().text = words[randomInt];
            oneEncourageText.transform.GetChild(0).GetComponent<Animation>().Play();
        }
    }

    /// <summary>
    /// Wraps the counting coroutine so it can be started with its arguments.
    /// </summary>
    void UpdatePointsOnRankPanel(int pointsInTheMatch, int totalPoints)
    {
        IEnumerator coroutine = UpdatePointsLogic(pointsInTheMatch, totalPoints);
        StartCoroutine(coroutine);
    }


    /// <summary>
    /// Shows the gain, waits 3 seconds, then moves one point per frame from the gain into the
    /// total; WaitForSeconds(0) still yields one frame. A gain of 250 therefore takes 250 frames.
    /// The text and bar show progress inside the current level as (total - differenceInLevels) /
    /// currentRankNumber.
    /// </summary>
    IEnumerator UpdatePointsLogic(int pointsInTheMatch, int totalPoints)
    {    
        finalDiamondsText.text = pointsInTheMatch.ToString();
        yield return new WaitForSeconds(3);

        while(pointsInTheMatch > 0)
        {
            yield return new WaitForSeconds(0);
            pointsInTheMatch --;
            totalPoints ++;
            globalRankPointsText.text = (totalPoints - differenceInLevels) + " / " + currentRankNumber;
            rankProgressBarImage.fillAmount = (float)(totalPoints - differenceInLevels)/currentRankNumber;
            // When the running total reaches currentRankNumber, FindRankInfinite works out the
            // level again from the full total. With a first step of 100, a total of 95 and a gain
            // of 10, this happens at 100, and the bar restarts against the next step.
            if(totalPoints >= currentRankNumber)
            {
                FindRankInfinite(totalPoints);
            }
        }

        yield return new WaitForSeconds(0.01f);
        // Opens the new-rank panel only when the level rose. Levels beyond the image list show the
        // last image for both "before" and "after". Saving the level into globals makes the next
        // race's CreatePlayers use it.
        if(rankAfter > rankBefore)
        {
            Debug.Log("New rank!");
            if(rankAfter <= globals.rankImages.Count - 1)
            {
                rankImageBefore.sprite = globals.rankImages[rankBefore - 1];
                rankImageAfter.sprite = globals.rankImages[rankAfter - 1];
            }
            else
            {
                rankImageBefore.sprite = globals.rankImages[globals.rankImages.Count - 1];
                rankImageAfter.sprite = globals.rankImages[globals.rankImages.Count - 1];
            }
            newRankPanel.SetActive(true);
            globals.levelOfPlayer = rankAfter;
        }
       
    }

    /// <summary>
    /// Walks the same step table as CheckIfPlayerHasNewRank, but fills the rank-panel fields and UI
    /// at the first step not yet met. From level 13 on, it shows the raw total and hides both bars,
    /// so rankImages needs at least 13 entries.
    /// </summary>
    public void FindRank(int points)
    {
        level = 1;
        differenceInLevels = 0;

        //goes from 1 to 12
        for (int i = 0; i < globals.rankNumbers.Count; i++)
        {
            if(points - differenceInLevels >= globals.rankNumbers[i])
            {
                level++;
                differenceInLevels += globals.rankNumbers[i];
            }
            //if the pointss are below the rank's limit
            else
            {
                rankProgressBarImage.fillAmount = (float)(points - differenceInLevels) / globals.rankNumbers[i];
                globalRankPointsText.text = (points - differenceInLevels).ToString() + " / " + globals.rankNumbers[i].ToString();
                rankImage.sprite = globals.rankImages[i];
                levelText.text = "Class " + (i+1).ToString();
                currentRankNumber = globals.rankNumbers[i];
                break;
            }
        }

        if(level >= 13)
        {
            globalRankPointsText.text = points.ToString();
            rankImage.sprite = globals.rankImages[12];
            barImage.gameObject.SetActive(false);
            rankProgressBarImage.gameObject.SetActive(false);
        }
    }

     /// <summary>
     /// Like FindRank, but past the table it keeps adding levels at the last step's cost instead of
     /// stopping. With [100, 200, 300] and 1000 points it reaches level 5 with 900 spent, then
     /// shows "100 / 300", a bar one third full, and "Level 5". The image index is capped at 12.
     /// </summary>
     void FindRankInfinite(int points)
    {
        level = 1;
        differenceInLevels = 0;

        //goes from 1 to 12
        for (int i = 0; i < globals.rankNumbers.Count; i++)
        {
            if(points - differenceInLevels >= globals.rankNumbers[i])
            {
                level++;
                differenceInLevels += globals.rankNumbers[i];
            }
            //if the pointss are below the rank's limit
            else
            {
                rankProgressBarImage.fillAmount = (float)(points - differenceInLevels) / globals.rankNumbers[i];
                globalRankPointsText.text = (points - differenceInLevels).ToString() + " / " + globals.rankNumbers[i].ToString();
                rankImage.sprite = globals.rankImages[i];
                levelNumberText.text = "Level " + (i+1).ToString();
                currentRankNumber = globals.rankNumbers[i];
                break;
            }
        }

        while(points - differenceInLevels >= globals.rankNumbers[globals.rankNumbers.Count - 1])
        {
            level++;
            differenceInLevels += globals.rankNumbers[globals.rankNumbers.Count - 1];
        }
        // Past the table the bar is drawn here, also when less than one more level is left.
        if(level > globals.rankNumbers.Count)
        {
            rankProgressBarImage.fillAmount = (float)(points - differenceInLevels) / globals.rankNumbers[globals.rankNumbers.Count - 1];
            globalRankPointsText.text = (points - differenceInLevels).ToString() + " / " + globals.rankNumbers[globals.rankNumbers.Count - 1].ToString();
            if(level < 13)
            {
                rankImage.sprite = globals.rankImages[level - 1];
            }
            else
            {
                rankImage.sprite = globals.rankImages[13 - 1];
            }
            levelNumberText.text = "Level " + level.ToString();

        }
    }

    /// <summary>
    /// In one-versus-one mode, the player and bot counts are set before CreatePlayersNow reads
    /// them. The split cameras are switched on only after the racers exist.
    /// </summary>
    public void StartTheRace()
    {
        if(globals.oneVsOneModeSelected == true)
        {
            oneVsOneManager.SetNumberOfPlayersAndBots();
            oneVsOneManager.LinkCorrectUIElements();
        }

        CreatePlayersNow();

        if(globals.oneVsOneModeSelected == true)
        {
            oneVsOneManager.OnOffDoubleCamera(true);
            oneVsOneManager.SavePreferences();
            oneVsOneManager.DeactivateMountains();
        }
        
        // Update starts the countdown only once this is true.
        startCountdown = true;

        IngameUI.SetActive(true);
        aftergameUI.SetActive(false);
        finishGameUI.SetActive(false);
        scoreboardUI.SetActive(true);
        preGameUI.SetActive(false);
        characterSelectionPanel.SetActive(false);

        ShowHideThePlayers(true);
    }

    /// <summary>
    /// Plays the rewarded video; HandleShowResult starts the race whatever the result.
    /// </summary>
    public void StartTheRaceWithBoost()
    {
        ShowOptions options = new ShowOptions
        {
            resultCallback = HandleShowResult
        };

        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// Only a finished ad grants the starting boost; a skipped or failed ad still starts the race,
    /// without a boost.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                mainPlayerHasinitialBoost = true;
                StartTheRace();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                StartTheRace();
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                StartTheRace();
                break;
        }
    }

    /// <summary>
    /// The same rule for a yes/no reward result: true adds the boost, and both paths start the
    /// race.
    /// </summary>
    public void MyRewardedVideoBoostCallback(bool isTrue)
    {
        if(isTrue)
        {   
            Debug.Log("Boost!");
            mainPlayerHasinitialBoost = true;
            StartTheRace();
        }
        else
        {
            StartTheRace();
        }
    }

    /// <summary>
    /// Applies the starting boost to each racer flagged with hasStartingBoost, called in the frame
    /// the bodies are released.
    /// </summary>
    void CheckForBoost()
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            if(playersList[i].GetComponent<PlayerMov>().hasStartingBoost == true)
            {
                playersList[i].GetComponent<PlayerMov>().AddTheBoost(180, 60, true);
            }
        }
    }

    /// <summary>
    /// Each call with true spawns a new reflection for every racer. TestApp flags can hide the
    /// reflection sprite, with one flag for humans and another for bots.
    /// </summary>
    public void ShowHideThePlayers(bool active)
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            if(active == true)
            {
                playersList[i].SetActive(true);
                GameObject oneReflection = Instantiate(reflectionPrefab);
                oneReflection.GetComponent<Reflection>().player = playersList[i].GetComponent<PlayerMov>();
                if(playersList[i].GetComponent<PlayerMov>().isControledByHuman == true)
                {
                    if(testApp.playerSpriteIsOn == false)
                    {
                        oneReflection.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                    }
                }
                else 
                {
                    if(testApp.botSpritesAreOn == false)
                    {
                        oneReflection.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                    }
                }
                
            }
            else
            {
                playersList[i].SetActive(false);
            }
        }
    }

    void ShowBannerAd()
    {
    }

    void HideBanner()
    {
    }

    /// <summary>
    /// After 0.6 seconds, looks for skins whose cost equals the current win count exactly and whose
    /// saved value, keyed by the skin's reference number, is still 0. Each match gets the unlock
    /// panel with a greyed, mirrored copy of its shop image. Because of the exact match, a skin's
    /// unlock is shown only on the race where the win count hits its cost.
    /// </summary>
    IEnumerator CheckIfANewSkinOrMapHasBeenUnlocked()
    {
        yield return new WaitForSeconds(0.6f);
        int numberOfWins = PlayerPrefs.GetInt("numberOfWins", 0);

        //find if a new skin must be unlocked
        for (int i = 0; i < globals.actualSkinList.Count; i++)
        {
            if(globals.actualSkinList[i].GetComponent<SkinInfo>().costOfSkin == numberOfWins)
            {
                int skinWins = PlayerPrefs.GetInt(globals.actualSkinList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 0);

                if(skinWins == 0) // skin has been unlocked
                {
                    unlockSkinSound.Play();
                    newSkinUnlockedText.gameObject.SetActive(true);
                    newMapUnlockedText.gameObject.SetActive(false);
                    newSkinUnlockedPanel.SetActive(true);
                    GameObject newSkinImage = Instantiate(globals.actualSkinList[i].GetComponent<SkinInfo>().shopImageSlot, newSkinUnlockedShopImageParent.transform);
                    newSkinImage.GetComponent<Button>().enabled = false;
                    newSkinImage.transform.GetChild(0).gameObject.SetActive(false);
                    newSkinImage.GetComponent<Image>().color = new Color(0, 0, 0, 0.2f);
                    newSkinImage.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }

    }

    /// <summary>
    /// Sets the bot count for later races to a random 3 to 7; the integer Range excludes 8.
    /// </summary>
    void ChangeTheNumberOfBots()
    {
        int randomNumber = UnityEngine.Random.Range(3, 8);
        globals.numberOfBots = randomNumber;
    }
   
}
