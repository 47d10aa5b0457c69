/*
 * Runs the shop panel where the player picks a skin, a colour and a map. Start restores the saved
 * choices from Globals and builds one button per skin and per map. It then recomputes which
 * win-priced items are unlocked from the saved win count, writes that to PlayerPrefs, and reads
 * the flags back to mark items and hide lock overlays. A click finds its slot by comparing
 * EventSystem's selected object with the slot lists. Unlocked skins apply at once, locked items
 * show a wins counter, and a chosen map is only saved when RefreshSceneWithNewMap runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class CharacterSelection : MonoBehaviour
{
    public GameObject characterSelectionPanel;

    Globals globals;

    public GameObject currentSelectedShopImage;

    public GameObject characterGridParent;

    public List<GameObject> skinSlotList;

    public List<GameObject> mapsSlotList;

    /// <summary>
    /// Index into globals.actualSkinList and skinSlotList, which share the same order because the
    /// slots are built in list order.
    /// </summary>
    int indexNumberOfPlayerSelected;

    /// <summary>
    /// Index into mapsSlotList and globals.mapImages. It changes only when an unlocked map is
    /// clicked and is saved only by RefreshSceneWithNewMap.
    /// </summary>
    int indexNumberOfMapSelected;

    public Text bottomPriceText;

    public GameObject openSelectionPanelButton;

    public int totalWins;

    public int totalPlayed;

    Color actualColor;


    public GameObject mapSection;
    public GameObject skinSection;
    public GameObject colorPaletteGroup;
    public GameObject selectMapButton;

    public GameObject mapGridParent;

    /// <summary>
    /// OpenPanel and OpenMapPanel share this flag, so pressing either button while the panel is
    /// open closes it instead of switching sections.
    /// </summary>
    public bool isMenuOpen;

    void Start()
    {
        globals = FindObjectOfType<Globals>();
        bottomPriceText.gameObject.SetActive(false);

        actualColor = globals.playersActualColor;

        indexNumberOfPlayerSelected = globals.referenceNumberOfSkinSelected;

        indexNumberOfMapSelected = globals.referenceNumberOfMapSelected;
        CreateCorrectPlayerImage(indexNumberOfPlayerSelected);

        // The win count must be loaded before the unlock passes below, because they compare it
        // with each price.
        totalWins = PlayerPrefs.GetInt("numberOfWins", 0);
        totalPlayed = PlayerPrefs.GetInt("numberOfRaces", 0);
        // Order matters here. The slots must exist before GetIfSkinsAreUnlocked, which loops over
        // skinSlotList, and UnlockAllSkinsOfTypeWin must write the flags that
        // GetIfSkinsAreUnlocked reads back.
        CreateTheSlots();
        UnlockAllSkinsOfTypeWin();
        GetIfSkinsAreUnlocked();
        ChangePlayerColor(currentSelectedShopImage);

        CreateTheMapSlots();
        UnlockAllMapsOfTypeWin();
        GetIfMapsAreUnlocked();

        indexNumberOfMapSelected = globals.referenceNumberOfMapSelected;

        // Child 1 of a map slot serves as the selected marker, and SelectANewMap turns it off on
        // every other slot.
        mapsSlotList[indexNumberOfMapSelected].transform.GetChild(1).gameObject.SetActive(true);

    }

    public void OpenPanel()
    {
        if(!isMenuOpen)
        {
            isMenuOpen = true;
            characterSelectionPanel.SetActive(true);
            characterSelectionPanel.GetComponent<Animation>().Play();

            mapSection.SetActive(false);
            skinSection.SetActive(true);
            colorPaletteGroup.SetActive(true);
            selectMapButton.SetActive(false);
        }
        else
        {
            isMenuOpen = false;
            ClosePanel();
        }
    }

    public void OpenMapPanel()
    {
        if (!isMenuOpen)
        {
            isMenuOpen = true;
            characterSelectionPanel.SetActive(true);
            characterSelectionPanel.GetComponent<Animation>().Play();

            mapSection.SetActive(true);
            skinSection.SetActive(false);
            colorPaletteGroup.SetActive(false);
            selectMapButton.SetActive(true);
        }
        else
        {
            isMenuOpen = false;
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        isMenuOpen = false;
        characterSelectionPanel.SetActive(false);
    }

    void CreateTheSlots()
    {
        var numberOfSkins = globals.actualSkinList.Count;

        for(int i = 0;i < numberOfSkins; i++)
        {
            var go = Instantiate(globals.actualSkinList[i].GetComponent<SkinInfo>().shopImageSlot, characterGridParent.transform);
            skinSlotList.Add(go);
            Button button = go.GetComponent<Button>();
          // The listener captures no index, so SelectANewSkin recovers the clicked slot from
          // EventSystem's current selection.
          button.onClick.AddListener(() =>{SelectANewSkin();});
        }

    }

    public void SelectANewSkin()
    {
        for(int i = 0; i < skinSlotList.Count;i++)
        {
            if(EventSystem.current.currentSelectedGameObject == skinSlotList[i])
            {
                // The index is kept even for a locked skin. The price text uses the clicked skin,
                // while the preview and Globals still hold the last unlocked one.
                indexNumberOfPlayerSelected = i;

                if(GetIfSelectedSkinIsUnlocked())
                {
                    CreateCorrectPlayerImage(indexNumberOfPlayerSelected);
                    bottomPriceText.gameObject.SetActive(false);
                }
                else
                {
                    bottomPriceText.gameObject.SetActive(true);
                    // With 3 wins and a skin costing 10, this reads "To unlock: 3/10 wins".
                    bottomPriceText.text = "To unlock: "+totalWins.ToString()+"/"+globals.actualSkinList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().costOfSkin.ToString()+" wins";
                }

            }
        }
    }

    /// <summary>
    /// Replaces the preview inside the open-panel button with a fresh copy of the skin's slot
    /// prefab, and saves the index both in Globals and under "skinSelected".
    /// </summary>
    void CreateCorrectPlayerImage(int index)
    {
        globals.referenceNumberOfSkinSelected = index;

        if(currentSelectedShopImage)
        {

            // Destroy is deferred to the end of the frame, so the old preview briefly exists
            // alongside the new one.
            Destroy(currentSelectedShopImage.gameObject);
            currentSelectedShopImage = null;

        }

        PlayerPrefs.SetInt("skinSelected", index);

        var go = Instantiate(globals.actualSkinList[index].GetComponent<SkinInfo>().shopImageSlot,openSelectionPanelButton.transform);

        currentSelectedShopImage = go;

        // Child 0 is treated as the lock overlay, as in GetIfSkinsAreUnlocked. Disabling the
        // Button and tinting the Image a faint black keep the copy from acting as a shop slot.
        go.transform.GetChild(0).gameObject.SetActive(false);

        go.GetComponent<Button>().enabled = false;

        go.GetComponent<Image>().color = new Color(0f,0f,0f, 0.2f);

        ChangePlayerColor(currentSelectedShopImage);
    }


    bool GetIfSelectedSkinIsUnlocked()
    {
        if(globals.actualSkinList[indexNumberOfPlayerSelected].GetComponent<SkinInfo>().hasBeenUnlocked)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Recomputes every win-priced skin from totalWins and overwrites its flag, keyed by the skin's
    /// unique reference number as a string. Skins without a win price keep whatever flag is stored.
    /// Example: with 4 wins, a skin costing 5 is written 0 and one costing 4 is written 1.
    /// </summary>
    void UnlockAllSkinsOfTypeWin()
    {
        for(int i = 0; i < globals.actualSkinList.Count;i++)
        {
            if(globals.actualSkinList[i].GetComponent<SkinInfo>().hasWinningCost)
            {
                if(globals.actualSkinList[i].GetComponent<SkinInfo>().costOfSkin <= totalWins)
                {
                    Debug.Log("Unlocked");
                    PlayerPrefs.SetInt(globals.actualSkinList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 1);
                }
                else
                {
                    PlayerPrefs.SetInt(globals.actualSkinList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 0);
                }
            }
        }

    }

    /// <summary>
    /// A missing key counts as locked. Only unlocked slots touch the overlay, hiding child 0;
    /// locked slots leave it as instantiated.
    /// </summary>
    void GetIfSkinsAreUnlocked()
    {
        for(int i = 0; i < skinSlotList.Count;i++)
        {
            
            int itsUnlocked = PlayerPrefs.GetInt(globals.actualSkinList[i].GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin.ToString(), 0);
            if(itsUnlocked == 0)
            {
                globals.actualSkinList[i].GetComponent<SkinInfo>().hasBeenUnlocked = false;

            }
            else
            {
                globals.actualSkinList[i].GetComponent<SkinInfo>().hasBeenUnlocked = true;
                skinSlotList[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void SelectANewColor()
    {
        // The clicked swatch's own Image colour becomes the player colour, and its ShopCOlorIndex
        // supplies the index saved with it.
        actualColor = EventSystem.current.currentSelectedGameObject.GetComponent<Image>().color;

        globals.indexOfColorChosen = EventSystem.current.currentSelectedGameObject.GetComponent<ShopCOlorIndex>().indexOfColor;

        ChangePlayerColor(currentSelectedShopImage);
    }

    /// <summary>
    /// Tints every listed image of the given preview, copies the colour to Globals, and saves it
    /// under "savedColor" as a six-digit RGB hex string without alpha, with the swatch index under
    /// "indexOfColor".
    /// </summary>
    void ChangePlayerColor(GameObject playerPrefab)
    {
        for(int i = 0; i < playerPrefab.GetComponent<ShopImage>().imagesToChangeColorList.Count;i++)
        {
            playerPrefab.GetComponent<ShopImage>().imagesToChangeColorList[i].color = actualColor;
        }

        string colorHex = ColorUtility.ToHtmlStringRGB(actualColor);

        PlayerPrefs.SetString("savedColor", colorHex);

        globals.playersActualColor = actualColor;

        PlayerPrefs.SetInt("indexOfColor", globals.indexOfColorChosen);

    }

    void CreateTheMapSlots()
    {
        var numberOfMaps = globals.mapImages.Count;

        for (int i = 0; i < numberOfMaps; i++)
        {
            var go = Instantiate(globals.mapImages[i].gameObject, mapGridParent.transform);
            mapsSlotList.Add(go);
            Button button = go.GetComponent<Button>();
            // As with skins, the click is matched through EventSystem rather than through a
            // captured index.
            button.onClick.AddListener(() => { SelectANewMap(); });
        }
    }

    void SelectANewMap()
    {
        for (int i = 0; i < mapsSlotList.Count; i++)
        {
            if (EventSystem.current.currentSelectedGameObject == mapsSlotList[i])
            {
                // A locked map leaves the previous selection in place and only shows its price.
                if (GetIfSelectedMapIsUnlocked(i))
                {
                    indexNumberOfMapSelected = i;
                    bottomPriceText.gameObject.SetActive(false);

                    mapsSlotList[i].transform.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    bottomPriceText.gameObject.SetActive(true);
                    bottomPriceText.text = "To unlock: " + totalWins.ToString() + "/" + globals.mapImages[i].GetComponent<MapsInShop>().cost.ToString() + " wins";
                }

            }
        }

        // Clears the marker on every slot except the current selection, so after a locked click
        // the old map stays marked.
        for (int i = 0; i < mapsSlotList.Count; i++)
        {
            if (indexNumberOfMapSelected != i)
            {
                mapsSlotList[i].transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Uses the same rule as skins, but the key is the component's name, which is the name of its
    /// GameObject.
    /// </summary>
    void UnlockAllMapsOfTypeWin()
    {
        for (int i = 0; i < globals.mapImages.Count; i++)
        {
            if (globals.mapImages[i].GetComponent<MapsInShop>().hasWinningCost)
            {
                if (globals.mapImages[i].GetComponent<MapsInShop>().cost <= totalWins)
                {
                    PlayerPrefs.SetInt(globals.mapImages[i].GetComponent<MapsInShop>().name, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(globals.mapImages[i].GetComponent<MapsInShop>().name, 0);
                }
            }
        }

    }

    /// <summary>
    /// Unlike the skin pass, this sets the lock overlay both ways: shown when locked and hidden
    /// when unlocked.
    /// </summary>
    void GetIfMapsAreUnlocked()
    {
        for (int i = 0; i < mapsSlotList.Count; i++)
        {

            int itsUnlocked = PlayerPrefs.GetInt(globals.mapImages[i].GetComponent<MapsInShop>().name, 0);
            if (itsUnlocked == 0)
            {
                globals.mapImages[i].GetComponent<MapsInShop>().unlocked = false;
                mapsSlotList[i].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                globals.mapImages[i].GetComponent<MapsInShop>().unlocked = true;
                mapsSlotList[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    bool GetIfSelectedMapIsUnlocked(int index)
    {
        if (globals.mapImages[index].GetComponent<MapsInShop>().unlocked)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Stores the map choice in Globals and under "mapSelected", then loads the scene at build
    /// index 1. Until this runs, picking a map only moves the marker.
    /// </summary>
    public void RefreshSceneWithNewMap()
    {
        globals.referenceNumberOfMapSelected = indexNumberOfMapSelected;
        PlayerPrefs.SetInt("mapSelected", indexNumberOfMapSelected);
        SceneManager.LoadScene(1);
    }

}
