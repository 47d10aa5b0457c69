/*
 * Slides a UI marker sideways so it follows one player's world x as a share of the circuit length.
 * The marker takes that player's colour and is drawn at 0.7 scale for players not controlled by a
 * human.
 */
using UnityEngine;
using UnityEngine.UI;

public class CirclePosition : MonoBehaviour
{
    public GameObject player;
    private Manager manager;
    private Vector3 lengthOfCircuit;

    private void Start()
    {
        manager = Object.FindObjectOfType<Manager>();

        if (player)
        {
            GetComponent<Image>().color = player.GetComponent<PlayerMov>().colorOfPlayer;
            if (player.GetComponent<PlayerMov>().isControledByHuman == false)
            {
                GetComponent<Transform>().localScale = new Vector3(0.7f, 0.7f, 1f);
            }
        }

        lengthOfCircuit = manager.finishPosition - manager.startPosition;
    }

    private void Update()
    {
        if (player)
        {
            // World x 0 maps to -362 and lengthOfCircuit.x maps to 362; half way gives 0.
            transform.localPosition = new Vector3(724 * player.transform.position.x / lengthOfCircuit.x - 362f,
                transform.localPosition.y);
        }
    }
}
