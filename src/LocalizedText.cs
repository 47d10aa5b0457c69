/*
 * Once at Start, fills its UI Text, or failing that its TextMesh, with the manager's string for
 * key. LocalizationManager must already have loaded its table by then, or the placeholder is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    void Start()
    {
        Text text = GetComponent<Text>();

        if (text)
        {
            text.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
        else
        {
            TextMesh textMesh = GetComponent<TextMesh>();
            textMesh.text = LocalizationManager.instance.GetLocalizedValue(key);
        }



    }

    // Update is called once per frame
    void Update()
    {

    }
}
