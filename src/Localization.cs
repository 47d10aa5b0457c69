/*
 * Loads the key-value text table for the device language into a dictionary held by one
 * LocalizationManager that survives scene loads. Awake picks a JSON file from StreamingAssets by
 * Application.systemLanguage and falls back to english.json. LoadLocalizedText reads the file,
 * through a copy in persistentDataPath on Android, parses it with JsonUtility into
 * LocalizationData and fills the dictionary. GetLocalizedValue answers lookups, and GetIsReady
 * lets other scripts wait until loading has ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class LocalizationData
{

    /// <summary>
    /// JsonUtility cannot parse a bare top-level array, so the file is an object holding an items
    /// array of key and value pairs.
    /// </summary>
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    private Dictionary<string, string> localizedText;
    private bool isReady;

    private string missingTextString = "localized text not found";

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Destroy is deferred, so the rest of Awake still runs for this copy; only the first
            // instance stays referenced by instance.
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            LoadLocalizedText("spanish.json");
        }
        else if (Application.systemLanguage == SystemLanguage.English)
        {
            LoadLocalizedText("english.json");
        }
        else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            LoadLocalizedText("chinese.json");
        }
        else if (Application.systemLanguage == SystemLanguage.French)
        {
            LoadLocalizedText("french.json");
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {
            LoadLocalizedText("german.json");
        }
        else if (Application.systemLanguage == SystemLanguage.Italian)
        {
            LoadLocalizedText("italian.json");
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            LoadLocalizedText("japanese.json");
        }
        else if (Application.systemLanguage == SystemLanguage.Russian)
        {
            LoadLocalizedText("rusian.json");
        }
        else if (Application.systemLanguage == SystemLanguage.Portuguese)
        {
            LoadLocalizedText("portuguese.json");
        }
        else
        {
            LoadLocalizedText("english.json");
        }


    }

    public void LoadLocalizedText(string fileName)
    {

        // A fresh dictionary is made on each call, so loading another file replaces the table
        // instead of merging into it.
        localizedText = new Dictionary<string, string>();
        string filePath;
        string dataAsJson;
        if (Application.platform == RuntimePlatform.Android)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            // On Android, StreamingAssets sits inside the compressed package, so File cannot open
            // it. WWW fetches it instead, and the empty loop blocks until the download is done.
            WWW reader = new WWW(path);
            while (!reader.isDone)
            {

            }

            string persistentFilePath = Application.persistentDataPath + "/" + "db";

            if (string.IsNullOrEmpty(reader.error))
            {
                // The bytes are copied to a file named db so the shared File.Exists and
                // ReadAllText path below can read them; each load overwrites this file.
                File.WriteAllBytes(persistentFilePath, reader.bytes);

                filePath = persistentFilePath;
            }
            else
            {
                // A failed read writes no copy; the request's path is no file, so the missing-file
                // branch below reports it.
                filePath = path;
            }
            reader.Dispose();
        }
        else
        {
            filePath = Path.Combine(Application.streamingAssetsPath, fileName);

        }

        if (File.Exists(filePath))
        {
            dataAsJson = File.ReadAllText(filePath);
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length; i++)
            {
                // Dictionary.Add throws on a duplicate key, which would end the method with later
                // items unloaded and isReady not set.
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");


        }
        else
        {
            Debug.Log("Error, cannot find file");
        }
        // This is also set when the file is missing, so ready means loading was attempted, and
        // lookups then return the placeholder.
        isReady = true;
    }

    public string GetLocalizedValue(string key)
    {
        // An unknown key yields this fixed placeholder rather than null, so the UI shows a visible
        // marker text.
        string result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

}
