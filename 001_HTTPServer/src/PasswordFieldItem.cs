/*
 * Turns typed text into debug commands. Draw shows a text field and an Enter button; either the
 * Return key or the button runs HandleCommand on the current text and then clears it.
 * HandleCommand tries the Handle*Command methods in a fixed order and stops at the first one that
 * returns true, so text taken by an earlier handler never reaches a later one. Every handler reads
 * the shared m_password field and acts on characters through CharacterManager or on saved data
 * through Profile. A handler that fails to parse its number returns false, and the next handler
 * then tries the same text.
 */
using UnityEngine;

public class PasswordFieldItem : DebugMenuItem
{
    private static string sm_godmode_on = "gdon";
    private static string sm_godmode_off = "gdoff";
    private static string sm_godmode_all_on = "gdaion";
    private static string sm_godmode_all_off = "gdaioff";

    private static string sm_addGold = "g add";
    private static string sm_addDinarius = "d add";
    private static string sm_addDaysInARow = "daysinarow set";

    private static string sm_killme = "kill";
    private static string sm_killai = "killai";

    private static string sm_enablePlayer = "enable player";
    private static string sm_desablePlayer = "desable player";
    private static string sm_enableAi = "enable ai";
    private static string sm_disableAi = "disable ai";

    private static string sm_decHealthAi = "dec "; //dec name 32

    private static string sm_battle = "b";

    private static string sm_steamGoldRate = "steam_gold_rate = ";
    private static string sm_expAdd = "exp_add ";



    private string m_password;

    /// <summary>
    /// One PunchInfo is reused for every DoDamage call. Each call overwrites the five fields it
    /// sets, and any other fields keep whatever they held before.
    /// </summary>
    private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

    public PasswordFieldItem(IDebugMenu root) : base(root, string.Empty)
    {
        m_password = string.Empty;
    }

    /// <summary>
    /// Builds a normal punch credited to the attacker and its hand-fight weapon, then applies it to
    /// the target through TakeHit. The kill commands pass the target's current health as the
    /// damage.
    /// </summary>
    private void DoDamage(Character attacker, Character target, float damage)
    {
        m_punchInfo.m_valid = true;
        m_punchInfo.m_type = PunchType.PunchType_Normal;
        m_punchInfo.m_enemy = attacker;
        m_punchInfo.m_weapon = attacker.GetHandfight();
        m_punchInfo.m_damageDone = damage;

        target.TakeHit(m_punchInfo, false);
    }

    public override void Draw(float height)
    {
        // The Return check runs before the TextField is drawn, so the text handled is the text
        // entered so far.
        if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return)
        {
            HandleCommand();
            m_password = string.Empty;
        }

