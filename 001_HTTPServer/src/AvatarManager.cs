/*
 * Caches avatar records per user and loads their images in the background with a cap on parallel
 * loads. On the first GetAvatar call, the encrypted save file is read into m_list. Each lookup
 * also appends the found or new avatar to m_loadedList, which Update scans. Update starts image or
 * social-network-id loads on a timer and trims m_loadedList once it grows past a limit. Save
 * writes only avatars whose image is loaded. Clear drops old entries and caps the record count.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class AvatarManager : SingletonGameObject<AvatarManager>
{
    [SerializeField]
    private string m_defImagePath    = "Textures/GUI/avatar";
    [SerializeField]
    private int    m_avatarLifeTime  = 7; // days
    [SerializeField]
    private int    m_maxBaseCount    = 1000;
    [SerializeField]
    private int    m_maxLoadCount    = 30;
    [SerializeField]
    private float  m_requestTime     = 7; // seconds
    [SerializeField]
    private int    m_maxLoads        = 5;

    private Texture2D m_image;
    /// <summary>
    /// All known avatar records, newest first, because new ones are inserted at index 0.
    /// </summary>
    private List<StreamAvatar> m_list = new List<StreamAvatar>();
    private List<StreamAvatar> m_loadedList = new List<StreamAvatar>();
    /// <summary>
    /// Time, in real seconds since startup, of the last load pass in Update.
    /// </summary>
    private float m_delta;
    private int m_curLoads = 0;
    /// <summary>
    /// Set after the first lazy Load, so that Save does not overwrite the file before it has been
    /// read.
    /// </summary>
    private bool m_isLoaded;
	
	[Conditional("DEBUG_AVATAR_MANAGER")]
	[DebuggerStepThrough]
	private void Log(string msg)
	{
		DebugUtils.Log(msg);
	}

    /// <summary>
    /// Creates the save file if it is missing, so the later Load has a file to open. Then it picks
    /// the high- or low-detail default avatar texture from the quality setting.
    /// </summary>
    protected override void Init()
    {
        string path = GetSavePath();
        bool isFileExist = File.Exists(path);
        if (!isFileExist)
        {
            try
            {
                byte[] saveData = new byte[4];
                //  Делаем файл невалидным
                saveData = EncryptData(saveData);
                using (FileStream fs = File.Create(path))
                {
                    fs.Write(saveData, 0, saveData.Length);
                }
            }
            catch (Exception e)
            {
                Assert.Throw("Error while saving  avatar db! " + e);
            }
        }
        
        if (QualityManager.Instance.GetQuality().m_highTextureHud)
        {
            m_image = ResourcesProvider.LoadSync(m_defImagePath + "_H", typeof(Texture2D)) as Texture2D;   
        }
        else
        {
            m_image = ResourcesProvider.LoadSync(m_defImagePath + "_L", typeof(Texture2D)) as Texture2D;   
        }
    }

    protected override void DeInit()
    {
        ClearAllAvatars();
        ResourcesProvider.UnloadAsset(m_image);
    }

    public void Update()
    {
        // Once the list holds more than m_maxLoadCount entries, images with no references are
        // unloaded and entries with zero use count are removed. The index advances only when an
        // entry stays, so no entry is skipped after a RemoveAt.
        if (m_loadedList.Count > m_maxLoadCount)
        {
            for (int i = 0; i < m_loadedList.Count; )
            {
                if (m_loadedList[i].GetRefCount() == 0 && m_loadedList[i].IsLoaded())
                {
                    m_loadedList[i].TryUnload(false);
                }
                if (m_loadedList[i].GetUseCount() == 0)
                {
                    m_loadedList.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
        
        // Runs every m_requestTime seconds. Avatars that are unreferenced or already loaded are
        // skipped. A ready avatar starts an image load if it is not loading and a load slot is
        // free. An avatar that is not ready first fetches its social networking id.
        if (Time.realtimeSinceStartup - m_delta >= m_requestTime)
        {
            foreach (StreamAvatar toLoad in m_loadedList)
            {
                if (toLoad.GetRefCount() == 0)
                {
                    continue;
                }
                if (toLoad.IsLoaded())
                {
                    continue;
                }
                if (toLoad.IsReady())
                {
                    // OnImageLoadFinish gives the slot back by decrementing m_curLoads.
                    if (!toLoad.IsLoading() && m_curLoads != m_maxLoads)
                    {
                        toLoad.EventImageLoadFinish += OnImageLoadFinish;
                        toLoad.LoadAsync();
                        m_curLoads++;
                    }
                }
                else if (!toLoad.IsLoading())
                {
                    toLoad.LoadSocialNetworkingIDAsync();
                }
            }
            m_delta = Time.realtimeSinceStartup;
        }
    }

    public static void ClearSaveData()
    {
        string savePath = GetSavePath();
        File.Delete(savePath);
    }

    #region cache

    /// <summary>
    /// Loads the cache on first use and searches m_list by user id. A new record is created at the
    /// front when nothing matches. The result is appended to m_loadedList on every call, including
    /// repeat lookups.
    /// </summary>
    public StreamAvatar GetAvatar(int userID)
    {
        if (!m_isLoaded)
        {
            Load();
            m_isLoaded = true;
        }

        foreach (StreamAvatar avatar in m_list)
        {
            if (avatar.Uid == userID)
            {
                m_loadedList.Add(avatar);
                return avatar;
            }
        }
        StreamAvatar newAvatar = new StreamAvatar(userID);
        m_list.Insert(0, newAvatar);
        m_loadedList.Add(newAvatar);
        return newAvatar;
    }

    /// <summary>
    /// Matches on the social-network id when it is non-empty, or on the user id unless the record's
    /// id is -1. The first record in list order that matches wins.
    /// </summary>
    public StreamAvatar GetAvatar(int userID, string snID)
    {
        if (!m_isLoaded)
        {
            Load();
            m_isLoaded = true;
        }

        foreach (StreamAvatar avatar in m_list)
        {
            if ((avatar.SNid == snID && !string.IsNullOrEmpty(snID)) ||
                (avatar.Uid == userID && avatar.Uid != -1))
            {
                m_loadedList.Add(avatar);
                return avatar;
            }
        }
        StreamAvatar newAvatar = new StreamAvatar(userID);
        m_list.Insert(0, newAvatar);
        m_loadedList.Add(newAvatar);
        return newAvatar;
    }
    
    public void Save()
    {
        // Сохранения игры нет. Ничего не грузили и не редактировали. Сохранение не требуется
        if (!m_isLoaded)
        {
            return;
        }
        try
        {
            // The file layout is a count followed by, for each loaded avatar, its uid, SNid,
            // SteamId, AvatarPath, CreateTime as binary ticks and SNIDReady. Load reads the fields
            // back in the same order.
            byte[] saveData = ConvertToArray();
            saveData = EncryptData(saveData);

            using (FileStream fs = File.Create(GetSavePath()))
            {
                fs.Write(saveData, 0, saveData.Length);
            }
        }
        catch (Exception e)
        {
            Assert.Throw("Error while saving  avatar db! " + e);
        }
    }

    /// <summary>
    /// Replaces the whole cache with the decrypted file contents. On any exception the error is
    /// reported, and the records read before the failure stay in m_list.
    /// </summary>
    public void Load()
    {
        string path = GetSavePath();
        ClearAllAvatars();

        try
        {
            byte[] cryptoData = null;
            using (FileStream fs = File.OpenRead(path))
            {
                int fileSize = Convert.ToInt32(fs.Length);
                cryptoData = new byte[fileSize];
                fs.Read(cryptoData, 0, fileSize);
            }

            byte[] data = DecryptData(cryptoData);
            MemoryStream memoryStream = new MemoryStream(data);
            using (BinaryReader reader = new BinaryReader(memoryStream))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    StreamAvatar avatar = new StreamAvatar(reader.ReadInt32());
                    avatar.SNid = reader.ReadString();
                    avatar.SteamId = reader.ReadString();
                    avatar.AvatarPath = reader.ReadString();
                    long time = reader.ReadInt64();
                    avatar.CreateTime = DateTime.FromBinary(time);
                    avatar.SNIDReady = reader.ReadBoolean();
                    m_list.Add(avatar);
                }
            }
        }
        catch (Exception e)
        {
            Assert.Throw("Error while loading avatars! " + e);
        }
    }

    /// <summary>
    /// An age is only counted in whole days. With the limit of 7, a record 7 days and 23 hours old
    /// has Days = 7 and is kept. After that, the records beyond m_maxBaseCount at the end of the
    /// list are removed, which keeps the newest ones.
    /// </summary>
    public void Clear()
    {
        DateTime now = DateTime.Now;
        TimeSpan diff;
        for (int i = 0; i < m_list.Count; )
        {
            diff = now - m_list[i].CreateTime;
            if (diff.Days > m_avatarLifeTime)
            {
                m_list[i].DeInit();
                m_loadedList.Remove(m_list[i]);
                m_list.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (m_list.Count > m_maxBaseCount)
        {
            for (int i = m_maxBaseCount; i < m_list.Count; ++i)
            {
                m_list[i].DeInit();
            }
            m_list.RemoveRange(m_maxBaseCount, m_list.Count - m_maxBaseCount);
        }
    }

    #endregion

    public Texture2D GetDefaultTexture()
    {
        return m_image;
    }

    private byte[] ConvertToArray()
    {
        byte[] result;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            BinaryWriter writer = new BinaryWriter(memoryStream);

            // Counted in a first pass so that the header matches the number of records the second
            // pass writes.
            int count = 0;
            foreach (StreamAvatar avatar in m_list)
            {
                if (avatar.IsLoaded())
                {
                    ++count;
                }
            }
            writer.Write(count);
            foreach (StreamAvatar avatar in m_list)
            {
                if (!avatar.IsLoaded())
                {
                    continue;
                }
                writer.Write(avatar.Uid);
                writer.Write(avatar.SNid);
                writer.Write(avatar.SteamId);
                writer.Write(avatar.AvatarPath);
                writer.Write(avatar.CreateTime.ToBinary());
                writer.Write(avatar.SNIDReady);
            }

            result = memoryStream.ToArray();
        }
        return result;
    }

    private void ClearAllAvatars()
    {
        foreach (StreamAvatar avatar in m_list)
        {
            avatar.DeInit();
        }
        m_loadedList.Clear();
        m_list.Clear();
    }

    private byte[] EncryptData(byte[] data)
    {
        return IGCryptoUtils.Encrypt(data, IGCryptoUtils.DataType.SaveFile);
    }

    private byte[] DecryptData(byte[] cryptoData)
    {
        return IGCryptoUtils.Decrypt(cryptoData, IGCryptoUtils.DataType.SaveFile);
    }

    private static string GetSavePath()
    {
        return StringUtils.SavePath() + "avatar_save.dat";
    }

    /// <summary>
    /// Detaches itself and frees the load slot taken in Update.
    /// </summary>
    private void OnImageLoadFinish(StreamAvatar avatar)
    {
        avatar.EventImageLoadFinish -= OnImageLoadFinish;
        m_curLoads--;
    }
}
