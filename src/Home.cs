/*
 * Runs the home menu. Start finds the persistent Globals and the TestApp, hands TestApp this
 * scene's test background and shop buttons, and restores the name, gems, sound and vibration state
 * from PlayerPrefs. It then shows the level panel filled by FindInfiniteRank and shares that
 * points list with Globals as the rank thresholds. The play and shop buttons save the typed name
 * and copy it and the computed level into Globals before loading scene 1 or 2; Globals is kept
 * across loads, so the values carry over. The other methods are button handlers that flip a saved
 * 0/1 setting and update its icon, or animate the options panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Home : MonoBehaviour
{
    public GameObject soonText;
    public string playerName;
    public InputField inputField;

    private Globals globals;

    public AudioSource buttonSound;

    public Text gemText;

    public int level;
    
    public List<int> pointsRequiredForLevel;

    public List<int> infinitePointsList;

    //STANDARD
    public Image progressLineFill;
    public Image progressLineBG;

    public Text levelText;
    public Image rankImage;
    public Text pointsText;
    
    //NEW
    public Image progressLineFillNew;
    public Image progressLineBGNew;

    public Text levelTextNew;
    public Image rankImageNew;
    public Text pointsTextNew;

    public GameObject rankPanelStandard;
    public GameObject rankPanelNew;

    public Image volumeOn;
    public Image volumeOff;
    
    private TestApp testApp;

    public GameObject restorePurchases;
    public GameObject shopButton;

    public GameObject TestBG;

    public GameObject vibrationButton;

    public GameObject optionsButton;

    private bool open;

    public GameObject gemImage;

    public GameObject normalBG;
    public GameObject newBG;

    private void Start()
    {      
        globals = Object.FindObjectOfType<Globals>();

        testApp = Object.FindObjectOfType<TestApp>();

        testApp.homeTestBG = TestBG;
        testApp.restorePurchasesButton = restorePurchases;
        testApp.shopButton = shopButton;

        soonText.SetActive(false);

        playerName = PlayerPrefs.GetString("name", string.Empty);
        // With no saved name a random one fills the field; it is saved only once play or shop is
        // pressed.
        if (playerName == string.Empty)
        {
            GetRandomName();
        }

        inputField.text = playerName;

        int gem = PlayerPrefs.GetInt("gems", 0);

        gemText.text = gem.ToString();

        int soundInt = PlayerPrefs.GetInt("volume", 0);

        // A saved volume of 0 means sound on and 1 means the audio listener is paused; any other
        // value leaves the icons as set in the scene.
        if (soundInt == 0)
        {
            AudioListener.pause = false;
            volumeOn.gameObject.SetActive(true);
            volumeOff.gameObject.SetActive(false);
        }
        else if (soundInt == 1)
        {
            AudioListener.pause = true;
            volumeOn.gameObject.SetActive(false);
            volumeOff.gameObject.SetActive(true);
        }

        testApp.testPanel.SetActive(false);

        // A non-empty string is parsed as an HTML colour and tints the test background.
        if (testApp.homeBGColor == string.Empty)
        {
            testApp.homeTestBG.SetActive(false);
            Debug.Log("Off");
        }
        else
        {
            Debug.Log("On");
            testApp.homeTestBG.SetActive(true);
            Color homeBGColor = new Color();
            ColorUtility.TryParseHtmlString(testApp.homeBGColor, out homeBGColor);
            testApp.homeTestBG.GetComponent<Image>().color = homeBGColor;
        }

        int vibrationValue = PlayerPrefs.GetInt("vibration", 0);

        // A saved vibration of 1 draws the button at 40% alpha and anything else at full alpha,
        // keeping its RGB.
        if (vibrationValue == 1)
        {
            vibrationButton.GetComponent<Image>().color = new Color(vibrationButton.GetComponent<Image>().color.r,
                vibrationButton.GetComponent<Image>().color.g, vibrationButton.GetComponent<Image>().color.b, 0.4f);
        }
        else
        {
            vibrationButton.GetComponent<Image>().color = new Color(vibrationButton.GetComponent<Image>().color.r,
                vibrationButton.GetComponent<Image>().color.g, vibrationButton.GetComponent<Image>().color.b, 1f);
        }
        
        // The clip starts set to reverse speed; while idle, OpenCloseOptions sets time and speed
        // itself before each play.
        optionsButton.GetComponent<Animation>()["OpenCloseOptions"].speed = -1f;

        rankPanelNew.SetActive(true);
        rankPanelStandard.SetActive(false);
        FindInfiniteRank();
        // Globals now refers to the same list object, not a copy.
        globals.rankNumbers = infinitePointsList;

        newBG.SetActive(false);
        normalBG.SetActive(true);
    }

    private void Update()
    {
    }

    public void GoToPlay()
    {
        buttonSound.Play();

        PlayerPrefs.SetString("name", inputField.text);
        globals.nameOfPlayer = inputField.text;
        // level is the value left by FindInfiniteRank in Start.
        globals.levelOfPlayer = level;

        SceneManager.LoadScene(1);
    }

    public void OpenShop()
    {
        buttonSound.Play();

        PlayerPrefs.SetString("name", inputField.text);
        globals.nameOfPlayer = inputField.text;
        globals.levelOfPlayer = level;

        SceneManager.LoadScene(2);
    }

    public void GetRandomName()
    {
        // The int overload's upper bound is exclusive, giving Racer1 to Racer999.
        int random = Random.Range(1, 1000);
        playerName = "Racer" + random.ToString();
    }

    /// <summary>
    /// Walks the per-class point costs, paying each in turn out of the saved points; the first cost
    /// that cannot be paid sets the bar, text, icon and class label. Example: costs 100 and 200
    /// with 250 points give level 2, a fill of 0.75, the text 150 / 200 and Class 2. From level 13
    /// the display shows the raw total with the thirteenth icon and hides the bar.
    /// </summary>
    public void FindRank()
    {
        level = 1;
        int pointsOfPast = 0;

        int playerPoints = PlayerPrefs.GetInt("points", 0);

        Debug.Log("Player points: " + playerPoints.ToString());

        for (int i = 0; i < pointsRequiredForLevel.Count; i++)
        {
            if (playerPoints - pointsOfPast >= pointsRequiredForLevel[i])
            {
                level += 1;
                pointsOfPast += pointsRequiredForLevel[i];
            }
            else
            {
                progressLineFill.fillAmount = (playerPoints - pointsOfPast) / (float) pointsRequiredForLevel[i];
                pointsText.text = (playerPoints - pointsOfPast).ToString() + " / " +
                                  pointsRequiredForLevel[i].ToString();
                rankImage.sprite = globals.rankImages[i];
                levelText.text = "Class " + (i + 1).ToString();

                break;
            }
        }

        if (level >= 13)
        {
            levelText.text = "Class " + level.ToString();

            pointsText.text = playerPoints.ToString();

            rankImage.sprite = globals.rankImages[12];
            progressLineBG.gameObject.SetActive(false);
            progressLineFill.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works like FindRank, but once the list is used up every further level costs the last entry,
    /// so levels never run out. The list needs at least one entry, and rankImages needs an entry
    /// for each index reached, up to 12.
    /// </summary>
    public void FindInfiniteRank()
    {
        level = 1;
        int pointsOfPast = 0;

        int playerPoints = PlayerPrefs.GetInt("points", 0);

        Debug.Log("Player points: " + playerPoints.ToString());

        for (int i = 0; i < infinitePointsList.Count; i++)
        {
            if (playerPoints - pointsOfPast >= infinitePointsList[i])
            {
                level += 1;
                pointsOfPast += infinitePointsList[i];
            }
            else
            {
                progressLineFillNew.fillAmount =
                    (playerPoints - pointsOfPast) / (float) infinitePointsList[i];
                pointsTextNew.text = (playerPoints - pointsOfPast).ToString() + " / " +
                                     infinitePointsList[i].ToString();
                rankImageNew.sprite = globals.rankImages[i];
                levelTextNew.text = "Level " + (i + 1).ToString();

                break;
            }
        }

        // Example: costs 100 and 200 with 750 points pass both entries (level 3, 300 spent), then
        // this loop spends 200 twice more, ending at level 5 with 50 left, so the block below
        // shows 50 / 200, rankImages[4] and Level 5.
        while (playerPoints - pointsOfPast >= infinitePointsList[infinitePointsList.Count - 1])
        {
            level += 1;
            pointsOfPast += infinitePointsList[infinitePointsList.Count - 1];

            Debug.Log(pointsOfPast.ToString());
        }

        // Past the list the bar is drawn here, also when less than one more level is left.
        if (level > infinitePointsList.Count)
        {
            progressLineFillNew.fillAmount =
                (playerPoints - pointsOfPast) / (float) infinitePointsList[infinitePointsList.Count - 1];

            pointsTextNew.text = (playerPoints - pointsOfPast).ToString() + " / " +
                                 infinitePointsList[infinitePointsList.Count - 1].ToString();

            // From level 13 on, the icon stays at rankImages[12].
            if (level < 13)
            {
                rankImageNew.sprite = globals.rankImages[level - 1];
            }
            else
            {
                rankImageNew.sprite = globals.rankImages[12];
            }

            levelTextNew.text = "Level " + level.ToString();
        }
    }

    public void VolumeOnOff()
    {
        int soundInt = PlayerPrefs.GetInt("volume", 0);

        // The click plays only when unmuting; muting pauses the listener without it.
        if (soundInt == 0)
        {
            soundInt = 1;
            PlayerPrefs.SetInt("volume", soundInt);
            AudioListener.pause = true;
            volumeOn.gameObject.SetActive(false);
            volumeOff.gameObject.SetActive(true);
        }
        else if (soundInt == 1)
        {
            buttonSound.Play();

            soundInt = 0;
            PlayerPrefs.SetInt("volume", soundInt);
            AudioListener.pause = false;
            volumeOn.gameObject.SetActive(true);
            volumeOff.gameObject.SetActive(false);
        }
    }

    public void VibrationOnOff()
    {
        buttonSound.Play();

        int vibrationValue = PlayerPrefs.GetInt("vibration", 0);

        if (vibrationValue == 0)
        {
            vibrationValue = 1;
            PlayerPrefs.SetInt("vibration", vibrationValue);
            vibrationButton.GetComponent<Image>().color = new Color(vibrationButton.GetComponent<Image>().color.r,
                vibrationButton.GetComponent<Image>().color.g, vibrationButton.GetComponent<Image>().color.b, 0.4f);
        }
        else if (vibrationValue == 1)
        {
            // Switching from 1 back to 0 vibrates the device once.
            Handheld.Vibrate();
            vibrationValue = 0;
            PlayerPrefs.SetInt("vibration", vibrationValue);
            vibrationButton.GetComponent<Image>().color = new Color(vibrationButton.GetComponent<Image>().color.r,
                vibrationButton.GetComponent<Image>().color.g, vibrationButton.GetComponent<Image>().color.b, 1f);
        }
    }

    public void NoAdsPurchase()
    {
        // Both purchase buttons find the Purchaser in the scene at tap time.
        Object.FindObjectOfType<CompleteProject.Purchaser>().BuyNonConsumable();
    }

    public void RestorePurchases()
    {
        Object.FindObjectOfType<CompleteProject.Purchaser>().RestorePurchases();
    }

    public void OpenCloseOptions()
    {
        buttonSound.Play();

        // open tracks where the panel is heading, not whether the clip has finished.
        if (optionsButton.GetComponent<Animation>().isPlaying)
        {
            // A tap during playback reverses from the current frame instead of restarting, and
            // open turns with it.
            optionsButton.GetComponent<Animation>()["OpenCloseOptions"].speed *= -1;
            open = !open;
            optionsButton.GetComponent<Animation>().Play();
        }
        else
        {
            if (!open)
            {
                // From idle, a closed panel plays forward from the first frame and an open one
                // plays backward from the last, so each tap runs the whole clip.
                optionsButton.GetComponent<Animation>()["OpenCloseOptions"].time = 0f;
                optionsButton.GetComponent<Animation>()["OpenCloseOptions"].speed = 1f;
                optionsButton.GetComponent<Animation>().Play();
                open = true;
                Debug.Log("Open");
            }
            else
            {
                optionsButton.GetComponent<Animation>()["OpenCloseOptions"].time =
                    optionsButton.GetComponent<Animation>()["OpenCloseOptions"].length;
                optionsButton.GetComponent<Animation>()["OpenCloseOptions"].speed = -1f;
                optionsButton.GetComponent<Animation>().Play();
                open = false;
                Debug.Log("Close");
            }
        }
    }
}
