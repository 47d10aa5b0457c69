/*
 * Shows the end-of-tournament screen. On Start it sizes the camera by screen aspect and finds the
 * human player's rank in the tournament order. It then adds that rank's gem prize to the saved
 * "gems" total, dresses a display player in the first-placed entry's skin, colour and name, and
 * tells Tournament to hide its panel. Update keeps shifting the backdrop's hue. Continue and
 * GoToHome both flag the tournament over and clear its data before loading scene 1 or scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Results : MonoBehaviour
{

    Globals globals;
    Tournament tournamentMode;


    public GameObject firstPlacePlayer;

    public Text positionNumberText,gemsObtainedText;

    public GameObject colorPanel;
    public GameObject nameText;


    /// <summary>
    /// Scratch hue, saturation and value, refilled from the panel colour every frame.
    /// </summary>
    private float H, S, V;

    // Start is called before the first frame update
    void Start()
    {
        globals = FindObjectOfType<Globals>();
        tournamentMode = FindObjectOfType<Tournament>();
        GetCameraSize();
        GetPlayerFinalPositionAndGemsObtained();
        CreateTheWinningPlayer();
        // Runs last, after the prize and the winner have been read from Tournament.
        tournamentMode.AnimateTournamentPanel(false);
    }

    // Update is called once per frame
    void Update()
    {
        ChangeBGColorGradually();
    }

    public void Continue()
    {
        continueCallBack();
    }    

    void continueCallBack()
    {
        tournamentMode.tournamentHasStarted = false;
        tournamentMode.RemoveDataOfTournament();
        // Scene 1 is loaded only after the tournament is flagged over and its data removed;
        // homeCallBack does the same before loading scene 0.
        SceneManager.LoadScene(1);
    }


    public void GoToHome()
    {
        homeCallBack();
    }

    void homeCallBack()
    {
        tournamentMode.tournamentHasStarted = false;
        tournamentMode.RemoveDataOfTournament();
        SceneManager.LoadScene(0);
    }

    void ChangeBGColorGradually()
    {
        Color.RGBToHSV(colorPanel.GetComponent<SpriteRenderer>().color, out H, out S, out V);
        // Adding 0.002 per frame wraps the hue after 500 frames, about 8 seconds at 60 frames per
        // second.
        H += 0.002f;
        if (H > 1)
        {
            H = 0;
        }
        colorPanel.GetComponent<SpriteRenderer>().color = Color.HSVToRGB(H, S, V);
        // HSVToRGB gives an opaque colour, so the alpha is put back to 0.33 every frame.
        colorPanel.GetComponent<SpriteRenderer>().color = new Color(colorPanel.GetComponent<SpriteRenderer>().color.r, colorPanel.GetComponent<SpriteRenderer>().color.g, colorPanel.GetComponent<SpriteRenderer>().color.b,0.33f);
    }

    void GetPlayerFinalPositionAndGemsObtained()
    {
        int gemsToGive = 0;
        // The list is read as finishing order, so index i is position i + 1; e.g. a human at index
        // 2 finished third and gets ThirdPositionPrize.
        for(int i = 0; i < tournamentMode.isControlledByHumanList.Count; i++)
        {
            if (tournamentMode.isControlledByHumanList[i])
            {
                
                // If several entries are human, the last one sets the text and the prize. If none
                // is, the position text is left unchanged and 0 gems are added.
                positionNumberText.text = (i + 1).ToString();
                
                if (i+1 == 1)
                {
                    gemsToGive = tournamentMode.firstPositionPrize;
                }
                else
                if (i+1 == 2)
                {
                    gemsToGive = tournamentMode.secondPositionPrize;
                }
                else
                if (i+1 == 3)
                {
                    gemsToGive = tournamentMode.ThirdPositionPrize;
                }
                else
                {
                    gemsToGive = tournamentMode.otherPositionPrize;
                }
                
            }
        }

        gemsObtainedText.text = gemsToGive.ToString();

        // The prize is added to the saved total each time this screen starts, with 0 as the
        // default when no total is saved yet.
        int currentPlayerGems = PlayerPrefs.GetInt("gems", 0);
        currentPlayerGems += gemsToGive;
        PlayerPrefs.SetInt("gems", currentPlayerGems);
    }

    void CreateTheWinningPlayer()
    {
        // Index 0 of each tournament list is taken as the first-placed entry.
        GameObject playerSkin = Instantiate(tournamentMode.skinOfEachPlayer[0], firstPlacePlayer.transform);
        // Making the skin child 0 shifts the display player's other children by one, so the child
        // indices used below count the skin, and GetChild(0) there is the new skin.
        playerSkin.transform.SetAsFirstSibling();
        firstPlacePlayer.GetComponent<PlayerMov>().colorOfPlayer = tournamentMode.colorOfPlayerList[0];
        for (int i = 0; i < playerSkin.GetComponent<SkinInfo>().elementsToChangeColor.Count; i++)
        {
            playerSkin.GetComponent<SkinInfo>().elementsToChangeColor[i].color = tournamentMode.colorOfPlayerList[0];
        }

        firstPlacePlayer.GetComponent<PlayerMov>().whiteSprite = playerSkin.GetComponent<SkinInfo>().white;
        firstPlacePlayer.GetComponent<PlayerMov>().tail = playerSkin.GetComponent<SkinInfo>().tail;
        firstPlacePlayer.GetComponent<PlayerMov>().normalEye = playerSkin.GetComponent<SkinInfo>().eye;
        firstPlacePlayer.GetComponent<PlayerMov>().happyEye = playerSkin.GetComponent<SkinInfo>().happyEye;
        firstPlacePlayer.GetComponent<PlayerMov>().spritesToChangeColorList = playerSkin.GetComponent<SkinInfo>().elementsToChangeColor;
        playerSkin.transform.localScale = new Vector3(1, 1, 1);

        firstPlacePlayer.GetComponent<PlayerMov>().gemsText.SetActive(false);
        firstPlacePlayer.GetComponent<PlayerMov>().biggerText.SetActive(false);
        firstPlacePlayer.GetComponent<PlayerMov>().scoreText.SetActive(false);
        firstPlacePlayer.GetComponent<PlayerMov>().transform.GetChild(4).gameObject.SetActive(false);
        firstPlacePlayer.GetComponent<PlayerMov>().transform.GetChild(5).gameObject.SetActive(false);
        firstPlacePlayer.GetComponent<PlayerMov>().transform.GetChild(6).gameObject.SetActive(false);
        firstPlacePlayer.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);

        firstPlacePlayer.GetComponent<PlayerMov>().PlayerIsHappy(12f);
        firstPlacePlayer.transform.GetChild(0).GetComponent<Animation>().Play("Position_First");
        nameText.GetComponent<TextMesh>().text = tournamentMode.nameOfEachPlayer[0];
    }

    void GetCameraSize()
    {
        // Aspects of 1.7 and wider, such as 16:9 (1.78), get size 7; from 1.4, such as 3:2, get
        // 8.4; narrower screens, such as 4:3 (1.33), get 9.7.
        if (Camera.main.aspect >= 2)
        {
            Camera.main.orthographicSize = 7;
        }
        else if (Camera.main.aspect >= 1.7f)
        {
            Camera.main.orthographicSize = 7;
        }
        else if (Camera.main.aspect >= 1.55)
        {
            Camera.main.orthographicSize = 8.4f;
        }
        else if (Camera.main.aspect >= 1.4)
        {
            Camera.main.orthographicSize = 8.4f;
        }
        else
        {
            Camera.main.orthographicSize = 9.7f;
        }
    }
}
