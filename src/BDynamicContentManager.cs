/*
 * Holds the content config that decides which hats, skins and characters stay locked or classified
 * until a date, and which IntellectualProperty is featured. The static CMSInfo starts as an empty
 * config, so every query answers unlocked and External until a file loads. Start waits 0.1 s and
 * checks for internet. When online it downloads the config and caches any text that parses to
 * persistentDataPath. Offline or on failure it reads that cache and falls back to the bundled
 * Resources copy, which it also writes to disk.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public class BDynamicContentManager : MonoBehaviour
{
    [Serializable]
    public class ConfigFile
    {
        [Serializable]
        public class ConfigItem
        {
            public string key;
            /// <summary>
            /// Read with DateTime.Parse and compared against DateTime.UtcNow in isItemLocked.
            /// </summary>
            public string unlockDate;
        }

        public ConfigItem[] lockedHats;

        public ConfigItem[] lockedSkins;

        public ConfigItem[] lockedCharacters;

        public string featuredIP;

        public ConfigItem[] classified;

        public bool IsHatLocked(Hat _hat)
        {
            return isItemLocked(lockedHats, item => (Utilities.GetEnum<Hat>(item.key) == _hat));
        }

        public bool IsSkinLocked(string _skin)
        {
            return isItemLocked(lockedSkins, item => (item.key == _skin));
        }

        public bool IsCharacterLocked(Character _char)
        {
            return isItemLocked(lockedCharacters, item => (Utilities.GetEnum<Character>(item.key) == _char));
        }

        public bool IsIPFeatured(IntellectualProperty _ip)
        {
            try
            {
                // A featuredIP that fails to convert to the enum is caught and counts as not
                // featured.
                return !string.IsNullOrEmpty(featuredIP) && Utilities.GetEnum<IntellectualProperty>(featuredIP) == _ip;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns External both when the field is empty and when it fails to convert.
        /// </summary>
        public IntellectualProperty GetFeaturedIP()
        {
            if (!string.IsNullOrEmpty(featuredIP))
            {
                try
                {
                    return Utilities.GetEnum<IntellectualProperty>(featuredIP);
                }
                catch
                {
                }

                return IntellectualProperty.External;
            }

            return IntellectualProperty.External;
        }

        /// <summary>
        /// Uses the same date rule, so a character counts as classified only until its date passes.
        /// </summary>
        public bool IsCharacterClassified(Character _char)
        {
            return isItemLocked(classified, item => (Utilities.GetEnum<Character>(item.key) == _char));
        }

        /// <summary>
        /// A null array or no matching entry means unlocked. SingleOrDefault throws if two entries
        /// match, so keys must be unique within an array. An entry dated in the future returns
        /// true, and one dated in the past returns false.
        /// </summary>
        private static bool isItemLocked(ConfigItem[] _collection, Func<ConfigItem, bool> _checker)
        {
            if (_collection != null)
            {
                var matchingItem = _collection.SingleOrDefault(_checker);

                if (matchingItem != null)
                {
                    DateTime unlockTime = DateTime.Parse(matchingItem.unlockDate);

                    DateTime utcNow = DateTime.UtcNow;

                    return (utcNow < unlockTime);
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Replaced as a whole by each successful parse.
    /// </summary>
    public static ConfigFile CMSInfo { get; private set; }

    private static string filePath { get { return Application.persistentDataPath + "/dcm.json.txt"; } }

    /// <summary>
    /// Unset arrays stay null and featuredIP empty, which isItemLocked and GetFeaturedIP treat as
    /// nothing locked and External.
    /// </summary>
    static BDynamicContentManager()
    {
        CMSInfo = new ConfigFile();
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(.1f);

        StartCoroutine(BInternetConnection.IsInternetAvailable((isConnected) =>
        {
            if (isConnected)
                StartCoroutine(getConfig());
            else
                loadLocalConfigFile();
        }));
    }

    private IEnumerator getConfig()
    {
        WWW www = new WWW(Utilities.URLAntiCacheRandomizer("http://content.example/games/party-dash/dcm.json"));

        yield return www;

        // Parsing runs only when the request reported no error; a body that fails to parse also
        // falls back to the local copy.
        var success = string.IsNullOrEmpty(www.error) && stringToConfigFile(www.text);

        // Only text that parsed is cached, so the disk holds the last good download.
        if (success)
            saveBackToDisk(www.text);
        else
            loadLocalConfigFile();
    }

    private void saveBackToDisk(string _data)
    {
        File.WriteAllText(filePath, _data);
    }

    private void loadLocalConfigFile()
    {
        bool loadedCorrectly = false;

        if (File.Exists(filePath))
        {
            string data = File.ReadAllText(filePath);
            loadedCorrectly = stringToConfigFile(data);
        }

        // A missing file or bad content both fall through to the bundled asset.
        if (!loadedCorrectly)
            loadFromResourcesAndSaveToDisk();
    }

    private void loadFromResourcesAndSaveToDisk()
    {
        TextAsset asset = Resources.Load<TextAsset>("dcm.json");
        stringToConfigFile(asset.text);
        // The bundled copy overwrites the cache, so the next offline start reads it from disk.
        saveBackToDisk(asset.text);
    }

    /// <summary>
    /// A parse that throws or gives null leaves CMSInfo unchanged and returns false.
    /// </summary>
    private static bool stringToConfigFile(string _data)
    {
        ConfigFile file = null;

        try
        {
            file = JsonUtility.FromJson<ConfigFile>(_data);
        }
        catch
        {
        }

        if (file != null)
        {
            CMSInfo = file;
            return true;
        }

        return false;
    }

}
