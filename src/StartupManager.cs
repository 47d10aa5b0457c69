/*
 * Starts a coroutine that waits one frame at a time until LocalizationManager reports its text
 * table loaded, and then ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class StartupManager : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadGameAsync());


    }

    IEnumerator LoadGameAsync()
    {
        while (!LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }

    }
}
