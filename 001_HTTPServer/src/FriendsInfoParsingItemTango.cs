/*
 * A variant of the friends parser that reads only name and tg_id for each friend and stores them
 * as TangoIGFriendData entries in the inherited list. Its static factory hides the base one with
 * new, so which factory runs depends on the class named at the call site.
 */
using System.Collections.Generic;
using System.Collections;
using System;

// Получение информации о друзьях. Сразу же делается фильтрация.
public class FriendsInfoParsingItemTango : FriendsInfoParsingItem
{
    public class TangoIGFriendData:FriendData
    {
        private string m_tangoID;

        public String TangoID
        {
            get { return m_tangoID; }
            set { m_tangoID = value; }
        }
    }
    public FriendsInfoParsingItemTango()
        : base()
    {
    }

    new public static FriendsInfoParsingItemTango CreateFromDictionary(IDictionary parameters)
    {
        FriendsInfoParsingItemTango item = new FriendsInfoParsingItemTango();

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

            TangoIGFriendData f = new TangoIGFriendData();
            f.m_uid = p.Key.ToString().ToLower();

            try
            {
                f.m_name = player.GetString("name").ToLower();
                // The Tango id is kept as received, while uid and name are lowercased. Timers,
                // wins, battles, xp and picture keep their defaults.
                f.TangoID = player.GetString("tg_id");
            }
            catch
            {
                return null;
            }
            item.m_friends.Add(f);
        }

        return item;
    }
}
