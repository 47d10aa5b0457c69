/*
 * Runs the shop scene. It reads gems and wins from PlayerPrefs, recomputes which win-cost skins
 * and which win- or streak-cost maps are unlocked, builds clickable skin slots, and shows a still
 * preview of the selected skin in the chosen color. Slot i in skinSlotList pairs with
 * globals.skinsList[i], and indexNumberOfPlayerSelected indexes both lists. Picking a slot
 * rebuilds the preview and switches the controls between Buy and Play, while a gem purchase saves
 * the unlock under the skin's reference number and animates the gem counter. GoToPlay writes the
 * chosen skin and color to Globals and PlayerPrefs before loading scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ShopManager : MonoBehaviour
{
    private Globals globals;
    /// <summary>
    /// Index into both globals.skinsList and skinSlotList; it starts at 0 each time the scene
    /// loads, since Start does not restore it from PlayerPrefs.
    /// </summary>
    private int indexNumberOfPlayerSelected;
    public GameObject playerPrefab;
    /// <summary>
    /// The preview instance, which is replaced whole on every skin change rather than reskinned.
    /// </summary>
    private GameObject onePlayerPrefab;
    public List<GameObject> skinSlotList;
    public GameObject gridParent;
    public AudioSource buttonSound;
    public Text costText;
    public Text amountOfMoneyText;
    public Text winsText;
    public GameObject playButton;
    public GameObject buyButton;
    public GameObject gemIconInCost;
    public GameObject lockImage;
    /// <summary>
    /// Cached copy of the "gems" PlayerPrefs value; BuyButton updates both together so they stay
    /// equal.
    /// </summary>
    private int totalGems;
    private int totalWins;
    /// <summary>
    /// Overwritten in Start from globals.playersActualColor, so any Inspector value only matters
    /// for the first coloring inside CreateCorrectPlayerPrefab.
    /// </summary>
    public Color actualColor;
    /// <summary>
    /// Set by GetCameraSizeAndPlayerPosition, which must run before the preview is spawned.
    /// </summary>
    private float playerSpawnPositionY;
    public GameObject colorButtonsGroup;
    public GameObject skinPanel;
    public GameObject mapsPanel;
    public GameObject mapsGridParent;
    public Text consecutiveDaysText;
    public AudioSource cashSound;

    public GameObject skinButton;
    public GameObject mapsButton;



    // Start is called before the first frame update
    void Start()
    {
        globals = FindObjectOfType<Globals>();

        colorButtonsGroup.SetActive(false);

        totalGems = PlayerPrefs.GetInt("gems", 0);
        totalWins = PlayerPrefs.GetInt("numberOfWins", 0);

        amountOfMoneyText.text = totalGems.ToString();
        winsText.text = totalWins.ToString() + " wins";

        GetCameraSizeAndPlayerPosition();

        // The three unlock passes write PlayerPrefs keys first, so GetIfSkinsAreUnlocked below
        // reads the updated values; slots must exist before MarcarSlotSeleccionado and
        // GetIfSkinsAreUnlocked, which loop over skinSlotList.
        UnlockAllSkinsOfTypeWin();
        UnlockAllMapsOfTypeWin();
        UnlockAllMapsOfTypeConsecutive();
        CreateTheSlots();
        CreateCorrectPlayerPrefab();
        MarcarSlotSeleccionado();
        GetIfSkinsAreUnlocked();
        GetIfSelectedSkinIsUnlocked();

        CreateMapSlots();

        skinPanel.SetActive(true);
        mapsPanel.SetActive(false);
        skinButton.SetActive(false);
        mapsButton.SetActive(false);
        consecutiveDaysText.gameObject.SetActive(false);

        // Recolors the preview with the stored color, since CreateCorrectPlayerPrefab colored it
        // with the field's earlier value.
        actualColor = globals.playersActualColor;
        ChangePlayerColor(onePlayerPrefab);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GoToHome()
    {
        SceneManager.LoadScene(0);
    }

    public void GoToPlay()
    {
        globals.referenceNumberOfSkinSelected = indexNumberOfPlayerSelected;

        // Only skin index 1 sets the isTurkeyChosen flag and its PlayerPrefs key; other indices
        // leave both untouched.
        if (globals.referenceNumberOfSkinSelected == 1)
        {
            globals.isTurkeyChosen = true;
            PlayerPrefs.SetInt("turkeyChosen", 1);
        }

        PlayerPrefs.SetInt("skinSelected", indexNumberOfPlayerSelected);

        // Saved as six hex digits without alpha or a leading '#', so pure red becomes "FF0000".
        string hex = ColorUtility.ToHtmlStringRGB(actualColor);
        PlayerPrefs.SetString("savedColor", hex);
        globals.playersActualColor = actualColor;
        PlayerPrefs.SetInt("indexOfColor", globals.indexOfColorChosen);

        SceneManager.LoadScene(1);
    }

    public void BuyButton()
    {
        // Only gem-cost skins can be bought here, since win-cost skins unlock in
        // UnlockAllSkinsOfTypeWin; with too few gems the method does nothing.
        if(globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasGemCost)
        {
            if (totalGems >= globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin)
            {
                totalGems -= globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin;

                PlayerPrefs.SetInt("gems", totalGems);

                cashSound.Play();

                // The key is the skin's reference number as text, the same key
                // GetIfSkinsAreUnlocked and UnlockAllSkinsOfTypeWin use; child 0 of the slot is
                // the same child hidden for skins already unlocked.
                PlayerPrefs.SetInt(globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 1);
                globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasBeenUnlocked = true;
                skinSlotList[indexNumberOfPlayerSelected].transform.GetChild(0).gameObject.SetActive(false);
                GetIfSelectedSkinIsUnlocked();

                // totalGems is already reduced, so the coroutine only animates the label.
                StartCoroutine("subTractMoneyFromTotal");
            }
        }
    }

    /// <summary>
    /// Counts the label down from the old total to the new one: with cost 5 and totalGems now 20 it
    /// shows 25, 24, 23, 22, 21, then 20. A coroutine resumes at most once per frame, so each step
    /// takes about one frame and a cost of N takes about N frames.
    /// </summary>
    IEnumerator subTractMoneyFromTotal()
    {
        // Read once at the start, so changing the selection mid-animation doesn't alter the count.
        int gemsToSubtract = globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin;
        while (gemsToSubtract > 0)
        {
            yield return new WaitForSeconds(0.0001f);

            amountOfMoneyText.text = (totalGems + gemsToSubtract).ToString();

            gemsToSubtract -= 1;
        }
        amountOfMoneyText.text = totalGems.ToString();
    }

    private void CreateTheSlots()
    {
        // Outside test mode only the first two skins get slots; with TestApp.unlockAllMapsAndSkins
        // set, every skin does.
        int numberOfSlots = 2;
        if (globals.GetComponent<TestApp>().unlockAllMapsAndSkins)
        {
            numberOfSlots = globals.skinsList.Count;
        }
        for (int i = 0; i < numberOfSlots; i++)
        {
            GameObject skinSlot = Instantiate
                (globals.skinsList[i].GetComponent<SkinInfo>().shopImageSlot, gridParent.transform);

            // Appended in skinsList order, so slot i pairs with skinsList[i] provided the list
            // starts empty.
            skinSlotList.Add(skinSlot);

            Button button = skinSlot.GetComponent<Button>();
            // The listener does not capture i; SelectANewSkin identifies the clicked slot through
            // the EventSystem instead.
            button.onClick.AddListener(() => { SelectANewSkin(); });
        }
    }

    public void CreateCorrectPlayerPrefab()
    {
        // Keeps a single preview by destroying the previous one before a new one is made.
        if (onePlayerPrefab)
        {
            Destroy(onePlayerPrefab);
        }
        onePlayerPrefab = Instantiate(playerPrefab);
        // x is fixed; y comes from the aspect-based spawn height.
        onePlayerPrefab.transform.position = new Vector3(-4.67f, playerSpawnPositionY, 0f);
        onePlayerPrefab.transform.localScale = new Vector3(2f, 2f, 1f);

        // Movement, AI and physics are switched off so the preview stands still.
        onePlayerPrefab.GetComponent<PlayerMov>().enabled = false;
        onePlayerPrefab.GetComponent<AI>().enabled = false;
        onePlayerPrefab.GetComponent<Rigidbody2D>().isKinematic = true;

        GameObject newSkin = Instantiate(globals.skinsList[indexNumberOfPlayerSelected],
            onePlayerPrefab.transform);

        // SetAsFirstSibling makes the skin child 0 of the preview, which every GetChild(0) below
        // relies on.
        newSkin.transform.SetAsFirstSibling();  //!!!Skin won't be it the good position if the skins are changed

        onePlayerPrefab.GetComponent<PlayerMov>().whiteSprite = newSkin.GetComponent<SkinInfo>().white;
        onePlayerPrefab.GetComponent<PlayerMov>().tail = newSkin.GetComponent<SkinInfo>().tail;
        onePlayerPrefab.GetComponent<PlayerMov>().normalEye = newSkin.GetComponent<SkinInfo>().eye;
        onePlayerPrefab.GetComponent<PlayerMov>().happyEye = newSkin.GetComponent<SkinInfo>().happyEye;
        onePlayerPrefab.GetComponent<PlayerMov>().spritesToChangeColorList =
            newSkin.GetComponent<SkinInfo>().elementsToChangeColor;    //You need to first get the elements to change color

        newSkin.transform.localScale = new Vector3(1f, 1f, 1f);

        onePlayerPrefab.GetComponent<PlayerMov>().gemsText.SetActive(false);
        onePlayerPrefab.GetComponent<PlayerMov>().biggerText.SetActive(false);
        onePlayerPrefab.GetComponent<PlayerMov>().scoreText.SetActive(false);
        onePlayerPrefab.GetComponent<PlayerMov>().flagAndName.SetActive(false);

        // GetChild(0) is now the skin instance, so these reach its second and eleventh children:
        // eye movement is turned off and child 10 is hidden.
        onePlayerPrefab.transform.GetChild(0).GetChild(1).GetComponent<EyeMov>().enabled = false;

        onePlayerPrefab.transform.GetChild(0).GetChild(10).gameObject.SetActive(false);

        ChangePlayerColor(onePlayerPrefab);

        //Disable the visibility of the big red balls
        GameObject cube = null;
        // Searches only the skin's direct children, and only the last one tagged "redBumper" is
        // kept and hidden.
        foreach (Transform child in onePlayerPrefab.transform.GetChild(0))
        {
            if (child.transform.tag == "redBumper")
            {
                cube = child.gameObject;
            }
        }

        if (cube)
        {
            cube.SetActive(false);
        }

    }

    /// <summary>
    /// The parameter shadows the playerPrefab field; every sprite in the passed object's PlayerMov
    /// list gets actualColor.
    /// </summary>
    private void ChangePlayerColor(GameObject playerPrefab)
    {
        for (int i = 0; i < playerPrefab.GetComponent<PlayerMov>().spritesToChangeColorList.Count; i++)
        {
            playerPrefab.GetComponent<PlayerMov>().spritesToChangeColorList[i].color = actualColor;
        }
    }

    /// <summary>
    /// Bound to every slot button; if the selected object matches no slot, only the sound plays.
    /// </summary>
    public void SelectANewSkin()
    {
        buttonSound.Play();
        for(int i = 0; i < skinSlotList.Count; i++)
        {
            if(EventSystem.current.currentSelectedGameObject == skinSlotList[i])
            {
                indexNumberOfPlayerSelected = i;
                // Highlight, preview and controls are all refreshed for the new index.
                MarcarSlotSeleccionado();
                CreateCorrectPlayerPrefab();
                GetIfSelectedSkinIsUnlocked();
            }
        }
    }

    private void MarcarSlotSeleccionado()
    {
        for(int i = 0; i < skinSlotList.Count; i++)
        {
            if(indexNumberOfPlayerSelected == i)
            {
                // The selected slot gets a black tint at alpha 0.4 and the others about 0.17, so
                // it stands out darker.
                skinSlotList[i].GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.4f);
            }
            else
            {
                skinSlotList[i].GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.1686f);
            }
        }
    }

    /// <summary>
    /// Syncs each offered skin's hasBeenUnlocked flag with PlayerPrefs, where a missing key counts
    /// as locked, and hides the slot's first child for unlocked ones; it walks skinSlotList, so
    /// only skins with slots are updated.
    /// </summary>
    private void GetIfSkinsAreUnlocked() //Get and Set of variables
    {
        for(int i = 0; i < skinSlotList.Count; i++)
        {
            int unlockedSkin = PlayerPrefs.GetInt(globals.skinsList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 0);

            if(unlockedSkin == 0)
            {
                globals.skinsList[i].GetComponent<SkinInfo>().hasBeenUnlocked = false;
            }
            else
            {
                globals.skinsList[i].GetComponent<SkinInfo>().hasBeenUnlocked = true;
                skinSlotList[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Chooses the controls for the selected skin: an unlocked skin shows Play and the color
    /// buttons, a locked one shows the lock, the price and Buy.
    /// </summary>
    private void GetIfSelectedSkinIsUnlocked()
    {
        if (globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasBeenUnlocked == true) 
        {
            costText.gameObject.SetActive(false);
            buyButton.SetActive(false);
            playButton.SetActive(true);
            lockImage.SetActive(false);
            colorButtonsGroup.SetActive(true);
        }
        else
        {
            costText.gameObject.SetActive(true);
            buyButton.SetActive(true);
            playButton.SetActive(false);
            lockImage.SetActive(true);
            colorButtonsGroup.SetActive(false);
            if (globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasGemCost)
            {
                gemIconInCost.SetActive(true);
                costText.GetComponent<Text>().color = new Color(0.99f, 0.5568f, 0.63f, 1f);
                costText.text = globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin.ToString();
            }
            else if(globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasWinningCost)
            {
                gemIconInCost.SetActive(false);
                costText.GetComponent<Text>().color = new Color(0.545f, 0.8527f, 0.9921f, 1f);
                costText.text = globals.skinsList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin.ToString() + " win";
                buyButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Recomputed on every Start, writing 1 or 0: a win-cost skin costing 5 is set unlocked with 7
    /// wins and locked with 3. It covers every skin, not only those with slots.
    /// </summary>
    private void UnlockAllSkinsOfTypeWin() {
        for(int i = 0; i < globals.skinsList.Count; i++)
        {
            if (globals.skinsList[i].GetComponent<SkinInfo>().hasWinningCost)
            {
                if(globals.skinsList[i].GetComponent<SkinInfo>().costOfSkin <= totalWins)
                {
                    Debug.Log("Unlocked");
                    PlayerPrefs.SetInt(globals.skinsList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 1);
                }
                else
                {
                    PlayerPrefs.SetInt(globals.skinsList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 0);
                }
            }
        }
    }

    /// <summary>
    /// Branches are checked from the widest aspect down and the first match wins: 16:9 gives about
    /// 1.78, so size 5 and y 1.2; 4:3 gives about 1.33, so size 6.5 and y 2.7.
    /// </summary>
    private void GetCameraSizeAndPlayerPosition()
    {
        if (Camera.main.aspect >= 2f)
        {
            Camera.main.orthographicSize = 4f;
            playerSpawnPositionY = 0.4f;
        }
        else if(Camera.main.aspect >= 1.7f)
        {
            Camera.main.orthographicSize = 5f;
            playerSpawnPositionY = 1.2f;
        }
        else if (Camera.main.aspect >= 1.55f)
        {
            Camera.main.orthographicSize = 5.4f;
            playerSpawnPositionY = 1.7f;
        }
        else if (Camera.main.aspect >= 1.4f)
        {
            Camera.main.orthographicSize = 5.7f;
            playerSpawnPositionY = 2.1f;
        }
        else 
        {
            Camera.main.orthographicSize = 6.5f;
            playerSpawnPositionY = 2.7f;
        }
    }

    /// <summary>
    /// Takes the color and the index from the clicked button; they only affect the preview until
    /// GoToPlay saves them.
    /// </summary>
    public void SelectANewColor()
    {
        buttonSound.Play();
        actualColor = EventSystem.current.currentSelectedGameObject.GetComponent<Image>().color;

        globals.indexOfColorChosen = EventSystem.current.currentSelectedGameObject.GetComponent<ShopCOlorIndex>().indexOfColor;

        ChangePlayerColor(onePlayerPrefab);
    }

    /// <summary>
    /// Returns from the maps view and reshows the preview that OpenMapsPanel hid.
    /// </summary>
    public void OpenSkinPanel()
    {
        buttonSound.Play();
        skinPanel.SetActive(true);
        mapsPanel.SetActive(false);
        onePlayerPrefab.SetActive(true);
        colorButtonsGroup.SetActive(true);
        consecutiveDaysText.gameObject.SetActive(false);
        costText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the preview and Buy and shows Play, so Play is available from the maps view whatever
    /// skin is selected.
    /// </summary>
    public void OpenMapsPanel()
    {
        buttonSound.Play();
        skinPanel.SetActive(false);
        mapsPanel.SetActive(true);
        onePlayerPrefab.SetActive(false);
        colorButtonsGroup.SetActive(false);
        buyButton.SetActive(false);
        playButton.SetActive(true);
    }

    /// <summary>
    /// Map entries are only instantiated in test mode; otherwise the grid is left as the scene sets
    /// it.
    /// </summary>
    public void CreateMapSlots()
    {
        if (globals.GetComponent<TestApp>().unlockAllMapsAndSkins)
        {
            for (int i = 0; i < globals.mapImages.Count; i++)
            {
                Instantiate
                    (globals.mapImages[i], mapsGridParent.transform);
            }
        }
    }

    /// <summary>
    /// Keys use the MapsInShop component's name, which in Unity is its GameObject's name; unlike
    /// skins, maps are only ever set to 1 here, never reset to 0.
    /// </summary>
    private void UnlockAllMapsOfTypeWin()
    {
        for (int i = 0; i < globals.mapImages.Count; i++)
        {
            if (globals.mapImages[i].GetComponent<MapsInShop>().hasWinningCost)
            {
                if (globals.mapImages[i].GetComponent<MapsInShop>().cost <= totalWins)
                {
                    PlayerPrefs.SetInt(globals.mapImages[i].GetComponent<MapsInShop>().name, 1);
                }
            }
        }
    }

    /// <summary>
    /// Works like the win pass but compares the cost with globals.consecutiveDays, so a cost of 3
    /// unlocks once the streak reaches 3.
    /// </summary>
    private void UnlockAllMapsOfTypeConsecutive()
    {
        for (int i = 0; i < globals.mapImages.Count; i++)
        {
            if (globals.mapImages[i].GetComponent<MapsInShop>().hasConsecutiveDaysCost)
            {
                if (globals.mapImages[i].GetComponent<MapsInShop>().cost <= globals.consecutiveDays)
                {
                    PlayerPrefs.SetInt(globals.mapImages[i].GetComponent<MapsInShop>().name, 1);
                } 
            }
        }
    }
}
