/*
 * Opens a test panel for changing game parameters while the game runs. Holding the mouse for five
 * seconds after pressing play, shop, options or restore purchases opens testPanel, and the GoTo
 * methods show one settings group at a time. CloseButton copies the panel's inputs and toggles
 * into the public fields, saves points and the map choice, and reloads scene 0. ResetButton clears
 * saved progress keys and reloads scene 0. The Globals component must sit on the same GameObject,
 * since map selection, unlocking and the turkey flag go through GetComponent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TestApp : MonoBehaviour
{
    /// <summary>
    /// When false, Update ignores input, so within this class the panel can then open only through
    /// OpenTestApp.
    /// </summary>
    public bool isTestAppAvailable = true;

    public GameObject testPanel;
    public GameObject restorePurchasesButton;
    public GameObject shopButton;
    public GameObject optionsButton;
    public GameObject playButton;

    /// <summary>
    /// countingUp starts when a press lands on one of the four menu buttons; timer accumulates the
    /// held seconds and drops to 0 on any release.
    /// </summary>
    private bool countingUp;
    private float timer;

    public GameObject backgroundGroup;
    public GameObject noUIGroup;
    public GameObject progressionGroup;
    public GameObject characterGroup;
    public GameObject cameraGroup;
    public GameObject othersGroup;
    public GameObject mapSelectionGroup;

    //Background group parameters
    public InputField homeBGColorInput;
    public InputField ingameBGColorTopInput;
    public InputField ingameBGColorBottomInput;

    //No UI group parameters
    public Toggle showLeaderboardToggle;
    public Toggle showProgressBarToggle;
    public Toggle showHomeButtonToggle;

    //Progression group parameters
    public InputField playerPointsInput;
    public Button resetButton;

    //Character group parameters
    public Toggle showPlayerSpriteToggle;
    public Toggle showBotSpriteToggle;

    //Camera group parameters
    public InputField xPositionOffsetInput;
    public InputField yPositionOffsetInput;
    public InputField startCameraZoomInput;

    //Others group parameters
    public Toggle newBannerTopLeftToggle;
    public Toggle newCheckpointsToggle;
    public Toggle infiniteLevelsToggle;
    public Toggle fivePlayersToggle;
    public Toggle negativeAnglePartsToggle;
    public Toggle improvedHomeBGToggle;
    public Toggle floorAestheticsToggle;
    public Toggle UnlockAllMapsAndSkinsToggle;
    public Toggle icyMapToggle;
    public Toggle meadowMapToggle;
    public Toggle desertMapToggle;
    public Toggle rainbowRideToggle;
    public Toggle happyGlassToggle;

    //Store all data paraemters

    public string homeBGColor;
    public string ingameBGColorTop;
    public string ingameBGColorBottom;

    public bool leaderBoardIsOn;
    public bool progressBarIsOn;
    public bool homeButtonIsOn;

    public bool playerSpriteIsOn;
    public bool botSpritesAreOn;

    public float xPositionOffset;
    public float yPositionOffset;
    public float zoom;

    public bool newBannerTopLeft;
    public bool newChecpoints;
    public bool infiniteLevels;
    public bool fivePlayers;
    public bool negativeAngleParts;
    public bool improvedHomeBG;
    public bool floorAesthetics;
    public bool unlockAllMapsAndSkins;

    public GameObject homeTestBG;

    private int referenceNumberOfSkinSelected;

    // Start is called before the first frame update
    void Start()
    {
        GetInitialData();
    }

    // Update is called once per frame
    void Update()
    {

        if (isTestAppAvailable)
        {
            if (Input.GetMouseButtonDown(0))
            {
                //check if the button was pressed and count up
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    if (EventSystem.current.currentSelectedGameObject == restorePurchasesButton ||
                       EventSystem.current.currentSelectedGameObject == shopButton ||
                       EventSystem.current.currentSelectedGameObject == optionsButton ||
                       EventSystem.current.currentSelectedGameObject == playButton)
                    {
                        countingUp = true;
                    }
                }
            }
            // Releasing the mouse anywhere resets the hold, so the five seconds must be
            // continuous.
            if (Input.GetMouseButtonUp(0))
            {
                timer = 0;
                countingUp = false;
            }

            // This check runs before the frame's time is added, so the panel opens on the frame
            // after the timer passes 5 seconds. The reset then stops it counting on.
            if (timer >= 5f && testPanel.activeSelf == false)
            {
                testPanel.SetActive(true);
                timer = 0;
                countingUp = false;
            }
            if (countingUp)
            {
                timer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Parameters are applied before the reload. If a camera field fails to parse, the exception
    /// stops the method here and the scene is not reloaded.
    /// </summary>
    public void CloseButton()
    {
        testPanel.SetActive(false);
        UpdateGameWithParameters();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Each GoTo method activates its own group and deactivates the other six, so exactly one group
    /// shows.
    /// </summary>
    public void GoToBackgroundGroup()
    {
        backgroundGroup.SetActive(true);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToNoUIGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(true);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToProgressionGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(true);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToCharacterGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(true);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToCameraGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(true);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToOthersGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(true);
        mapSelectionGroup.SetActive(false);
    }

    public void GoToMapSelectionGroup()
    {
        backgroundGroup.SetActive(false);
        noUIGroup.SetActive(false);
        progressionGroup.SetActive(false);
        characterGroup.SetActive(false);
        cameraGroup.SetActive(false);
        othersGroup.SetActive(false);
        mapSelectionGroup.SetActive(true);
    }

    public void UpdateGameWithParameters()
    {
        //Background group
        if(homeBGColorInput.text != null)
        {
            homeBGColor = homeBGColorInput.text;
            // homeTestBG is only ever switched on here, and only for a non-empty home color. An
            // empty field stores the empty string and leaves the object as it was.
            if(homeBGColorInput.text != string.Empty)
            {
                homeTestBG.SetActive(true);
            }
        }

        if (ingameBGColorTopInput.text != null)
        {
            ingameBGColorTop = ingameBGColorTopInput.text;
        }

        if (ingameBGColorBottomInput.text != null)
        {
            ingameBGColorBottom = ingameBGColorBottomInput.text;
        }

        //No UI Group
        leaderBoardIsOn = showLeaderboardToggle.isOn;
        progressBarIsOn = showProgressBarToggle.isOn;
        homeButtonIsOn = showHomeButtonToggle.isOn;

        //Character group
        playerSpriteIsOn = showPlayerSpriteToggle.isOn;
        botSpritesAreOn = showBotSpriteToggle.isOn;

        //Camera Group
        if (xPositionOffsetInput.text != null)
        {
            // The fields take a dot for decimals, as GetInitialData pre-fills them, whatever the
            // device's culture. float.Parse throws on empty or non-numeric text.
            xPositionOffset = float.Parse(xPositionOffsetInput.text, System.Globalization.CultureInfo.InvariantCulture);
        }

        if (yPositionOffsetInput.text != null)
        {
            yPositionOffset = float.Parse(yPositionOffsetInput.text, System.Globalization.CultureInfo.InvariantCulture);
        }

        // Zoom is parsed with no check, so clearing this field makes float.Parse throw, and none
        // of the settings below are applied.
        zoom = float.Parse(startCameraZoomInput.text, System.Globalization.CultureInfo.InvariantCulture);

        //Others group
        newBannerTopLeft = newBannerTopLeftToggle.isOn;
        newChecpoints = newCheckpointsToggle.isOn;
        infiniteLevels = infiniteLevelsToggle.isOn;
        fivePlayers = fivePlayersToggle.isOn;
        improvedHomeBG = improvedHomeBGToggle.isOn;
        negativeAngleParts = negativeAnglePartsToggle.isOn;
        floorAesthetics = floorAestheticsToggle.isOn;
        unlockAllMapsAndSkins = UnlockAllMapsAndSkinsToggle.isOn;
        // Unlocking happens only while the toggle is on; turning it off relocks nothing here.
        if (unlockAllMapsAndSkins)
        {
            GetComponent<Globals>().UnlockAllSkinsAndMaps();
        }

        //Progression group
        // An empty or non-numeric field keeps the saved points.
        if (int.TryParse(playerPointsInput.text, out int points))
        {
            PlayerPrefs.SetInt("points", points);
        }

        //MapSelection group
        for (int iter = 0; iter < GetComponent<Globals>().isMapSelected.Count; iter++)
        {
            GetComponent<Globals>().isMapSelected[iter] = false;
        }
        
        // The first toggle that is on wins, in this order: icy, meadow, desert, rainbow ride,
        // happy glass. The indices follow the terrain numbering (0 ice, 1 desert, 2 meadow, 3
        // rainbow, 4 happy glass), and with no toggle on, icy is chosen.
        if (icyMapToggle.isOn)
        {
            GetComponent<Globals>().isMapSelected[0] = true;
        }
        else if (meadowMapToggle.isOn)
        {
            GetComponent<Globals>().isMapSelected[2] = true;
        }
        else if (desertMapToggle.isOn)
        {
            GetComponent<Globals>().isMapSelected[1] = true;
        }
        else if (rainbowRideToggle.isOn)
        {
            GetComponent<Globals>().isMapSelected[3] = true;
        }
        else if (happyGlassToggle.isOn)
        {
            GetComponent<Globals>().isMapSelected[4] = true;
        }
        else
        {
            GetComponent<Globals>().isMapSelected[0] = true;
        }
    }

    private void GetInitialData()
    {
        // The default zoom depends on the aspect ratio: 16:9 (1.78) gives 7, 16:10 (1.6) gives
        // 7.7, 3:2 (1.5) gives 8, and 4:3 (1.33) falls through to 10. The text and the field are
        // set together, so closing without edits keeps the same zoom.
        if (Camera.main.aspect >= 1.7f)
        {
            startCameraZoomInput.text = "7";
            zoom = 7f;
        }
        else if (Camera.main.aspect >= 1.6f)
        {
            startCameraZoomInput.text = "7.7";
            zoom = 7.7f;
        }
        else if (Camera.main.aspect >= 1.5f)
        {
            startCameraZoomInput.text = "8";
            zoom = 8f;
        }
        else
        {
            startCameraZoomInput.text = "10";
            zoom = 10f;
        }

        // Shows the saved points, defaulting to 0, so closing without edits writes the same value
        // back.
        playerPointsInput.text = PlayerPrefs.GetInt("points", 0).ToString();
        // Offsets start as "0.0", which the invariant-culture parse reads as 0.
        xPositionOffsetInput.text = "0.0";
        yPositionOffsetInput.text = "0.0";
    }

    /// <summary>
    /// Zeroes the saved progress keys and the turkey choice, then reloads scene 0; unlike
    /// CloseButton, it applies none of the panel's other settings.
    /// </summary>
    public void ResetButton()
    {
        //Reset all values
        PlayerPrefs.SetInt("points", 0);
        PlayerPrefs.SetInt("gems", 0);
        PlayerPrefs.SetInt("numberOfWins", 0);
        PlayerPrefs.SetInt("firstRace", 0);
        PlayerPrefs.SetInt("2", 0);
        GetComponent<Globals>().isTurkeyChosen = false;
        PlayerPrefs.SetInt("turkeyChosen", 0);

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Opens the panel directly, without the five-second hold or the isTestAppAvailable check.
    /// </summary>
    public void OpenTestApp()
    {
        testPanel.SetActive(true);
    }
}
