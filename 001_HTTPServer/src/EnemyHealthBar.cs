/*
 * Draws the health bar, portrait circle and level number of the opponent the player is locked on
 * to. Init resolves the icon entries, lays out the widgets for the current handedness and
 * subscribes to the lock manager. OnLock then follows the target's health, copies it into the base
 * bar's fields and chooses the circle texture and level; OnUnlock detaches and hides the bar. Tick
 * passes through to the base bar and redoes the layout when the left-handed setting changes.
 * Layout works in fractions of the screen size taken from m_enemiesIcons.m_pos and the frame's
 * position.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyHealthBar : HealthBar
{
    [SerializeField]
    Enemies m_enemiesIcons;
    [SerializeField]
    HUDFont m_font;
    private Rect m_circleRect = new Rect();
    private Rect m_levelRect;
    private Atlas.Entry m_curTexture;
    private GUIStyle m_style = new GUIStyle();
    /// <summary>
    /// Stays 99 until a lock sets a level. SetHandeness sizes the level font from whatever m_level
    /// holds when it runs.
    /// </summary>
    private int m_level = 99;

    [SerializeField]
    private float m_magicResolutionNumber;
    [SerializeField]
    private HUDTexture m_frame;


    /// <summary>
    /// Holds atlas entry names set in the inspector, each resolved in Init to an entry that is not
    /// serialized. In m_pos, x and y are fractions of the screen and z is the circle width as a
    /// fraction of screen width.
    /// </summary>
    [Serializable]
    public class Enemies
    {
        public Vector3 m_pos;

        public string m_enemyCircleName;
        [NonSerialized]
        public Atlas.Entry m_enemyCircle;

        public string m_kolhidCircleName;
        [NonSerialized]
        public Atlas.Entry m_kolhidCircle;

        public string m_druidCircleName;
        [NonSerialized]
        public Atlas.Entry m_druidCircle;

        public string m_bersekerCircleName;
        [NonSerialized]
        public Atlas.Entry m_bersekerCircle;

        public string m_lionCircleName;
        [NonSerialized]
        public Atlas.Entry m_lionCircle;

        public string m_spiculusCircleName;
        [NonSerialized]
        public Atlas.Entry m_spiculusCircle;

        /// <summary>
        /// The part of the circle, scaled about its center, that holds the level number.
        /// </summary>
        public Vector2 m_levelNumberPercentRect = new Vector2(1.0f, 1.0f);

        public void Init(Atlas atlas)
        {
            m_enemyCircle = atlas.GetEntry(m_enemyCircleName);
            m_kolhidCircle = atlas.GetEntry(m_kolhidCircleName);
            m_druidCircle = atlas.GetEntry(m_druidCircleName);
            m_bersekerCircle = atlas.GetEntry(m_bersekerCircleName);
            m_lionCircle = atlas.GetEntry(m_lionCircleName);
            m_spiculusCircle = atlas.GetEntry(m_spiculusCircleName);
        }
    }

    override public void Init(Atlas atlas)
    {
        m_font.Init();
        m_enemiesIcons.Init(atlas);
        if (Profile.Instance.GetCurrentSettings().IsLeftHanded())
            m_leftHanded = true;

        // The generic circle is used until a lock chooses another.
        m_curTexture = m_enemiesIcons.m_enemyCircle;

        base.Init(atlas);

        m_frame.Init(atlas);
        m_style.alignment = TextAnchor.MiddleCenter;
        // Runs after the icons and frame are initialized because it reads their positions and
        // entries.
        SetHandeness();

        SingletonManual<LockManager>.Instance.EventOnLock += OnLock;
        SingletonManual<LockManager>.Instance.EventOnUnlock += OnUnlock;
    }

    private void OnHealthChange(Character enemy, float health)
    {
        // Reloads both values on every change, so a change in max health shows too.
        m_cur = enemy.GetHealth().GetCurrentHealth();
        m_max = enemy.GetHealth().GetMaxHealth();
        m_maxInvert = 1f / m_max;
    }

    private void OnLock(Character player, Target opponent)
    {
        // Locks made by other characters are ignored.
        if (player != SingletonManual<CharacterManager>.Instance.GetPlayer())
            return;
        if (opponent == null)
        {
            Assert.Throw("Player try lock to null opponent!");
            return;
        }
        if (opponent.GetCharacter() == null)
            return;

        Character ch = opponent.GetCharacter();
        // Removed again in OnUnlock, so locks and unlocks must pair for each target.
        ch.GetHealth().EventHealthChange += OnHealthChange;
        m_cur = ch.GetHealth().GetCurrentHealth();
        m_max = ch.GetHealth().GetMaxHealth();
        m_maxInvert = 1f / m_max;
        // Human opponents use the generic circle. Their level comes from the session's player info
        // in ranked PvP real-time multiplayer, is hidden as -1 in other real-time multiplayer
        // modes, and comes from GetLevelForShow offline.
        if (ch.IsHuman())
        {
            m_curTexture = m_enemiesIcons.m_enemyCircle;

            if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                if (MultiPlayerManager.Instance.GetGameMode().IsPvP() && 
                    MultiPlayerManager.Instance.GetGameType ()==MultiPlayerManager.GameType.Ranked)
                {
                    LORROTEC.MultiplayerCommands.PlayerInfo playerInfo = 
                        MultiPlayerManager.Instance.GetCurSession().GetPlayerInfo (ch as CharacterHuman);
                    m_level = playerInfo.AOFLevel;
                }
                else
                {
                    m_level = -1;
                }
            }
            else
            {
                m_level = (ch as CharacterHuman).GetLevelForShow();
            }
        }
        else
        {
            // Non-humans show no level. The boss checks run in order, so a later match overwrites
            // an earlier one. A non-boss that is not a lion keeps the texture that was set before.
            m_level = -1;
            if (ch.IsBoss())
            {
                if (ch.IsBossBerserker())
                {
                    m_curTexture = m_enemiesIcons.m_bersekerCircle;
                }
                if (ch.IsBossKolhid())
                {
                    m_curTexture = m_enemiesIcons.m_kolhidCircle;
                }
                if (ch.IsBossDruid())
                {
                    m_curTexture = m_enemiesIcons.m_druidCircle;
                }
                if (ch.IsBossSpiculus())
                {
                    m_curTexture = m_enemiesIcons.m_spiculusCircle;
                }
            }
            else if (ch.IsLion())
            {
                m_curTexture = m_enemiesIcons.m_lionCircle;
            }
        }
        m_active = true;
    }

    private void OnUnlock(Character player, Target opponent)
    {
        if (player != SingletonManual<CharacterManager>.Instance.GetPlayer())
            return;
        if (opponent == null)
        {
            Assert.Throw("Player try unlock from null opponent!");
            return;
        }
        if (opponent.GetCharacter() == null)
            return;

        opponent.GetCharacter().GetHealth().EventHealthChange -= OnHealthChange;
        m_active = false;
    }

    public override void DeInit()
    {
        SingletonManual<LockManager>.Instance.EventOnUnlock -= OnUnlock;
        SingletonManual<LockManager>.Instance.EventOnLock -= OnLock;
        base.DeInit();
    }
   
    public override void Tick(float delta)
    {
        base.Tick(delta);
        if (m_leftHanded != Profile.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_leftHanded = !m_leftHanded;
            SetHandeness();
        }
    }

    public override void Draw()
    {
        if (SingletonManual<PauseManager>.Instance.IsPause())
        {
            return;
        }
        // The bar is clipped to m_barGroupRect, and the level label is drawn only when m_level is
        // 0 or more.
        if (m_active)
        {
            GUI.BeginGroup(m_barGroupRect);
            m_barTexture.Draw(m_barRect);
            GUI.EndGroup();
            m_frame.Draw();
            GUI.DrawTextureWithTexCoords(m_circleRect, m_curTexture.m_atlas, m_curTexture.m_textCoords);
            if (m_level >= 0)
            {
                GUI.Label(m_levelRect, m_level.ToString(), m_style);
            }
        }
    }

    protected override void SetHandeness()
    {
        base.SetHandeness();

        Vector3 curLocalPos = m_enemiesIcons.m_pos;

        // The circle's top sits at 1 − y − z of the height, e.g. y 0.05 and z 0.15 give 0.8 × 768
        // = 614.4. When width/height is 1.333 the correction below is zero; at 1.778 it subtracts
        // 0.445 × m_magicResolutionNumber × Screen.height.
        float width = curLocalPos.x * Screen.width;
        float height = (1.0f - curLocalPos.y - curLocalPos.z) * Screen.height;

        // Магическая цифра - в рассчетах на текущий момент используем только ширину экрана, и не учитываем сдвиг, это изза этого.
        // Для ipad'а миллиметраж экрана не плучается если только по ширине - треба учитывать и высоту тоже.
        height -= (((float)Screen.width / Screen.height - (1.333f)) * m_magicResolutionNumber) * Screen.height;

        if (m_leftHanded)
        {
            // Mirrors the left edge: x 0.02 and z 0.15 on a 1024-wide screen give 1024 − 20.48 −
            // 153.6 = 849.92.
            width = Screen.width - width - curLocalPos.z * Screen.width;

            // И отзеркаливаем локальные координаты этих UI элементов.
            Vector3 curFramePos = m_frame.GetPos();
            // The frame's x becomes (1 − x) of the width, and SetWidth gets the negated width for
            // the mirrored frame.
            float newPosX = Screen.width * (1.0f - (curFramePos.x + curFramePos.z) + (curFramePos.z));
            m_frame.SetPos(new Vector2(newPosX, curFramePos.y * Screen.height));
            m_frame.SetWidth(-curFramePos.z * Screen.width);
       }
        else
        {
            // А здесь отзеркаливание не нужно.
            Vector3 curFramePos = m_frame.GetPos();
            // Right-handed layout only scales the fractions to pixels.
            m_frame.SetPos(new Vector2(curFramePos.x * Screen.width, curFramePos.y * Screen.height));
            m_frame.SetWidth(curFramePos.z * Screen.width);
        }

        // The circle is z × width wide and z / m_sizeCoef × width tall, using the generic enemy
        // circle's coefficient whatever texture is shown.
        m_circleRect.Set(width, height, m_enemiesIcons.m_pos.z * Screen.width, (m_enemiesIcons.m_pos.z / m_enemiesIcons.m_enemyCircle.m_sizeCoef) * Screen.width);

        // Прямоугольник под цифру - маленький круг - по центру кружка - с отступом.
        m_levelRect = Util.ScaleCenter(m_circleRect, m_enemiesIcons.m_levelNumberPercentRect);
        // Приводим шрифт.
        m_font.SetFont(m_levelRect, new GUIContent(m_level.ToString()), ref m_style);
    }

    /// <summary>
    /// Returns the circle rect from the last layout.
    /// </summary>
    public Rect GetCircleRect()
    {
        return m_circleRect;
    }
}
