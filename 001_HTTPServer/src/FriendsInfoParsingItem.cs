/*
 * Reads a friends dictionary keyed by uid into a list of FriendData, one per entry whose value is
 * a nested dictionary. Name and picture are required and the friend timer is optional. When the
 * gift timer is present, it also brings the gift flag, wins, battles and xp. A null input gives an
 * empty list.
 */
using System.Collections.Generic;
using System.Collections;

// Получение информации о друзьях. Сразу же делается фильтрация.
public class FriendsInfoParsingItem
{
    public class FriendData
    {
        public string m_uid = string.Empty;
        public string m_name = string.Empty;
        public string m_pic = string.Empty;
        /// <summary>
        /// Both timers start at -1 and keep that value unless the GetIntTry reads below change
        /// them.
        /// </summary>
        public int m_giftTimer = -1;
        public int m_friendTimer = -1;
        public int m_wins;
        public int m_battles;
        public int m_xp;
        public bool m_isGiftYou;
    }

    public List<FriendData> m_friends = new List<FriendData>();

    public FriendsInfoParsingItem()
    {
    }

    public static FriendsInfoParsingItem CreateFromDictionary(IDictionary parameters)
    {
        FriendsInfoParsingItem item = new FriendsInfoParsingItem();

        if (null == parameters)
        {
            return item;
        }

        foreach (DictionaryEntry p in parameters)
        {
            IDictionary player = p.Value as IDictionary;
            if (null == player || null == p.Key)
            {
                continue;
            }

            FriendData f = new FriendData();
            // uid and name are lowercased; the picture is kept as received.
            f.m_uid = p.Key.ToString().ToLower();

            try
            {
                // If reading name or pic throws, the whole result becomes null, not just this
                // friend.
                f.m_name = player.GetString("name").ToLower();
                f.m_pic = player.GetString("pic");
            }
            catch
            {
                return null;
            }

            try
            {
                player.GetIntTry("friend_timer", ref f.m_friendTimer);
            }
            catch
            {
            }

            try
            {
                // Errors here are swallowed: a throw part way through keeps the fields set before
                // it, and the friend is still added.
                if (player.GetIntTry("gift_timer", ref f.m_giftTimer))
                {
                    // Any non-zero is_gift_you counts as true.
                    f.m_isGiftYou = (player.GetInt("is_gift_you") != 0);
                    f.m_wins = player.GetInt("wins");
                    f.m_battles = player.GetInt("battles");
                    f.m_xp = player.GetInt("xp");
                }
            }
            catch
            {
            }

            item.m_friends.Add(f);
        }

        return item;
    }
}
