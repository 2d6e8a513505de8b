/*
 * Maps a login response's mpu_ fields onto a flat record and attaches the password the caller
 * passes in, since the password is not part of the response. Any failed read returns null.
 */
using System.Collections;

public class LoginParsingItem
{
    public int m_id;
    public int m_named;
    public string m_name;
    public bool m_subscribed;
    public bool m_mailConfirmed;
    public string m_region;
    public string m_token;
    public string m_mail;
    public string m_password;

    public LoginParsingItem() { }

    public static LoginParsingItem CreateFromDictionary(IDictionary ht, string password)
    {
        LoginParsingItem obj = new LoginParsingItem();
        try
        {
            obj.m_id = ht.GetInt("mpu_id");
            obj.m_name = ht.GetString("mpu_name");
            obj.m_subscribed = ht.GetBool("mpu_subscribed");
            obj.m_mailConfirmed = ht.GetBool("mpu_mail_confirmed");
            obj.m_region = ht.GetString("mpu_region");
            obj.m_token = ht.GetString("mpu_token");
            obj.m_mail = ht.GetString("mpu_mail");
            // The renamed flag is stored as an int: 1 when set, 0 otherwise.
            obj.m_named = (ht.GetBool("mpu_renamed") ? 1:0);
            obj.m_password = password;
        }
        catch
        {
            return null; 
        }
        return obj;
    }
}
