/*
 * Holds player settings and progress that must outlive scene loads. Awake marks the object to
 * survive loads, and a copy that wakes while another already exists destroys its own object; the
 * frame rate is then capped at 60. Start reads the saved race count, skin, map, colour, colour
 * index, turkey flag and player count from PlayerPrefs, and asks GameCenter to authenticate. It
 * builds one unlocked flag and one selected flag per map image, and only after that may it unlock
 * everything, which needs those flags to exist. The active skin list and bot percentage list are
 * set last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Globals : MonoBehaviour
{
    public string nameOfPlayer;

    public int numberOfPlayers = 1;
    public int numberOfBots = 5;

    public List<Sprite> rankImages;
    public List<int> rankNumbers;

    public int levelOfPlayer;
    public int numberOfRace;

    //Skins
    public List<GameObject> skinsList;
    public List<int> numberOfSkinList;

    public List<GameObject> actualSkinList;

    public List<GameObject> christmasSkinList;

    public List<int> actualPercentageList;

    public List<int> percentageProbabilityOfSkinInBot;
    public List<int> percentageProbabilityOfChristmasSkinsInBot;

    public int referenceNumberOfSkinSelected;

    public Color playersActualColor;
    public int indexOfColorChosen;
    
    public int referenceNumberOfMapSelected;

    public bool isTurkeyChosen;

    public List<Image> mapImages;
    public List<bool> isMapUnlocked;
    public List<bool> isMapSelected;

    public int consecutiveDays;

    public bool oneVsOneModeSelected;

    public bool allSkinsUnlocked;

    private void Start()
    {
        PlayerPrefs.SetInt("1", 1);
        PlayerPrefs.SetInt("icy", 1);
        PlayerPrefs.SetInt("icymarked", 1);

        numberOfRace = PlayerPrefs.GetInt("race", 0);

        GetComponent<GameCenter>().AuthenticateUser();

        referenceNumberOfSkinSelected = PlayerPrefs.GetInt("skinSelected", 0);

        referenceNumberOfMapSelected = PlayerPrefs.GetInt("mapSelected", 0);

        string savedColor = PlayerPrefs.GetString("savedColor", "2873FF");
        Color colorParsed = new Color();
        // The colour is stored without the leading #, so it is added here before parsing; the
        // default string is used when nothing was saved.
        ColorUtility.TryParseHtmlString("#" + savedColor, out colorParsed);

        playersActualColor = colorParsed;

        indexOfColorChosen = PlayerPrefs.GetInt("indexOfColor", 0);

        for (int i = 0; i < mapImages.Count; i++)
        {
            isMapSelected.Add(false);
            isMapUnlocked.Add(false);
        }

        // Only the first map starts unlocked and selected; this needs at least one map image, or
        // the index is out of range.
        isMapUnlocked[0] = true;

        isMapSelected[0] = true;

        int turkey = PlayerPrefs.GetInt("turkeyChosen", 0);

        if (turkey == 1)
        {
            isTurkeyChosen = true;
        }
        
        if (GetComponent<TestApp>().unlockAllMapsAndSkins)
        {
            UnlockAllSkinsAndMaps();
        }

        SetChristmasSkinsOrDefault();

        // The count is read into a local, so only oneVsOneModeSelected is set from it: any saved
        // count other than 1 turns that mode on.
        var numberOfPlayers = PlayerPrefs.GetInt("numberOfPlayers", 1);

        //One vs one mode
        if (numberOfPlayers != 1)
        {
            oneVsOneModeSelected = true;
        }
    }

    private IEnumerator LateStart()
    {
        yield return new WaitForSeconds(0.5f);
    }

    private void Update()
    {
    }

    public void Awake()
    {
        DontDestroyOnLoad(this);
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }

        Application.targetFrameRate = 60;
    }

    private void TimerUpdate()
    {
        consecutiveDays = PlayerPrefs.GetInt("consecutive", 1);

        DateTime actualTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour,
            DateTime.Now.Minute, DateTime.Now.Second);
        DateTime lastOpened = new DateTime(PlayerPrefs.GetInt("LastOpened_Year"), PlayerPrefs.GetInt("LastOpened_Month"),
            PlayerPrefs.GetInt("LastOpened_Day"), PlayerPrefs.GetInt("LastOpened_Hours"),
            PlayerPrefs.GetInt("LastOpened_Minutes"), PlayerPrefs.GetInt("LastOpened_Seconds"));

        // Duration makes the gap positive whichever time is later. Example: a 30 hour gap gives
        // Days 1 and Hours 6, so the count goes up by one, while a gap under a full day resets it
        // to 1.
        TimeSpan difference = actualTime.Subtract(lastOpened).Duration();

        //Did 1 day passed?
        if (difference.Days >= 1 || difference.Hours >= 24)
        {
            if (difference.Days < 2 || difference.Hours < 48)
            {
                consecutiveDays += 1;
                PlayerPrefs.SetInt("consecutive", consecutiveDays);
            }
            else
            {
                consecutiveDays = 1;
                PlayerPrefs.SetInt("consecutive", consecutiveDays);
            }
        }
        else
        {
            consecutiveDays = 1;
            PlayerPrefs.SetInt("consecutive", consecutiveDays);
        }
    }

    public void UnlockAllSkinsAndMaps()
    {
        Debug.Log("Unlocked everything");
        for (int i = 0; i < skinsList.Count; i++)
        {
            // Each skin's unique reference number, as a string, is the PlayerPrefs key that is set
            // to 1; each map uses its MapsInShop component's name as the key.
            PlayerPrefs.SetInt(skinsList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 1);
        }

        for (int i = 0; i < mapImages.Count; i++)
        {
            PlayerPrefs.SetInt(mapImages[i].GetComponent<MapsInShop>().name, 1);
            // isMapSelected must already hold one entry per map image, as Start fills it before
            // calling this.
            isMapSelected[i] = true;
        }

        PlayerPrefs.SetInt("numberOfWins", 999);

        allSkinsUnlocked = true;
    }

    public void SetChristmasSkinsOrDefault()
    {
        // The lists are shared by reference, so later changes to skinsList or the bot percentages
        // show through the active ones.
        actualSkinList = skinsList;
        actualPercentageList = percentageProbabilityOfSkinInBot;
    }
}
