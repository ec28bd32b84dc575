/*
 * Loads and saves the player's GameData as XML through XmlSaver, optionally encrypted, in a file
 * under Application.persistentDataPath named after the bundle identifier. Awake builds reset data
 * stamped with the device's unique identifier and then calls Load. Load keeps the saved copy only
 * if it carries that same identifier. A file from another device or one that fails to load is
 * replaced by reset data written back at once, and a missing file sets isFirstLaunch and writes
 * the defaults.
 */
using System;
using CyroLio.Util;
using UnityEngine;

namespace Digger
{
    public class GameDataManager : MonoBehaviour
    {
        public GameData gameData;
        public bool isFirstLaunch;

        private XmlSaver xs = new XmlSaver(); //序列化和反序列化实例化

        //encrypt
        public bool usingEncrypt = true;
        public string encrypt32ByteKey = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";

        //Property
        public string DataFileFullPath
        {
            get { return GetDataPath() + '/' + BuildDataFileName(); }
        }

        // Methods
        public void Awake()
        {
            isFirstLaunch = false;
            gameData = new GameData();
            gameData.Reset(true);
            gameData.key = SystemInfo.deviceUniqueIdentifier;
            Load();
        }

        private static string BuildDataFileName()
        {
            // Spaces become underscores and the result is lowercased; e.g. bundle id "A B" gives
            // "a_b_save.dat".
            return string.Format("{0}_save.dat", Application.bundleIdentifier.Replace(" ", "_").ToLower());
        }

        public void Save()
        {
            string filepath = GetDataPath() + '/' + BuildDataFileName();
            // Save and Load must use the same usingEncrypt and key, or the next Load fails and the
            // data is reset.
            xs.EnableEncrypt = usingEncrypt;
            var xmlString = xs.SerializeObject(gameData, typeof(GameData));
            xs.CreateXML(filepath, xmlString, encrypt32ByteKey);
        }

        public void Load()
        {
            gameData = new GameData();
            gameData.Reset(false);
            gameData.key = SystemInfo.deviceUniqueIdentifier;
            var filepath = GetDataPath() + '/' + BuildDataFileName();
            if (xs.hasFile(filepath))
            {
                try
                {
                    xs.EnableEncrypt = usingEncrypt;
                    var xmlString = xs.LoadXML(filepath, encrypt32ByteKey);
                    var xmlObjGameData = xs.DeserializeObject(xmlString, typeof(GameData)) as GameData;
                    // Matching on the device identifier means a save copied from another device is
                    // thrown away rather than loaded.
                    if (xmlObjGameData.key == gameData.key)
                    {
                        // this is my phone's data
                        gameData = xmlObjGameData;
                    }
                    else
                    {
                        // there is another data file, do not user it.
                        gameData.Reset(true);
                        Save();
                    }
                }
                catch (Exception e)
                {
                    // possible for broken file, just reset it;
                    gameData.Reset(true);
                    // Any exception reading or deserializing lands here, including the
                    // NullReferenceException from a null as-cast result, and the file is
                    // overwritten with reset data.
                    Save();
                }
            }
            else
            {
                // not exist, create new one
                isFirstLaunch = true;
                // Only this branch sets isFirstLaunch; a discarded or unreadable file does not
                // count as a first launch.
                Save();
            }
        }

        private static string GetDataPath()
        {
            return Application.persistentDataPath;
        }
    }
}
