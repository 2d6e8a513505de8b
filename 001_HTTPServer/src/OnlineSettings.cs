/*
 * The server calls share one pattern: each callback first updates the fields from the answer, then
 * calls SaveProfile, then hands the result to the caller. SaveProfile writes through the Profile
 * singleton when one exists, and that profile's save in turn reaches Save. CheckForLogin chains
 * Register and Login, because a fresh registration leaves the token empty. Save and Load use the
 * keys below with the same defaults Reset restores, so an empty storage loads as a forgotten
 * account. GetUID needs the Profile instance, so the requests should not be made before the
 * profile exists.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's account on the game's server: id, name, password, token, e-mail, region, the
/// master server address and the hall of fame. Register, login, rename, password change and
/// e-mail binding go through HTTPServer.Authentication and keep the answers here; the profile
/// saves them with the rest.
/// </summary>
public class OnlineSettings : IStorable
{
    /// <summary>
    /// Save and Load both look fields up by these keys. Changing one makes a value stored under the
    /// old key load as its default.
    /// </summary>
    public static string sm_mp_player_id = "mp_player_id";
    public static string sm_mp_player_name = "mp_player_name";
    public static string sm_mp_player_password = "mp_player_password";
    public static string sm_mp_player_token = "mp_player_token";
    public static string sm_mp_player_email = "mp_player_email";
    public static string sm_mp_player_region = "mp_player_region";
    public static string sm_mp_player_named = "mp_player_named";
    public static string sm_mp_player_mail_confirmed = "mp_player_mail_confirmed";
    public static string sm_mp_player_subscribed = "mp_player_subscribed";
    public static string sm_mp_global_ms_address = "mp_global_ms_address";
    public static string sm_mp_player_default_name = "mp_player_default_name";

    /// <summary>
    /// The length handed to StringUtils.RandomString for every generated password.
    /// </summary>
    private const int sm_passwordLength = 12;

    /// <summary>
    /// -1 means there is no account: CheckForLogin registers whenever the id is negative, and both
    /// Load and Reset fall back to -1.
    /// </summary>
    private int m_playerId = -1;
    private string m_playerName = string.Empty;
    private string m_playerDefaultName = string.Empty;
    private string m_playerPassword = string.Empty;
    private string m_playerToken = string.Empty;
    private string m_playerEmail = string.Empty;
    private string m_playerRegion = string.Empty;
    private bool m_playerNamed = false;
    private bool m_mailConfirmed = false;
    private bool m_subscribed = false;
    private string m_globalMSAddress = string.Empty;
    /// <summary>
    /// Set only for the span of a Register request: raised before the call and lowered in its
    /// callback, or by Reset.
    /// </summary>
    private bool m_inRegistrationState = false;
    private HallOfFame m_hallOfFame = new HallOfFame();

    public int PlayerId { get { return m_playerId; } set { m_playerId = value; } }
    /// <summary>
    /// These setters turn null into an empty string, so the Length checks in
    /// GetPlayerNameForLeaderboard and CheckForLogin never meet null.
    /// </summary>
    public string PlayerName { get { return m_playerName; } set { m_playerName = value ?? string.Empty; } }
    public string PlayerPassword { get { return m_playerPassword; } set { m_playerPassword = value ?? string.Empty; } }
    public string PlayerToken { get { return m_playerToken; } set { m_playerToken = value ?? string.Empty; } }
    public string PlayerEmail { get { return m_playerEmail; } set { m_playerEmail = value ?? string.Empty; } }
    /// <summary>
    /// The name the server gave the account before the player chose one.
    /// </summary>
    public string PlayerDefaultName { get { return m_playerDefaultName; } }
    public bool PlayerNamed { get { return m_playerNamed; } set { m_playerNamed = value; } }
    public bool MailConfirmed { get { return m_mailConfirmed; } set { m_mailConfirmed = value; } }
    public bool Subscribed { get { return m_subscribed; } set { m_subscribed = value; } }
    public string GlobalMSAddress { get { return m_globalMSAddress; } set { m_globalMSAddress = value ?? string.Empty; } }

    /// <summary>
    /// A registration request is on its way.
    /// </summary>
    public bool InRegistrationState { get { return m_inRegistrationState; } }

    /// <summary>
    /// The region as the server gave it (for example "EU").
    /// </summary>
    public string PlayerRegionCode { get { return m_playerRegion; } }

    /// <summary>
    /// The region for leaderboard requests; "world" while the server gave none.
    /// </summary>
    public string PlayerRegionName
    {
        // An empty region becomes "world", while "EU" stays "EU".
        get { return m_playerRegion.Length != 0 ? m_playerRegion : "world"; }
    }

    public HallOfFame GetHallOfFame()
    {
        return m_hallOfFame;
    }

    public static string GeneratePassword()
    {
        return StringUtils.RandomString(sm_passwordLength);
    }

    /// <summary>
    /// The chosen name, or "#id" while the player has none.
    /// </summary>
    public string GetPlayerNameForLeaderboard()
    {
        if (m_playerName.Length != 0)
        {
            return m_playerName;
        }
        // An id of 42 with no name gives "#42". Before any account exists the id is -1, which
        // gives "#-1".
        return "#" + m_playerId;
    }

    /// <summary>
    /// Makes a new account under PlayerName with a fresh password.
    /// </summary>
    public void Register(Action<bool> callback)
    {
        m_inRegistrationState = true;
        // The password is made on this side before the request. It is kept on success and cleared
        // on failure, so a failed registration leaves no password behind without an id.
        m_playerPassword = GeneratePassword();
        HTTPServer.Authentication.Register(m_playerName, m_playerPassword, SecurityManager.GetDeviceUniqueIdentifier(),
            GetUID(), string.Empty, InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(),
            (isValid, res) =>
            {
                m_inRegistrationState = false;
                if (isValid)
                {
                    m_playerId = res.m_id;
                    m_playerRegion = res.m_region ?? string.Empty;
                    // The server sends the named flag as an int; any value other than 0 counts as
                    // named.
                    m_playerNamed = res.m_named != 0;
                    // The token is emptied so that the Login which follows in CheckForLogin
                    // fetches a fresh one.
                    m_playerToken = string.Empty;
                }
                else
                {
                    m_playerPassword = string.Empty;
                }
                // The profile is saved in both branches, so the cleared password is stored as
                // well.
                SaveProfile();
                callback.SafeInvoke(isValid);
            });
    }

    /// <summary>
    /// Logs in with the stored id and password; a failure clears the token.
    /// </summary>
    public void Login(Action<HTTPServer.Error> callback)
    {
        // This reuses the stored id, so before any registration it sends -1.
        LoginID(m_playerId, m_playerPassword, callback);
    }

    public void LoginID(int id, string password, Action<HTTPServer.Error> callback)
    {
        // The password travels into OnLogined, which stores it only when the login succeeds.
        HTTPServer.Authentication.LoginByID(id, password, SecurityManager.GetDeviceUniqueIdentifier(), GetUID(), string.Empty,
            InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(),
            (error, res) => OnLogined(error, res, password, callback));
    }

    public void LoginEmail(string email, string password, Action<HTTPServer.Error> callback)
    {
        // The server answers with the account's id, so an e-mail login may switch the stored id to
        // another account.
        HTTPServer.Authentication.LoginByEmail(email, password, SecurityManager.GetDeviceUniqueIdentifier(), GetUID(), string.Empty,
            InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(),
            (error, res) => OnLogined(error, res, password, callback));
    }

    private void OnLogined(HTTPServer.Error error, LoginParsingItem res, string password, Action<HTTPServer.Error> callback)
    {
        // The fields change only when there is no error and a result came back. Otherwise only the
        // token is cleared and the rest stays as it was.
        if (error == HTTPServer.Error.None && res != null)
        {
            if (res.m_id != m_playerId)
            {
                // Another account: the hall of fame of the old one no longer applies.
                m_hallOfFame.Reset();
            }
            m_playerId = res.m_id;
            m_playerPassword = password;
            m_playerName = res.m_name ?? string.Empty;
            // The default name is recorded only while the account is unnamed. After the player
            // picks a name, it keeps the last name the server gave.
            if (res.m_named == 0)
            {
                m_playerDefaultName = m_playerName;
            }
            m_playerRegion = res.m_region ?? string.Empty;
            m_playerEmail = res.m_mail ?? string.Empty;
            m_playerToken = res.m_token ?? string.Empty;
            m_playerNamed = res.m_named != 0;
            m_mailConfirmed = res.m_mailConfirmed;
            m_subscribed = res.m_subscribed;
        }
        else
        {
            m_playerToken = string.Empty;
        }
        SaveProfile();
        callback.SafeInvoke(error);
    }

    /// <summary>
    /// Answers true once there is an account with a token: registers and logs in as needed.
    /// </summary>
    public void CheckForLogin(Action<bool> callback)
    {
        // There are three cases: no account means register and then log in; an account without a
        // token means log in; a token already present answers true at once.
        if (m_playerId < 0)
        {
            Register(isValid =>
            {
                if (isValid)
                {
                    Login(error => callback.SafeInvoke(error == HTTPServer.Error.None));
                }
                else
                {
                    callback.SafeInvoke(false);
                }
            });
        }
        else if (m_playerToken.Length == 0)
        {
            Login(error => callback.SafeInvoke(error == HTTPServer.Error.None));
        }
        else
        {
            // A non-empty token is taken as a login without asking the server, even if the server
            // no longer accepts it.
            callback.SafeInvoke(true);
        }
    }

    /// <summary>
    /// Sends PlayerName as the account's new name.
    /// </summary>
    public void Rename(Action<HTTPServer.Error> callback)
    {
        // The current PlayerName is sent as the new name. The field is not reverted on failure,
        // and the profile is saved either way.
        HTTPServer.Authentication.Rename(m_playerId, m_playerToken, m_playerPassword, m_playerName, error =>
        {
            SaveProfile();
            callback.SafeInvoke(error);
        });
    }

    public void ChangePassword(string newPassword, Action<HTTPServer.Error> callback)
    {
        // The old password and the token identify the account. The new password replaces the
        // stored one and is saved only on success.
        HTTPServer.Authentication.ChangePassword(m_playerId, m_playerPassword, m_playerToken, newPassword, error =>
        {
            if (error == HTTPServer.Error.None)
            {
                m_playerPassword = newPassword;
                SaveProfile();
            }
            callback.SafeInvoke(error);
        });
    }

    /// <summary>
    /// Binds PlayerEmail to the account; a failure forgets the address again.
    /// </summary>
    public void BindEmail(bool needSubscribe, Action<HTTPServer.Error> callback)
    {
        // PlayerEmail has to be set before the call. needSubscribe is only passed on, and
        // Subscribed and MailConfirmed are left unchanged here.
        HTTPServer.Authentication.BindEmail(m_playerId, m_playerPassword, needSubscribe, m_playerToken, m_playerEmail, error =>
        {
            if (error != HTTPServer.Error.None)
            {
                m_playerEmail = string.Empty;
            }
            SaveProfile();
            callback.SafeInvoke(error);
        });
    }

    public void Save(IStorage storage)
    {
        storage.SetInt(sm_mp_player_id, m_playerId);
        storage.SetString(sm_mp_player_name, m_playerName);
        storage.SetString(sm_mp_player_default_name, m_playerDefaultName);
        storage.SetString(sm_mp_player_password, m_playerPassword);
        storage.SetString(sm_mp_player_token, m_playerToken);
        storage.SetString(sm_mp_player_email, m_playerEmail);
        storage.SetString(sm_mp_player_region, m_playerRegion);
        // The named flag is stored as an int, while the two other flags go through SetBool. Load
        // reads each back the same way.
        storage.SetInt(sm_mp_player_named, m_playerNamed ? 1 : 0);
        storage.SetBool(sm_mp_player_mail_confirmed, m_mailConfirmed);
        storage.SetBool(sm_mp_player_subscribed, m_subscribed);
        storage.SetString(sm_mp_global_ms_address, m_globalMSAddress);
        // The hall of fame writes into the same storage, after the account fields.
        m_hallOfFame.Save(storage);
    }

    public void Load(IStorage storage)
    {
        // Each default matches the value Reset sets, so missing keys load as a forgotten account.
        m_playerId = storage.GetInt(sm_mp_player_id, -1);
        m_playerName = storage.GetString(sm_mp_player_name, string.Empty);
        m_playerDefaultName = storage.GetString(sm_mp_player_default_name, string.Empty);
        m_playerPassword = storage.GetString(sm_mp_player_password, string.Empty);
        m_playerToken = storage.GetString(sm_mp_player_token, string.Empty);
        m_playerEmail = storage.GetString(sm_mp_player_email, string.Empty);
        m_playerRegion = storage.GetString(sm_mp_player_region, string.Empty);
        m_playerNamed = storage.GetInt(sm_mp_player_named, 0) != 0;
        m_mailConfirmed = storage.GetBool(sm_mp_player_mail_confirmed, false);
        m_subscribed = storage.GetBool(sm_mp_player_subscribed, false);
        m_globalMSAddress = storage.GetString(sm_mp_global_ms_address, string.Empty);
        m_hallOfFame.Load(storage);
    }

    /// <summary>
    /// Forgets the account.
    /// </summary>
    public void Reset()
    {
        // GlobalMSAddress is left as it is, and nothing is saved here. The stored profile keeps
        // the old account until the next save.
        m_playerId = -1;
        m_playerName = string.Empty;
        m_playerDefaultName = string.Empty;
        m_playerPassword = string.Empty;
        m_playerToken = string.Empty;
        m_playerEmail = string.Empty;
        m_playerRegion = string.Empty;
        m_playerNamed = false;
        m_mailConfirmed = false;
        m_subscribed = false;
        m_inRegistrationState = false;
        m_hallOfFame.Reset();
    }

    private static string GetUID()
    {
        // This uses Instance, unlike SaveProfile, so it relies on a Profile already existing.
        return SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetUID();
    }

    private static void SaveProfile()
    {
        // TryInstance lets a callback that arrives with no profile skip the save instead of
        // creating one.
        Profile profile = SingletonGameObject<Profile>.TryInstance;
        if (profile != null)
        {
            profile.SaveAll();
        }
    }
}
