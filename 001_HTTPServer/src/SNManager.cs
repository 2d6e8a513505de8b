/*
 * Connects the game to the Facebook and Twitter plugins for Android. Public calls start logins,
 * graph requests, server calls and dialogs, and the plugin callbacks subscribed in Init write the
 * profile's current settings or queue event raisers. A Facebook login first stores the access
 * token, then asks the graph for "me" to store the social id, save the profile and ask the game's
 * server for gifts, and only after that runs the caller's callback. Three fields link separate
 * calls: m_onLogined joins Login to the session callback, m_pendingDialog joins a dialog to its
 * completion or failure, and m_results joins every callback to Update. Init has to run first,
 * because it initialises both plugins and subscribes the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Prime31;
using UnityEngine;

/// <summary>
/// The player's social networks: the Facebook session (login, token and social id in the current
/// settings, gifts from friends kept on the game's server, sharing, invites, the page like) and the
/// Twitter account (login, posts). Results of the networks' dialogs reach the static events on the
/// next frame, so a caller may subscribe right after starting the dialog.
/// </summary>
public class SNManager : SingletonGameObject<SNManager>
{
    /// <summary>
    /// Raised with true only when a feed dialog comes back with a post or request id; it gets false
    /// when the player is not logged in, or when the dialog is cancelled, fails or is replaced.
    /// </summary>
    public static event Action<bool> OnFacebookSharing;
    public static event Action OnFriendsInvited;
    public static event Action OnFriendsNotInvited;
    public static event Action TwitterLoginDidFailEvent;
    public static event Action TwitterLoginSuccessEvent;
    public static event Action UpdateTwitterPostFailEvent;
    public static event Action UpdateTwitterPostSuccessEvent;

    /// <summary>
    /// The Facebook plugin reports every dialog through the same two callbacks, so this records
    /// which kind is open. With None, a completion or failure raises no event.
    /// </summary>
    private enum DialogType
    {
        None,
        Share,
        Invite
    }

    /// <summary>
    /// Asked for only when Login finds no valid session.
    /// </summary>
    private static readonly string[] sm_readPermissions = new string[] { "public_profile", "user_friends", "user_likes" };

    [SerializeField]
    private string m_facebookPageUrl = string.Empty;
    /// <summary>
    /// Appended to the graph path "me/likes/" by CheckIsLikeIt.
    /// </summary>
    [SerializeField]
    private string m_facebookPageId = string.Empty;
    [SerializeField]
    private string m_inviteMessageId = "inviteTextID";
    [SerializeField]
    private string m_socialGladiatorTag = string.Empty;
    [SerializeField]
    private string m_twitterConsumerKey = string.Empty;
    [SerializeField]
    private string m_twitterConsumerSecret = string.Empty;

    /// <summary>
    /// Holds one callback at most, so a second Login before the session opens replaces the first.
    /// Login failure and Logout clear it. OnSessionOpened takes it out before the "me" request, and
    /// it is lost if that request fails.
    /// </summary>
    private Action m_onLogined;
    private DialogType m_pendingDialog = DialogType.None;
    /// <summary>
    /// Social ids of gift senders, with no duplicates and no empty ids. Logout, ClearGifts and a
    /// lost session with a stored token empty it.
    /// </summary>
    private List<string> m_newGifts = new List<string>();
    private Queue<Action> m_results = new Queue<Action>();

    public string SocialGladiatorTag
    {
        get { return m_socialGladiatorTag; }
    }

    public bool IsTwitterLoggined
    {
        get { return TwitterAndroid.isLoggedIn(); }
    }

    /// <summary>
    /// Calls to this method, including the building of their string arguments, are compiled in only
    /// when DEBUG_SN_MANAGER is defined.
    /// </summary>
    [Conditional("DEBUG_SN_MANAGER")]
    private void Log(string message)
    {
    }

    protected override void Init()
    {
        base.Init();

        FacebookManager.sessionOpenedEvent += OnSessionOpened;
        FacebookManager.loginFailedEvent += OnLoginFailed;
        FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompleted;
        FacebookManager.dialogFailedEvent += OnDialogFailed;
        TwitterManager.loginSucceededEvent += OnTwitterLoginSucceeded;
        TwitterManager.loginFailedEvent += OnTwitterLoginFailed;
        TwitterManager.requestDidFinishEvent += OnTwitterRequestFinished;
        TwitterManager.requestDidFailEvent += OnTwitterRequestFailed;

        FacebookAndroid.init();
        TwitterAndroid.init(m_twitterConsumerKey, m_twitterConsumerSecret);
    }

    protected override void DeInit()
    {
        // The plugin events are static and hold delegates to this instance, so without these
        // removals a destroyed manager would still be called.
        TwitterManager.requestDidFailEvent -= OnTwitterRequestFailed;
        TwitterManager.requestDidFinishEvent -= OnTwitterRequestFinished;
        TwitterManager.loginFailedEvent -= OnTwitterLoginFailed;
        TwitterManager.loginSucceededEvent -= OnTwitterLoginSucceeded;
        FacebookManager.dialogFailedEvent -= OnDialogFailed;
        FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
        FacebookManager.loginFailedEvent -= OnLoginFailed;
        FacebookManager.sessionOpenedEvent -= OnSessionOpened;

        base.DeInit();
    }

    private void Update()
    {
        // Only the results queued before this frame run now; a result queued by one of them waits
        // for the next frame.
        int count = m_results.Count;
        for (int i = 0; i < count; i++)
        {
            m_results.Dequeue()();
        }
    }

    #region Facebook session

    public bool IsSessionValid()
    {
        return FacebookAndroid.isSessionValid();
    }

    /// <summary>
    /// Logged in means a valid session whose token the game's server also knows.
    /// </summary>
    public bool IsLoggedIn()
    {
        // A valid session counts as logged out while the stored token is empty, for example before
        // OnSessionOpened or CheckUserData has stored it.
        return IsSessionValid() && !string.IsNullOrEmpty(SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetFBToken());
    }

    /// <summary>
    /// onLogined runs once the session is open and the player's social id is known; a failed
    /// login drops it.
    /// </summary>
    public void Login(Action onLogined)
    {
        m_onLogined = onLogined;
        if (IsSessionValid())
        {
            // With a session already open, no login dialog appears. The token refresh and the "me"
            // request start at once, inside this call.
            OnSessionOpened();
            return;
        }

        FacebookAndroid.loginWithReadPermissions(sm_readPermissions);
    }

    public void LoginAndShowSite()
    {
        if (IsLoggedIn())
        {
            ShowFacebookSite();
            return;
        }

        // Here the site opens only after the "me" request succeeds, since ShowFacebookSite becomes
        // the login callback.
        Login(ShowFacebookSite);
    }

    public void Logout()
    {
        FacebookAndroid.logout();
        CurrentSettings settings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
        // Clearing the token makes IsLoggedIn false at once, even before the plugin's logout
        // completes.
        settings.SetFBToken(string.Empty);
        settings.SetUID(string.Empty);
        m_newGifts.Clear();
        m_onLogined = null;
        SingletonGameObject<Profile>.Instance.SaveAll();
    }

    /// <summary>
    /// Brings the stored token and social id in line with the session, then asks the server for
    /// new gifts. A lost session clears the stored token.
    /// </summary>
    public void CheckUserData()
    {
        CurrentSettings settings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
        if (!IsSessionValid())
        {
            // The stored social id is kept here. The gifts are cleared only when a token had been
            // stored.
            if (!string.IsNullOrEmpty(settings.GetFBToken()))
            {
                settings.SetFBToken(string.Empty);
                m_newGifts.Clear();
            }
            return;
        }

        settings.SetFBToken(FacebookAndroid.getAccessToken());
        // Refreshes the stored social id and the gift list without a callback.
        RequestOwnInfo(null);
    }

    private void OnSessionOpened()
    {
        Log("session opened");
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetFBToken(FacebookAndroid.getAccessToken());

        // Cleared before the request, so a Login made while the request runs keeps its own
        // callback, and this one runs at most once.
        Action onLogined = m_onLogined;
        m_onLogined = null;
        RequestOwnInfo(onLogined);
    }

    private void OnLoginFailed(string error)
    {
        Log("login failed: " + error);
        m_onLogined = null;
    }

    private void RequestOwnInfo(Action onDone)
    {
        Facebook.instance.graphRequest("me", HTTPVerb.GET, (string error, object result) =>
        {
            IDictionary me = result as IDictionary;
            // On an error, a non-dictionary result or a missing id, nothing is stored and onDone
            // never runs.
            if (error != null || me == null || me["id"] == null)
            {
                Log("own info failed: " + error);
                return;
            }

            // The social id is saved before the gift request and onDone, so onDone already sees
            // it. The gifts arrive later.
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetUID(me["id"].ToString());
            SingletonGameObject<Profile>.Instance.SaveAll();
            RequestGifts();
            onDone.SafeInvoke();
        });
    }

    /// <summary>
    /// Name of the player with this social id, as (isSuccess, snId, name).
    /// </summary>
    public void GetPlayerSNInfo(string snId, Action<bool, string, string> callback)
    {
        Facebook.instance.graphRequest(snId, HTTPVerb.GET, (string error, object result) =>
        {
            IDictionary info = result as IDictionary;
            // Any failure reports false with an empty name. snId goes back in both cases so a
            // caller can match answers to several requests.
            if (error != null || info == null || info["name"] == null)
            {
                callback.SafeInvoke(false, snId, string.Empty);
                return;
            }

            callback.SafeInvoke(true, snId, info["name"].ToString());
        });
    }

    #endregion

    #region Gifts

    public string[] GetNewGifts()
    {
        // A copy, so callers cannot change the stored list.
        return m_newGifts.ToArray();
    }

    public void ClearGifts()
    {
        m_newGifts.Clear();
    }

    /// <summary>
    /// Tells the server the gifts shown to the player were taken.
    /// </summary>
    public void AcceptGifts()
    {
        // The local gift list is left as it is here. The server's answer is only logged.
        if (!IsLoggedIn())
        {
            return;
        }

        HTTPServer.Facebook.AcceptGifts((bool isSuccess) => Log("gifts accepted: " + isSuccess));
    }

    private void RequestGifts()
    {
        HTTPServer.Facebook.GetGifts((bool isSuccess, IList uids) =>
        {
            if (!isSuccess || uids == null)
            {
                return;
            }

            // Merges into the existing list. For example, stored [a] and a server answer of [a,
            // null, b] give [a, b]: null turns into an empty id and is skipped, and a is already
            // present.
            foreach (object uid in uids)
            {
                string id = uid != null ? uid.ToString() : string.Empty;
                if (id.Length > 0 && !m_newGifts.Contains(id))
                {
                    m_newGifts.Add(id);
                }
            }
        });
    }

    #endregion

    #region Facebook page and dialogs

    public void ShowFacebookSite()
    {
        if (string.IsNullOrEmpty(m_facebookPageUrl))
        {
            return;
        }

        Application.OpenURL(m_facebookPageUrl);
    }

    /// <summary>
    /// Marks the page as liked in the settings once the network lists the like.
    /// </summary>
    public void CheckIsLikeIt()
    {
        if (!IsLoggedIn())
        {
            return;
        }

        Facebook.instance.graphRequest("me/likes/" + m_facebookPageId, HTTPVerb.GET, (string error, object result) =>
        {
            IDictionary answer = result as IDictionary;
            IList likes = answer != null ? answer["data"] as IList : null;
            // Any non-empty data list counts as a like. An error or an empty list leaves the
            // setting untouched, so it is never reset to 0.
            if (error != null || likes == null || likes.Count == 0)
            {
                return;
            }

            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetLickedInFacebook(1);
            SingletonGameObject<Profile>.Instance.SaveAll();
        });
    }

    /// <summary>
    /// Runs the like award (it logs in first when needed and pays once).
    /// </summary>
    public void GiftForLikeFacebook()
    {
        // The coroutine runs on this object, so Unity stops it if this GameObject is disabled or
        // destroyed.
        StartCoroutine(SingletonGameObject<Profile>.Instance.GetAwards().AwardLike());
    }

    public void Share(string message)
    {
        if (!IsLoggedIn())
        {
            // No dialog opens. The failure arrives through the queue like a dialog result.
            QueueResult(() => OnFacebookSharing.SafeInvoke(false));
            return;
        }

        var parameters = new Dictionary<string, string>();
        parameters.Add("description", message);
        ShowDialog(DialogType.Share, "feed", parameters);
    }

    public void InviteFriendsDialog()
    {
        // Unlike InviteFriends, this does not check the login and sends no "to" list.
        var parameters = new Dictionary<string, string>();
        parameters.Add("message", m_inviteMessageId.Translate());
        ShowDialog(DialogType.Invite, "apprequests", parameters);
    }

    public void InviteFriends(string[] uids)
    {
        if (uids == null || uids.Length == 0 || !IsLoggedIn())
        {
            QueueResult(() => OnFriendsNotInvited.SafeInvoke());
            return;
        }

        var parameters = new Dictionary<string, string>();
        parameters.Add("message", m_inviteMessageId.Translate());
        // Recipients go as one comma-separated value, so {"1", "2"} becomes "1,2".
        parameters.Add("to", string.Join(",", uids));
        ShowDialog(DialogType.Invite, "apprequests", parameters);
    }

    /// <summary>
    /// Posts an unlocked achievement on the player's wall when logged in.
    /// </summary>
    public void PostMessage(Achievement achievement)
    {
        if (achievement == null || !IsLoggedIn())
        {
            return;
        }

        var parameters = new Dictionary<string, object>();
        parameters.Add("message", achievement.GetName());
        parameters.Add("description", achievement.GetDescription());
        // The result is only logged and raises no event.
        Facebook.instance.graphRequest("me/feed", HTTPVerb.POST, parameters, (string error, object result) =>
        {
            Log("achievement posted: " + (error ?? "ok"));
        });
    }

    private void ShowDialog(DialogType type, string dialog, Dictionary<string, string> parameters)
    {
        // A dialog still open is answered as failed before the next one starts.
        if (m_pendingDialog != DialogType.None)
        {
            OnDialogFailed("replaced by another dialog");
        }

        // Set only after the old dialog has been failed, so that failure raises the old dialog's
        // event.
        m_pendingDialog = type;
        FacebookAndroid.showDialog(dialog, parameters);
    }

    private void OnDialogCompleted(string url)
    {
        // A dialog closed without posting comes back without a post or request id.
        bool isDone = !string.IsNullOrEmpty(url) && (url.Contains("post_id") || url.Contains("request"));
        if (!isDone)
        {
            OnDialogFailed("cancelled");
            return;
        }

        // Either marker counts for either kind. After Share, a url containing "post_id" raises
        // OnFacebookSharing(true). After Invite, one containing "request" raises OnFriendsInvited.
        DialogType type = m_pendingDialog;
        m_pendingDialog = DialogType.None;
        switch (type)
        {
            case DialogType.Share:
                QueueResult(() => OnFacebookSharing.SafeInvoke(true));
                break;
            case DialogType.Invite:
                QueueResult(() => OnFriendsInvited.SafeInvoke());
                break;
        }
    }

    /// <summary>
    /// Called by the plugin, by ShowDialog when a dialog is replaced and by OnDialogCompleted on a
    /// cancel. With no dialog pending, it only logs.
    /// </summary>
    private void OnDialogFailed(string error)
    {
        Log("dialog failed: " + error);
        DialogType type = m_pendingDialog;
        m_pendingDialog = DialogType.None;
        switch (type)
        {
            case DialogType.Share:
                QueueResult(() => OnFacebookSharing.SafeInvoke(false));
                break;
            case DialogType.Invite:
                QueueResult(() => OnFriendsNotInvited.SafeInvoke());
                break;
        }
    }

    #endregion

    #region Twitter

    public void ShowTwitterLogingDialog()
    {
        TwitterAndroid.showLoginDialog();
    }

    public void LogOutTwitter()
    {
        TwitterAndroid.logout();
    }

    public void UpdatePostAtTwitter(string message)
    {
        // Without a Twitter login nothing is posted, and the failure arrives through the queue.
        if (!IsTwitterLoggined)
        {
            QueueResult(() => UpdateTwitterPostFailEvent.SafeInvoke());
            return;
        }

        TwitterAndroid.postStatusUpdate(message);
    }

    private void OnTwitterLoginSucceeded(string userName)
    {
        // The user name is not used; listeners only learn that the login succeeded.
        QueueResult(() => TwitterLoginSuccessEvent.SafeInvoke());
    }

    private void OnTwitterLoginFailed(string error)
    {
        Log("twitter login failed: " + error);
        QueueResult(() => TwitterLoginDidFailEvent.SafeInvoke());
    }

    private void OnTwitterRequestFinished(object result)
    {
        // Any finished Twitter request counts as a successful post, and its result is ignored.
        QueueResult(() => UpdateTwitterPostSuccessEvent.SafeInvoke());
    }

    private void OnTwitterRequestFailed(string error)
    {
        Log("twitter post failed: " + error);
        QueueResult(() => UpdateTwitterPostFailEvent.SafeInvoke());
    }

    #endregion

    #region Application

    public void CancelLocalNotifications()
    {
        EtceteraAndroid.cancelAllNotifications();
    }

    /// <summary>
    /// On return to the application the notifications it left are dropped and the session is
    /// checked again.
    /// </summary>
    public void OnPause(bool pause)
    {
        // Only a return to the application does anything. Going to the background is ignored.
        if (pause)
        {
            return;
        }

        CancelLocalNotifications();
        CheckUserData();
    }

    #endregion

    private void QueueResult(Action result)
    {
        // Every raise of the static events goes through here. Update runs them in the order they
        // were queued.
        m_results.Enqueue(result);
    }
}
