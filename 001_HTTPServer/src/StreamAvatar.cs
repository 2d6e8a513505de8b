/*
 * Holds one user's avatar as a Texture2D, starting from AvatarManager's default texture and
 * replacing it with a profile picture fetched from Facebook or Steam. Loading takes two steps.
 * First, LoadSocialNetworkingIDAsync finds the user's IDs (asking HTTPServer when neither is
 * known) and reads the picture URL from the profile JSON into m_avatarPath. Then LoadAsync or
 * LoadImmediate downloads the image. m_isReady means the process has finished, successfully or
 * not, and IsLoaded reports it. The avatar never unloads through reference counting; DeInit
 * unloads it explicitly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class StreamAvatar : StreamAsset<Texture2D>
{
    private int m_uID = 0;
    private string m_socialNetworkingID = string.Empty;
    private string m_steamId = string.Empty;
    private string m_avatarPath = string.Empty;
    /// <summary>
    /// Counts users separately from the base reference count; only IncUseCount, DecUseCount and
    /// GetUseCount touch it.
    /// </summary>
    private int m_useCount = 0;
    private bool m_isReady = false;
    private bool m_isLoading = false;
    private bool m_isGetSNIDReady = false;
    private DateTime m_createTime = DateTime.MinValue;

    public event Action<StreamAvatar> EventImageLoadFinish;

    public StreamAvatar(int uid) : base(string.Empty)
    {
        this.m_uID = uid;
        this.m_createTime = DateTime.Now;
        this.m_data = SingletonGameObject<AvatarManager>.Instance.GetDefaultTexture();
		
		// Uid -1 has no lookup to do, so the avatar is ready at once with the default texture.
		if (m_uID == -1)
		{
			m_isGetSNIDReady = true;
			m_isReady = true;
		}
    }

    [DebuggerStepThrough]
    protected override void Log(string msg, UnityEngine.Object context = null)
    {
    }

    public void DeInit()
    {
        this.Unload();
    }

    public void IncUseCount()
    {
        ++m_useCount;
    }

    public void DecUseCount()
    {
        --m_useCount;
    }

    public int GetUseCount()
    {
        return m_useCount;
    }

    public Texture2D GetAvatar()
    {
        return this.m_data;
    }

    public void LoadSocialNetworkingIDAsync()
    {
        m_isLoading = true;

        // Known IDs skip the server query and go straight to the profile lookup.
        if (SNid != string.Empty || SteamId != string.Empty)
        {
            LoadImagePathInside();

            return;
        }

        HTTPServer.Authentication.GetSocialNetworkID(m_uID, OnGetSocialNetworkIDServerRespond);
    }

    private void OnGetSocialNetworkIDServerRespond(bool result, string snID, string steamId)
    {
        m_isGetSNIDReady = true;
        // A failed query, or a user with neither ID, ends the process with the default texture.
        if (!result)
        {
            m_isLoading = false;
            m_isReady = true;
            return;
        }

        if (snID == string.Empty && steamId == string.Empty)
        {
            m_isLoading = false;
            m_isReady = true;
        }
        else
        {
            SNid = snID;
            SteamId = steamId;

            LoadImagePathInside();
        }
    }

    private void LoadImagePathInside()
    {
        SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadImagePathInsideAsync());
    }

    private void LoadImagePathFromTango()
    {
	}

    private IEnumerator LoadImagePathInsideAsync()
    {
        string url;

        // A Facebook ID takes precedence over a Steam ID when both are set.
        if (!string.IsNullOrEmpty(SNid))
        {
            url = GetFacebookUrl(SNid);
        }
        else
        {
            url = GetSteamUrl(SteamId);

        }

        WWW www = new WWW(url);

        yield return www;

        // A network error ends the process with no avatar path; otherwise the parser decides.
        if (www.error != null)
        {
            m_isReady = true;
        }
        else if (!string.IsNullOrEmpty(SNid))
        {
            ParseAnswerFacebook(www);
        }
        else
        {
            ParseAnswerSteam(www);
        }

        www.Dispose();
        m_isLoading = false;
    }

    /// <summary>
    /// Expects JSON with id and picture.data.url. A missing id, or one that differs from SNid, ends
    /// the process. When a URL is found, m_isReady stays false until the image itself is
    /// downloaded.
    /// </summary>
    private void ParseAnswerFacebook(WWW www)
    {
        byte[] array = www.bytes;
        string utfString = array.ToUTF8String();
        IDictionary dic = utfString.DictionaryFromJson();

        if (dic["id"] == null)
        {
            m_isReady = true;
            return;
        }

        string fid = dic["id"].ToString();

        if (fid != SNid)
        {
            m_isReady = true;
            return;
        }

        IDictionary picD = dic["picture"] as IDictionary;
        IDictionary picData = picD["data"] as IDictionary;
        m_avatarPath = picData["url"].ToString();

        // A silhouette picture is recorded through AvatarPath, whose setter marks the avatar
        // ready.
        if ((bool)picData["is_silhouette"])
        {
            AvatarPath = "Silhouette";
        }
    }

    /// <summary>
    /// Reads response.players[0].avatarfull. Any missing key, empty list or parse error lands in
    /// the catch and ends the process.
    /// </summary>
    private void ParseAnswerSteam(WWW www)
    {
        try
        {
            byte[] array = www.bytes;
            string utfString = array.ToUTF8String();
            IDictionary dic = utfString.DictionaryFromJson();
            IDictionary dicResponse = dic.GetDictionary("response");
            IList resResult = dicResponse.GetList("players");
            IDictionary dicResult = resResult[0] as IDictionary;

            string steamId = dicResult.GetString("steamid");
            if (steamId != SteamId)
                return;

            m_avatarPath = dicResult.GetString("avatarfull");
        }
        catch (Exception)
        {
            m_isReady = true;
        }
    }

    private string GetFacebookUrl(string fbId)
    {
        // Asks the Graph API only for a 128 by 128 square picture of the user.
        return @"https://graph.facebook.com/" + fbId + @"?fields=picture.width(128).height(128).type(square)";
    }

    private string GetSteamUrl(string steamId)
    {
        return @"http://api.steampowered.com/ISteamUser/GetPlayerSummaries/v0002/?key=YOUR_STEAM_API_KEY&steamids=" + steamId;
    }

    public override bool IsLoading()
    {
        return m_isLoading;
    }

    /// <summary>
    /// Unlike IsLoaded, this reports whether an image URL is known for a known ID. It is true as
    /// soon as a path is parsed, even before the image downloads.
    /// </summary>
    public bool IsReady()
    {
        return (this.SNid != string.Empty || this.SteamId != string.Empty) && (this.m_avatarPath != string.Empty);
    }

    /// <summary>
    /// Blocks the calling thread, spinning until the download completes, then takes its texture.
    /// </summary>
    public override void LoadImmediate()
    {
        WWW www = new WWW(m_avatarPath);
        m_isLoading = true;
        while (!www.isDone)
        {
        }
		
        this.m_data = www.texture;

        m_isReady = true;
        m_isLoading = false;
    }

    protected override IEnumerator LoadAsyncInside()
    {
        WWW www = new WWW(m_avatarPath);
        m_isLoading = true;

        yield return www;

        // On an error or a null texture, the current texture (normally the default) is kept. Ready
        // is set and the event is raised either way.
        if (www.error == null)
        {
            if (www.texture != null)
            {
                m_data = www.texture;
            }
        }

        m_isReady = true;
        m_isLoading = false;

        this.EventImageLoadFinish.SafeInvoke(this);
    }

    protected override void Unload()
    {
        m_isReady = false;

        // The default texture is shared by all avatars, so it is never destroyed. Only a
        // downloaded texture is destroyed, after which the default is restored.
        if (this.m_data == SingletonGameObject<AvatarManager>.Instance.GetDefaultTexture())
        {
            return;
        }

        Object.Destroy(this.m_data);
        this.m_data = SingletonGameObject<AvatarManager>.Instance.GetDefaultTexture();
    }

    /// <summary>
    /// A reference count reaching zero never unloads an avatar.
    /// </summary>
    protected override bool IsAutoUnload()
    {
        return false;
    }

    public override bool IsLoaded()
    {
        return m_isReady;
    }

    public int Uid
    {
        get { return m_uID; }
        private set { m_uID = value; }
    }

    public bool SNIDReady
    {
        get { return m_isGetSNIDReady; }
        set { m_isGetSNIDReady = value; }
    }

    public string SNid
    {
        get { return m_socialNetworkingID; }
        set { m_socialNetworkingID = value; }
    }

    public string SteamId
    {
        get { return m_steamId; }
        set { m_steamId = value; }
    }

    public string AvatarPath
    {
        get { return m_avatarPath; }
        set 
        { 
            m_avatarPath = value;
            // The literal Silhouette marks the avatar finished without a real image path.
            if (value == "Silhouette")
            {
                m_isReady = true;
            }
        }
    }

    public DateTime CreateTime
    {
        get{ return m_createTime; }
        set { m_createTime = value; }
    }

}
