/*
 * Handles the choice between one-player and two-player split-screen play, and its setup. Start
 * fetches Globals, Manager and TerrainCreation and hides the split-screen root and both ramp
 * signals. It then restores the mode saved in PlayerPrefs, which sets Globals.oneVsOneModeSelected
 * and the button highlight. SetNumberOfPlayersAndBots later turns that flag into counts, and the
 * other public methods wire cameras, UI references and ramp warnings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneVsOne : MonoBehaviour
{
    private Globals globals;
    private Manager manager;
    private TerrainCreation terrainCreation;
    public GameObject oneVsOneButtonsUI;
    public Image onePlayerButton;
    public Image twoPlayersButton;
    public GameObject oneVsOne;
    public GameObject normalCamera;
    public List <GameObject> camerasList;
    public GameObject countdownText;
    public GameObject longProgressBar;
    public List <GameObject> rampWarningSignalsList;
    // Start is called before the first frame update
    void Start()
    {
        globals = FindObjectOfType<Globals>();
        manager = FindObjectOfType<Manager>();
        terrainCreation = FindObjectOfType<TerrainCreation>();
        oneVsOne.SetActive(false);
         // Entries 0 and 1 pair with camerasList by index, as ShowOneRampSignal shows, so this
         // list needs at least two.
         rampWarningSignalsList[0].SetActive(false);
        rampWarningSignalsList[1].SetActive(false);
         // GetSavedMode sets the flag with the highlight, so it comes after the reset and the two
         // agree.
        globals.oneVsOneModeSelected = false;
         GetSavedMode();
        oneVsOneButtonsUI.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void SelectOnePlayerMode(){
        
        globals.oneVsOneModeSelected = false;
        // Saved at once, so a switch back to one player is kept as well.
        SavePreferences();
        // Only alpha changes, so each button keeps its colour: 1 marks the chosen mode and 0.3
        // dims the other.
        onePlayerButton.color = new Color(onePlayerButton.color.r, onePlayerButton.color.g, onePlayerButton.color.b, 1f);
        twoPlayersButton.color = new Color(twoPlayersButton.color.r, twoPlayersButton.color.g, twoPlayersButton.color.b, 0.3f);
       
        
    }
    public void SelectTwoPlayersMode(){
        
        globals.oneVsOneModeSelected = true;
        onePlayerButton.color = new Color(onePlayerButton.color.r, onePlayerButton.color.g, onePlayerButton.color.b, 0.3f);
        twoPlayersButton.color = new Color(twoPlayersButton.color.r, twoPlayersButton.color.g, twoPlayersButton.color.b, 1f);
        
    }
    
    public void SetNumberOfPlayersAndBots(){
        
        // Two players get 4 bots and one player gets 5, so the total is six either way.
        if (globals.oneVsOneModeSelected == true)
        {
            globals.numberOfPlayers = 2;
            globals.numberOfBots = 4;
        } else {
             globals.numberOfPlayers = 1;
            globals.numberOfBots = 5;
        }
        
    }
    
    public void AssignPlayersToCameras (GameObject onePlayer, int index)
    {
    // index must fall inside camerasList; that camera's CameraMov then follows the PlayerMov on
    // the given object.
    camerasList[index].GetComponent<CameraMov>().player = onePlayer.GetComponent<PlayerMov>();
    
        
    }
    
    public void OnOffDoubleCamera (bool on)
    {
    // Exactly one of the split-screen root and the single normal camera stays active.
    if (on == true)
        {
         oneVsOne.SetActive(true);
            normalCamera.SetActive(false);
        }
        else
        {
            oneVsOne.SetActive(false);
            normalCamera.SetActive(true);
        }
       
        
    }
    
     public void SavePreferences(){
        
         if (globals.oneVsOneModeSelected == true)
         {
         PlayerPrefs.SetInt("numberOfPlayers", 2);
         }
         else
         {
                PlayerPrefs.SetInt("numberOfPlayers", 1);
         }
        }
        
        private void GetSavedMode (){
        // With no saved key, the default 1 gives one-player mode; any other stored value gives
        // two-player mode.
        int numberOfPlayers = PlayerPrefs.GetInt("numberOfPlayers", 1);
        
        if (numberOfPlayers == 1)
         {
            // This also calls SavePreferences, so a missing key gets written as 1.
            SelectOnePlayerMode();
         }
         else
         {
             SelectTwoPlayersMode();
         }
        
        }   
        
        public void DeactivateMountains (){
            terrainCreation.mountainGroupParent.SetActive(false);
            terrainCreation.mountainsGroupLayer2.SetActive(false);
            terrainCreation.mountainsFloor.SetActive(false);
        }
        
        public void LinkCorrectUIElements(){
            manager.countdownText = countdownText.GetComponent<Text>();
            manager.longProgressBar = longProgressBar;
        }
        
        public void ShowOneRampSignal(GameObject onePlayer, bool on){
            for (int i = 0; i < camerasList.Count; i++)
            {
            // A camera matches when it follows the given player's object, and the warning at the
            // same index is then shown or hidden; with no match, nothing changes.
            if (camerasList[i].GetComponent<CameraMov>().player.gameObject == onePlayer)
            {
              if(on == true)
            {
                rampWarningSignalsList[i].SetActive(true);
            }
            else
            {
                rampWarningSignalsList[i].SetActive(false);
            }
            }
            }
            
        }
}
