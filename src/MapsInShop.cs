/*
 * Holds one shop map's Inspector-set data: a cost and its two cost-type flags, unlocked and marked
 * flags, a name, and lock and tick images.
 */
using UnityEngine;

public class MapsInShop : MonoBehaviour
{
    private ShopManager shopManager;
    private Globals globals;
    public bool hasWinningCost;
    public bool hasConsecutiveDaysCost;
    public int cost;
    public bool unlocked;
    public bool marked;
    public string name;
    public GameObject lockImage;
    public GameObject tickImage;
    // Start is called before the first frame update
    void Start()
    {
    }
}
