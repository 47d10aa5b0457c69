/*
 * Holds one skin's shop data and the sprite parts the shop copies into the preview's PlayerMov;
 * its own Start only looks up the Globals object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinInfo : MonoBehaviour
{
    public GameObject shopImageSlot;
    public bool hasGemCost;
    public bool hasWinningCost;
    public int costOfSkin;
    public bool hasBeenUnlocked;
    private Globals globals;

    /// <summary>
    /// Its text form is the PlayerPrefs key for this skin's unlock state.
    /// </summary>
    public int uniqueReferenceNumberOfSkin;


    public List<SpriteRenderer> elementsToChangeColor;
    public GameObject eye;
    public GameObject happyEye;
    public GameObject tail;
    public GameObject white;
    // Start is called before the first frame update
    void Start()
    {
        globals = FindObjectOfType<Globals>();

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void GetIfItIsUnlocked()
    {
        for(int i = 0; i < globals.skinsList.Count; i++)
        {
        }
    }
}