        m_password = GUILayout.TextField(m_password, GUILayout.Height(50));
        if (GUILayout.Button("Enter", GUILayout.Height(50)))
        {
            HandleCommand();
            m_password = string.Empty;
        }
    }

    private void HandleCommand()
    {
        // The text is lowercased in place, so matching against the all-lowercase constants ignores
        // case.
        m_password = m_password.ToLower();

        //gd
        if (HandleGodModeCommand()) return;

        //g:d:
        if (HandleMoneyCommand()) return;

        //kill me
        if (HandleKillCommand()) return;

        //b
        if (HandleBattleCommand()) return;

        //endable:desable
        if (HandleEnableDesableCommand()) return;

        //stats
        if (HandleStatsCommand()) return;

        //steam_gold_rate
        if (HandleGoldRateCommand()) return;

        //exp_add
        if (HandleExpCommand()) return; 

    }

    /// <summary>
    /// Only exact matches count here. The player variants skip a null player. The "all" variants
    /// compare each character with GetPlayer and skip that one, so only non-player characters
    /// change.
    /// </summary>
    private bool HandleGodModeCommand()
    {
        if (m_password == sm_godmode_on)
        {
            Character player = CharacterManager.Instance.GetPlayer();
            if (player != null)
            {
                player.SetGodMode(true);
            }
            return true;
        }
        else if (m_password == sm_godmode_off)
        {
            Character player = CharacterManager.Instance.GetPlayer();
            if (player != null)
            {
                player.SetGodMode(false);
            }
            return true;
        }
        else if (m_password == sm_godmode_all_on)
        {
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                if (character == CharacterManager.Instance.GetPlayer())
                    continue;

                character.SetGodMode(true);
            }
            return true;
        }
        else if (m_password == sm_godmode_all_off)
        {
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                if (character == CharacterManager.Instance.GetPlayer())
                    continue;

                character.SetGodMode(false);
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The check uses Contains, and the number is taken as everything before the suffix. For
    /// example, "250g add" has length 8; 8 - 5 = 3 gives "250", so AddGold(250) runs and the
    /// profile is saved. For "g add 250", Substring(0, 4) gives "g ad", the parse fails, and the
    /// dinarius branch is not tried because of the else-if.
    /// </summary>
    private bool HandleMoneyCommand()
    {
        if (m_password.Contains(sm_addGold))
        {
            string subStr = m_password.Substring(0, m_password.Length - sm_addGold.Length);

            int res;
            bool b = int.TryParse(subStr, out res);

            if (b)
            {
                Profile.Instance.GetMoney().AddGold(res);
                Profile.Instance.SaveAll();
                return true;
            }
        }
        else if (m_password.Contains(sm_addDinarius))
        {
            string subStr = m_password.Substring(0, m_password.Length - sm_addDinarius.Length);

            int res;
            bool b = int.TryParse(subStr, out res);

            if (b)
            {
                Profile.Instance.GetMoney().AddDenarius(res);
                Profile.Instance.SaveAll();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For the player command, the player is both attacker and target, and the damage equals its
    /// current health. For the AI command, each non-player character takes its own current health
    /// as damage from the player. The exact matches are checked before the looser Contains test on
    /// sm_decHealthAi.
    /// </summary>
    private bool HandleKillCommand()
    {
        if (m_password == sm_killme)
        {
            Character player = CharacterManager.Instance.GetPlayer();
            DoDamage(player, player, player.GetHealth().GetCurrentHealth());
            return true;
        }
        else if (m_password == sm_killai)
        {
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                if (character != CharacterManager.Instance.GetPlayer())
                {
                    DoDamage(CharacterManager.Instance.GetPlayer(), character, character.GetHealth().GetCurrentHealth());
                }
            }
            return true;
        }
        else if (m_password.Contains(sm_decHealthAi))
        {
            // This drops sm_decHealthAi.Length characters from the front. For example, "dec guard
            // 32" becomes "guard 32".
            string enemyName = m_password.Substring(sm_decHealthAi.Length, m_password.Length - sm_decHealthAi.Length);
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                // The character name is lowercased because the input was already lowercased.
                if (enemyName.Contains(character.GetName().ToLower()))
                {
                    // This cuts the name's length from the front. For example, "guard 32" minus
                    // "guard" (5 characters) leaves " 32", which int.TryParse accepts with its
                    // surrounding whitespace, so the damage is 32. The variable is overwritten, so
                    // later characters are matched against the shortened text.
                    enemyName = enemyName.Substring(character.GetName().Length, enemyName.Length - character.GetName().Length);
                    int dmgAmount;
                    if (int.TryParse(enemyName, out dmgAmount))
                    {
                        DoDamage(CharacterManager.Instance.GetPlayer(), character, dmgAmount);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The text must be at least one character longer than sm_battle. The result of DeletePrefix
    /// must parse as an integer, which becomes the level index. Money and kill texts never arrive
    /// here, because earlier handlers take them.
    /// </summary>
    private bool HandleBattleCommand()
    {
        if (m_password.Length < sm_battle.Length + 1)
        {
            return false;
        }

        string levelIdx = m_password.DeletePrefix(sm_battle);

        int level_index = 0;

        if (int.TryParse(levelIdx, out level_index))
        {
            GameManager.Instance.PlayLevelFromDebugMenu(level_index);
            return true;
        } 

        return false;
    }

    private bool HandleEnableDesableCommand()
    {
        // This returns false before Instance is touched when no CharacterManager exists.
        if (CharacterManager.TryInstance == null) return false;
        Character player = CharacterManager.Instance.GetPlayer();

        // These are exact matches. Enable and disable apply either to the player alone or to every
        // character that is not the player.
        if (m_password == sm_enablePlayer)
        {
            player.Enable();
            return true;
        }
        else if (m_password == sm_desablePlayer)
        {
            player.Disable();
            return true;
        }
        else if (m_password == sm_enableAi)
        {
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                if (character != CharacterManager.Instance.GetPlayer())
                {
                    character.Enable();
                }
            }
            return true;
        }
        else if (m_password == sm_disableAi)
        {
            foreach (Character character in CharacterManager.Instance.GetCharacters())
            {
                if (character != CharacterManager.Instance.GetPlayer())
                {
                    character.Disable();
                }
            }
            return true;
        }

        return false;
    }

    private bool HandleStatsCommand()
    {
        // At least one character must follow the prefix. The parsed integer replaces the
        // st_day_in_row statistic, and then the profile is saved.
        if (m_password.Length < sm_addDaysInARow.Length + 1)
        {
            return false;
        }

        string stats = m_password.DeletePrefix(sm_addDaysInARow);

        int stats_in_row = 0;

        if (int.TryParse(stats, out stats_in_row))
        {
            Profile.Instance.GetStatistics()[StGeneral.Key.st_day_in_row] = stats_in_row;
            Profile.Instance.SaveAll();
            return true;
        }

        return false;
    }

    private bool HandleGoldRateCommand()
    {
        // The prefix includes " = ". The parsed float is assigned to SteamGoldRate, and no SaveAll
        // call follows, unlike the money and stats commands.
        if (m_password.StartsWith(sm_steamGoldRate))
        {
            string subStr = m_password.DeletePrefix(sm_steamGoldRate);

            float steam_gold_rate = 0;

            if (float.TryParse(subStr, out steam_gold_rate))
            {
                Profile.Instance.GetExperience().SteamGoldRate = steam_gold_rate;
                return true;
            }
        }

        return false;
    }

    private bool HandleExpCommand()
    {
        // The integer after the prefix is passed to AddExperience.
        if (m_password.StartsWith(sm_expAdd))
        {
            string subStr = m_password.DeletePrefix(sm_expAdd);

            int res = 0;

            if (int.TryParse(subStr, out res))
            {
                Profile.Instance.GetExperience().AddExperience(res);
                return true;
            }
        }

        return false;
    }
}
