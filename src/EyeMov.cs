/*
 * Turns an eye about z toward the nearest other tagged player, at up to 400 degrees per second,
 * and back to no rotation while its owner is squashed. The owner is the eye's grandparent object,
 * and rivals are gathered once in Start. Each Update first rotates toward the target chosen in the
 * previous frame and only then picks a new one, so the aim lags by one frame. The owner that is
 * first in manager.playersList never gets a target.
 */
using System.Collections.Generic;
using UnityEngine;

public class EyeMov : MonoBehaviour
{
    private Vector3 centerPosition;
    private Vector3 defaultRotation;

    public GameObject otherPlayer;

    public List<GameObject> otherPlayersList;

    private float nearestDistanceOfPlayer;
    private float distanceOfPlayer;

    private Vector2 movePos;

    private Manager manager;

    private void Start()
    {
        manager = Object.FindObjectOfType<Manager>();
        
        centerPosition = transform.parent.localPosition;
        defaultRotation = new Vector3(0f, 0f, 0f);

        //Adding the rest of all players
        foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
        {
            // The owner itself is left out so the eye never looks at its own body.
            if (player != transform.parent.parent.gameObject)
            {
                otherPlayersList.Add(player);
            }
        }

        nearestDistanceOfPlayer = 25f;
    }

    private void Update()
    {
        if (transform.parent.parent.gameObject.GetComponent<PlayerMov>().playerIsSquashed)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(defaultRotation), Time.deltaTime * 400f);
        }
        else
        {
            if (otherPlayer)
            {
                Vector3 diff = otherPlayer.transform.position - transform.position;
                float angleToOtherPlayer = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, 0, angleToOtherPlayer), Time.deltaTime * 400f);
            }
            else
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(defaultRotation), Time.deltaTime * 400f);
            }
        }

        if (transform.parent.parent.gameObject != manager.playersList[0])
        {
            // Each frame starts afresh, so the eye follows the nearest rival within range, or none.
            nearestDistanceOfPlayer = 25f;
            otherPlayer = null;
            for (var i = 0; i < otherPlayersList.Count; i++)
            {
                // This is the squared distance in the xy plane, compared with 25, so only rivals
                // closer than 5 units count; a rival exactly (3, 4) away gives 25 and is skipped.
                distanceOfPlayer = ((Vector2) (transform.position - otherPlayersList[i].transform.position)).sqrMagnitude;

                if (distanceOfPlayer < nearestDistanceOfPlayer)
                {
                    nearestDistanceOfPlayer = distanceOfPlayer;
                    otherPlayer = otherPlayersList[i];
                }
            }
        }
        else
        {
            otherPlayer = null;
        }
    }
}
