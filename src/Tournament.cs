/*
 * Runs a tournament of several races on top of the Manager. StartTheTournament copies each racer's
 * name, flag, skin, colour and flags from manager.playersList into parallel lists and builds one
 * UI slot per racer. AnimateTournamentPanel slides the prize and standings panels in; before the
 * first race it also slides them out and hands control back to the Manager's race UI. After a
 * race, UpdateScores turns finishing places into points, AnimateUpdateOfPoints counts them up on
 * screen, and OrderSlots re-sorts all parallel lists by points so that slot i shows the racer at
 * list index i. The race buttons advance numberOfActualRace and call manager.Restart, and
 * RemoveDataOfTournament clears every list and slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Tournament : MonoBehaviour
{
    /// <summary>
    /// Set in Start and again by the public entry points; the coroutines and helpers read it, so
    /// one of those entry points must have run first.
    /// </summary>
    private Manager manager;

    public GameObject tournamentUI;
    public bool tournamentHasStarted;

    /// <summary>
    /// Parallel lists: index i in each refers to the same racer, and slotList[i] displays that
    /// index. OrderSlots swaps entries in all of them together, so a new per-racer list must be
    /// filled in GetInfoOfPlayers, swapped in OrderSlots and reset in RemoveDataOfTournament.
    /// </summary>
    public List<string> nameOfEachPlayer;
    public List<Sprite> flagOfEachPlayer;
    public List<GameObject> skinOfEachPlayer;
    public List<Color> colorOfPlayerList;
    public List<int> pointsOfEachPlayer;
    public List<bool> playersStartsWithBoost;
    public List<bool> isControlledByHumanList;
    /// <summary>
    /// 1-based finishing place per racer, read by UpdateScores; GetInfoOfPlayers seeds it with 0,
    /// which scores nothing.
    /// </summary>
    public List<int> positionsOfPlayersForNextRace;
    /// <summary>
    /// Slot objects stay in creation order and are never swapped; ordering is shown by rewriting
    /// their contents.
    /// </summary>
    public List<GameObject> slotList;

    /// <summary>
    /// 1-based race counter, raised by the race buttons, shown as N/3 in the title and reset to 1
    /// by RemoveDataOfTournament.
    /// </summary>
    public int numberOfActualRace = 1;

    /// <summary>
    /// These amounts are only written to text by ShowTournamentInfo; nothing here awards them.
    /// </summary>
    public int firstPositionPrize;
    public int secondPositionPrize;
    public int ThirdPositionPrize;
    public int otherPositionPrize;

    public GameObject playerSlotsGroup;
    public GameObject prizesSlot;
    public GameObject slotPrefab;
    public GameObject nextRaceButton;
    public GameObject finalRaceButton;
    public GameObject resultsButton;

    public Text tournamentTitleText;


    private void Start()
    {
        manager = FindObjectOfType<Manager>();
        // The panel stays hidden until StartTheTournament or AnimateTournamentPanel shows it.
        tournamentUI.SetActive(false);
    }

    private void Update() 
    {       
    }

    /// <summary>
    /// Order matters: manager must be found before GetInfoOfPlayers, which must fill the colour,
    /// name and points lists before CreateTheSlots reads them by index.
    /// </summary>
    public void StartTheTournament()
    {
        manager = FindObjectOfType<Manager>();
        ShowTournamentInfo();
        GetInfoOfPlayers();
        CreateTheSlots();
        tournamentUI.SetActive(true);
    }

    /// <summary>
    /// Setting time to 0 and speed to 1 restarts each clip forward from its start, even if
    /// RemoveInfo last played it in reverse.
    /// </summary>
    public void AnimateTournamentPanel(bool showPrizes)
    {
        manager = FindObjectOfType<Manager>();
        tournamentUI.SetActive(true);
        if(showPrizes)
        {
            prizesSlot.SetActive(true);
            prizesSlot.GetComponent<Animation>()["prizesGroupAnim"].time = 0f;
            prizesSlot.GetComponent<Animation>()["prizesGroupAnim"].speed = 1f;
            prizesSlot.GetComponent<Animation>().Play();          
        }
        else
        {
            prizesSlot.SetActive(false);
        }
        
        playerSlotsGroup.SetActive(true);
        playerSlotsGroup.GetComponent<Animation>()["PlayerSlotsAnim"].time = 0f;
        playerSlotsGroup.GetComponent<Animation>()["PlayerSlotsAnim"].speed = 1f;
        playerSlotsGroup.GetComponent<Animation>().Play();

        // Only while numberOfActualRace is 1 does the panel leave by itself and start the race;
        // otherwise this method leaves it visible.
        if(numberOfActualRace == 1)
        {
            StartCoroutine(RemoveTournamentInfoLogic(showPrizes));
        }
    }

    /// <summary>
    /// Timeline: hide the pre-game UI, keep the panel up for 3 s, play it out in reverse, wait 1 s,
    /// start the Manager's countdown and race UI, then hide the tournament panel 1 s later.
    /// </summary>
    IEnumerator RemoveTournamentInfoLogic(bool showPrizes)
    {
        manager.preGameUI.SetActive(false);
        yield return new WaitForSeconds(3f);
        RemoveInfo(showPrizes);
        yield return new WaitForSeconds(1f);
        manager.startCountdown = true;
        manager.IngameUI.SetActive(true);
        manager.aftergameUI.SetActive(false);
        manager.finishGameUI.SetActive(false);
        manager.scoreboardUI.SetActive(true);
        manager.ShowHideThePlayers(true);
        yield return new WaitForSeconds(1f);
        tournamentUI.SetActive(false);
    }

    /// <summary>
    /// Time is set to the clip length and speed to -1, so the panels slide out along the path they
    /// came in; prizes are reversed only if they were shown.
    /// </summary>
    private void RemoveInfo(bool showPrizes)
    {
        if(showPrizes)
        {
            prizesSlot.GetComponent<Animation>()["prizesGroupAnim"].time = prizesSlot.GetComponent<Animation>()["prizesGroupAnim"].length;
            prizesSlot.GetComponent<Animation>()["prizesGroupAnim"].speed = -1f;
            prizesSlot.GetComponent<Animation>().Play();          
        }        
        playerSlotsGroup.GetComponent<Animation>()["PlayerSlotsAnim"].time = playerSlotsGroup.GetComponent<Animation>()["PlayerSlotsAnim"].length;
        playerSlotsGroup.GetComponent<Animation>()["PlayerSlotsAnim"].speed = -1f;
        playerSlotsGroup.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Prize texts are found by child index 3, 5, 7 and 9 of prizesSlot, so those children must
    /// keep this order.
    /// </summary>
    public void ShowTournamentInfo()
    {
        prizesSlot.transform.GetChild(3).GetComponent<Text>().text = firstPositionPrize.ToString();
        prizesSlot.transform.GetChild(5).GetComponent<Text>().text = secondPositionPrize.ToString();
        prizesSlot.transform.GetChild(7).GetComponent<Text>().text = ThirdPositionPrize.ToString();
        prizesSlot.transform.GetChild(9).GetComponent<Text>().text = otherPositionPrize.ToString();
    }

    /// <summary>
    /// Appends one entry per racer, so the lists must be empty first, as RemoveDataOfTournament
    /// leaves them; manager.namesList is indexed alongside playersList and needs at least as many
    /// entries.
    /// </summary>
    private void GetInfoOfPlayers()
    {

        for(int i = 0; i < manager.playersList.Count; i++)
        {
            nameOfEachPlayer.Add(manager.namesList[i]);
            flagOfEachPlayer.Add(manager.playersList[i].GetComponent<PlayerMov>().flagAndName.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite);
            // The skin is matched by uniqueReferenceNumberOfSkin in Globals.actualSkinList; if
            // nothing matches, List.Find yields null and null is added.
            skinOfEachPlayer.Add(FindObjectOfType<Globals>().actualSkinList.Find(skin => skin.GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin == manager.playersList[i].transform.GetChild(0).GetComponent<SkinInfo>().uniqueReferenceNumberOfSkin));
            colorOfPlayerList.Add(manager.playersList[i].GetComponent<PlayerMov>().colorOfPlayer);
            pointsOfEachPlayer.Add(0);
            playersStartsWithBoost.Add(manager.playersList[i].GetComponent<PlayerMov>().hasStartingBoost);
            isControlledByHumanList.Add(manager.playersList[i].GetComponent<PlayerMov>().isControledByHuman);
            positionsOfPlayersForNextRace.Add(0);
        }
    }

    /// <summary>
    /// Child 0's inner image and child 3, the "+points" text, start hidden; AnimateUpdateOfPoints
    /// shows child 3 later.
    /// </summary>
    private void CreateTheSlots()
    {
        for(int i = 0; i < manager.playersList.Count; i++)
        {
            GameObject slot = Instantiate(slotPrefab, playerSlotsGroup.transform);
            slotList.Add(slot);
            slot.transform.GetChild(0).GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
            slot.transform.GetChild(0).GetComponent<Image>().color = colorOfPlayerList[i];
            slot.transform.GetChild(1).GetComponent<Image>().color = colorOfPlayerList[i];
            slot.transform.GetChild(2).GetComponent<Image>().color = colorOfPlayerList[i];
            slot.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = nameOfEachPlayer[i];
            slot.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = pointsOfEachPlayer[i].ToString();
            slot.transform.GetChild(3).GetComponent<Text>().gameObject.SetActive(false);
        }
    }

    public void EndOfTheRace()
    {
        StartCoroutine("EndOfTheRaceLogic");
    }

    /// <summary>
    /// When this runs, numberOfActualRace still holds the race just finished, and
    /// AnimateTournamentPanel checks that value.
    /// </summary>
    IEnumerator EndOfTheRaceLogic()
    {
        yield return new WaitForSeconds(1f);
        AnimateTournamentPanel(false);
        manager.IngameUI.SetActive(false);
        manager.aftergameUI.SetActive(false);
        manager.finishGameUI.SetActive(false);
        manager.scoreboardUI.SetActive(false);
    }

    /// <summary>
    /// The counter is raised before manager.Restart so code run after it reads the new race number.
    /// </summary>
    public void GoToNextRaceButton()
    {
        numberOfActualRace++;
        manager.Restart();
    }

    public void GoToFinalRaceButton()
    {
        numberOfActualRace++;
        FinalRaceCallBack();
    }

    private void FinalRaceCallBack()
    {
        manager.Restart();
    }

    /// <summary>
    /// SceneManager.LoadScene switches at the next frame, so the three buttons below are still
    /// hidden on this object first.
    /// </summary>
    public void GoToResultButton()
    {
        SceneManager.LoadScene(3);
        resultsButton.SetActive(false);
        finalRaceButton.SetActive(false);
        nextRaceButton.SetActive(false);
    }

    public void ShowTournamentTitle()
    {
        tournamentTitleText.gameObject.SetActive(true);
        // The total in this text is fixed at 3 races.
        tournamentTitleText.text = "Tournament - Race " + numberOfActualRace.ToString() + "/3";
        StartCoroutine("StartTournamentTitleLogic");
    }

    IEnumerator StartTournamentTitleLogic()
    {
        yield return new WaitForSeconds(3f);
        tournamentTitleText.gameObject.SetActive(false);
    }

    /// <summary>
    /// slotList is replaced first, so the old slots are reached by their "slotTournament" tag
    /// instead and destroyed.
    /// </summary>
    public void RemoveDataOfTournament()
    {
        slotList = new List<GameObject>();
        nameOfEachPlayer = new List<string>();
        flagOfEachPlayer = new List<Sprite>();
        skinOfEachPlayer = new List<GameObject>();
        colorOfPlayerList = new List<Color>();
        pointsOfEachPlayer = new List<int>();
        isControlledByHumanList = new List<bool>();
        positionsOfPlayersForNextRace = new List<int>();
        playersStartsWithBoost = new List<bool>();
        numberOfActualRace = 1;
        GameObject[] playersToDelete = GameObject.FindGameObjectsWithTag("slotTournament");
        foreach (var player in playersToDelete)
        {
            Destroy(player);
        }
    }

    public void UpdateScores()
    {     
        for(int i = 0; i < pointsOfEachPlayer.Count; i++)
        {
            int points = 0;
            // 1st gives 10, 2nd 8, 3rd 6, 4th 4, 5th 2, 6th to 8th 1, and any other value,
            // including 0, nothing.
            switch (positionsOfPlayersForNextRace[i])
            {
                case 1:                   
                    points = 10;
                    break;
                case 2:
                    points = 8;
                    break;
                case 3:
                    points = 6;
                    break;
                case 4:
                    points = 4;
                    break;
                case 5:
                    points = 2;
                    break;
                case 6:
                    points = 1;
                    break;
                case 7:
                    points = 1;
                    break;
                case 8:
                    points = 1;
                    break;
                default:
                    break;
            }
            // The animation gets the old total while the list is updated at once: 12 points and
            // 2nd place start a count from 12 with "+8" while pointsOfEachPlayer[i] already holds
            // 20.
            StartCoroutine(AnimateUpdateOfPoints(pointsOfEachPlayer[i], points, i));       
            pointsOfEachPlayer[i] += points;
        }
    }

    /// <summary>
    /// Shows "+N" for 4 s, then every 0.2 s moves one point from "+N" to the shown total and starts
    /// OrderSlots, then re-sorts twice more after hiding "+N". indexOfSlot is fixed, so it keeps
    /// writing to the same slot even if OrderSlots moves that racer's data. With 0 points the loop
    /// is skipped and "+0" shows for 4 s.
    /// </summary>
    IEnumerator AnimateUpdateOfPoints(int pointsBefore, int pointsObtained, int indexOfSlot)
    {
        slotList[indexOfSlot].transform.GetChild(3).GetComponent<Text>().gameObject.SetActive(true);
        slotList[indexOfSlot].transform.GetChild(3).GetComponent<Text>().text = "+" + pointsObtained;
        slotList[indexOfSlot].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = pointsBefore.ToString();
        yield return new WaitForSeconds(4f);
        while(pointsObtained > 0)
        {
            yield return new WaitForSeconds(0.2f);
            pointsObtained--;
            pointsBefore++;
            slotList[indexOfSlot].transform.GetChild(3).GetComponent<Text>().text = "+" + pointsObtained;
            slotList[indexOfSlot].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = pointsBefore.ToString();
            // Each OrderSlots run ends by rewriting every slot's texts from the lists, which
            // already hold the final totals.
            StartCoroutine("OrderSlots");
        } 
        slotList[indexOfSlot].transform.GetChild(3).GetComponent<Text>().gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        StartCoroutine("OrderSlots"); 
        yield return new WaitForSeconds(0.3f);
        StartCoroutine("OrderSlots");
    }

    /// <summary>
    /// One bubble-sort pass toward descending points; ties never swap. A racer rises at most one
    /// place per pass: [5, 3, 9] becomes [5, 9, 3], and a second pass gives [9, 5, 3], so repeated
    /// calls finish the sort.
    /// </summary>
    IEnumerator OrderSlots()
    {
        for(int i = 1; i < slotList.Count; i++)
        {
            if(pointsOfEachPlayer[i] > pointsOfEachPlayer[i-1])
            {
                // A zero-second wait defers each swap by one frame. Another pass may have swapped
                // the pair meanwhile, so the order is checked again.
                yield return new WaitForSeconds(0f);
                if (pointsOfEachPlayer[i] <= pointsOfEachPlayer[i-1])
                {
                    continue;
                }
                // Every parallel list is swapped together so index i still describes one racer;
                // slotList is left as is.
                int points = pointsOfEachPlayer[i];         
                pointsOfEachPlayer[i] = pointsOfEachPlayer[i-1]; 
                pointsOfEachPlayer[i-1] = points;          
                Sprite flag = flagOfEachPlayer[i];
                flagOfEachPlayer[i] = flagOfEachPlayer[i-1];
                flagOfEachPlayer[i-1] = flag;
                GameObject skin = skinOfEachPlayer[i];
                skinOfEachPlayer[i] = skinOfEachPlayer[i-1];
                skinOfEachPlayer[i-1] = skin;
                string name = nameOfEachPlayer[i];
                nameOfEachPlayer[i] = nameOfEachPlayer[i-1];
                nameOfEachPlayer[i-1] = name;
                Color color = colorOfPlayerList[i];
                colorOfPlayerList[i] = colorOfPlayerList[i-1];
                colorOfPlayerList[i-1] = color;
                bool boost = playersStartsWithBoost[i];
                playersStartsWithBoost[i] = playersStartsWithBoost[i-1];
                playersStartsWithBoost[i-1] = boost;
                bool human = isControlledByHumanList[i];
                isControlledByHumanList[i] = isControlledByHumanList[i-1];
                isControlledByHumanList[i-1] = human;
                int position = positionsOfPlayersForNextRace[i];
                positionsOfPlayersForNextRace[i] = positionsOfPlayersForNextRace[i-1];
                positionsOfPlayersForNextRace[i-1] = position;
            }
        }
        // Redraws every slot from the lists in their new order, also hiding the "+points" text and
        // child 0's inner image.
        for(int i = 0; i < slotList.Count; i++)
        {
            slotList[i].transform.GetChild(0).GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
            slotList[i].transform.GetChild(0).GetComponent<Image>().color = colorOfPlayerList[i];
            slotList[i].transform.GetChild(1).GetComponent<Image>().color = colorOfPlayerList[i];
            slotList[i].transform.GetChild(2).GetComponent<Image>().color = colorOfPlayerList[i];
            slotList[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = nameOfEachPlayer[i];
            slotList[i].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = pointsOfEachPlayer[i].ToString();
            slotList[i].transform.GetChild(3).GetComponent<Text>().gameObject.SetActive(false);
        } 
    }
}
