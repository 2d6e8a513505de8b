/*
 * Shows floating combat text: health losses and gains over the player's and locked opponent's
 * heads, bleed, poison, penetration and invincibility labels, and, in time-shift modes, cutter
 * durability or score changes at a fixed screen point. Init builds a GUIStyle from each serialized
 * font and subscribes handlers to player, lock, cutter, timeline and booster events, and DeInit
 * must undo the same subscriptions. Each handler sets m_activeStyle and then calls CreateEffect,
 * which places a HealthEffectItem and appends it to m_items. Tick moves, fades and expires the
 * items, and Draw renders them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HealthIndicatorEffect
{
	[SerializeField] HUDFont m_font;
	[SerializeField] HUDFont m_AbilityHitFont;
	[SerializeField] float m_lifeTime;
	[SerializeField] float m_angle;
	[SerializeField] float m_flySpeed;
	/// <summary>
	/// Half-width of the random jitter added to m_flySpeed. Speed is a fraction of screen height
	/// moved per frame, not per second.
	/// </summary>
	[SerializeField] float m_randomRangeFlySpeed = 0.001f;
	/// <summary>
	/// Seconds within which a new effect for the same head tag, or for the cutter anchor, is
	/// stacked at an offset instead of at the base position.
	/// </summary>
	[SerializeField] float m_minTimeForRandomEffect = 0.3f;
	[SerializeField] HUDFont m_penetrationFont;
	[SerializeField] HUDFont m_bleedingFont;
	[SerializeField] HUDFont m_poisonedFont;
	/// <summary>
	/// Fractions of screen size. At 1920x1080 the default gives a 768x86.4 pixel label rect.
	/// </summary>
	[SerializeField] Vector2 m_healthEffectWH = new Vector2(0.4f, 0.08f);
	/// <summary>
	/// Per-stacked-effect offset, as a fraction of screen size, multiplied by the stack count in
	/// CreateEffect.
	/// </summary>
	[SerializeField] Vector2 m_nextEffectShift = new Vector2(0, 0.017f);
	[SerializeField] HUDFont m_healthUpFont = new HUDFont();

	[SerializeField] HUDFont m_cutterEffectUpFont = new HUDFont();
	[SerializeField] HUDFont m_cutterEffectDownFont = new HUDFont();

	[SerializeField] HUDFont m_invincibleEffectFont = new HUDFont();

	[SerializeField] Vector2 m_cutterEffectWH = new Vector2(0.4f, 0.08f);
	/// <summary>
	/// Anchor for cutter and score effects, as a fraction of screen width and height.
	/// </summary>
	[SerializeField] Vector2 m_cutterEffectStartPoint = new Vector2();
	[SerializeField] float m_cutterAngle = 40f;
	[SerializeField] float m_randomRangeCutterAngle = 10f;
	[SerializeField] float m_cutterEffectFlySpeed = 0.002f;
	[SerializeField] float m_randomRangeCutterFlySpeed = 0.001f;
	[SerializeField] float m_cutterEffectLifeTime = 1.5f;
	[SerializeField] Vector2 m_cutterNextEffectShift = new Vector2(0, 0.017f);

	/// <summary>
	/// For each head tag, the time of its last effect and how many effects are stacked. Entries are
	/// replaced but never removed.
	/// </summary>
	Dictionary <Transform, TimeTimesClass> m_transformTime = new Dictionary<Transform, TimeTimesClass>();
	GUIStyle m_style = new GUIStyle();
	GUIStyle m_styleAbility = new GUIStyle();
	GUIStyle m_stylePenetration = new GUIStyle();
	GUIStyle m_styleBleeding = new GUIStyle();
	GUIStyle m_stylePoisoned = new GUIStyle();
	GUIStyle m_healthUpStyle = new GUIStyle();
	GUIStyle m_cutterEffectUpStyle = new GUIStyle();
	GUIStyle m_cutterEffectDownStyle = new GUIStyle();
	GUIStyle m_invincibleEffectStyle = new GUIStyle();

	GUIContent m_guiContent = new GUIContent("9999");
	/// <summary>
	/// Scratch rect shared by Init and CreateEffect. Rect is a struct, so each HealthEffectItem
	/// keeps its own copy.
	/// </summary>
	Rect m_rect = new Rect();
	List<HealthEffectItem> m_items = new List<HealthEffectItem>();
	/// <summary>
	/// Set by every handler just before CreateEffect, which hands it to the new item. Calling
	/// CreateEffect without setting it first reuses whatever style the last handler chose.
	/// </summary>
	GUIStyle m_activeStyle;

	Transform m_enemyTag;
	float m_enemyCurHealth;
	float m_enemyPrevHealth;
	/// <summary>
	/// True only between the player's OnLock and OnUnlock. DeInit checks it before unsubscribing
	/// from the opponent controller.
	/// </summary>
	bool m_locked;

	Transform m_playerTag;
	float m_playerCurHealth;
	float m_playerPrevHealth;

	float m_cutterCurDurability; 
	/// <summary>
	/// A total over all cutters. The value 0 means it has not been seeded yet, and
	/// OnDurabilityChange then fills it with the sum of max durabilities.
	/// </summary>
	float m_cutterPrevDurability;
	float m_cutterEffectsTime;
	float m_cutterEffectsCount;

	int m_curScore;
	int m_prevScore;
	bool m_isActive;

	HealthController m_playerHealthController;
	HealthController m_opponentHealthController;

	/// <summary>
	/// A new instance records the current time and a count of 1, the state after a tag's first
	/// effect.
	/// </summary>
	public class TimeTimesClass
	{
		public float m_time;
		public int m_times;

		public TimeTimesClass()
		{
			m_time = Time.time;
			m_times = 1;
		}
	}


	[System.Diagnostics.Conditional("DEBUG_EFFECTS_LOG")]
	void Log(string msg)
	{
	}

	/// <summary>
	/// Needs CharacterManager to already have a player, because it reads the head tag, events and
	/// health controller from it. In a time-shift mode other than Survival or Glory it calls
	/// Assert.Throw.
	/// </summary>
	public void Init()
	{
		// for Health effects
		m_rect.Set(0, 0, m_healthEffectWH.x * Screen.width, m_healthEffectWH.y * Screen.height);
		m_font.Init();
		m_font.SetFont(m_rect, m_guiContent, ref m_style, -1, -1, -1);
		m_AbilityHitFont.Init();
		m_AbilityHitFont.SetFont(m_rect, m_guiContent, ref m_styleAbility, -1, -1, -1);

		m_penetrationFont.Init();
		m_penetrationFont.SetFont(m_rect, m_guiContent, ref m_stylePenetration, -1, -1, -1);
		m_bleedingFont.Init();
		m_bleedingFont.SetFont(m_rect, m_guiContent, ref m_styleBleeding, -1, -1, -1);
		m_poisonedFont.Init();
		m_poisonedFont.SetFont(m_rect, m_guiContent, ref m_stylePoisoned, -1, -1, -1);
		
		m_invincibleEffectFont.Init();
		m_invincibleEffectFont.SetFont(m_rect, m_guiContent, ref m_invincibleEffectStyle, -1, -1, -1);

		m_healthUpFont.Init();
		m_healthUpFont.SetFont(m_rect, m_guiContent, ref m_healthUpStyle, -1, -1, -1);

		// for Cutters effects
		// can use the same m_rect because of different text-fonts styles
		m_rect.Set(0, 0, m_cutterEffectWH.x * Screen.width, m_cutterEffectWH.y * Screen.height); 
		// The cutter fonts are sized against the cutter rect set just above, not the health rect.
		m_cutterEffectDownFont.Init();
		m_cutterEffectDownFont.SetFont(m_rect, m_guiContent, ref m_cutterEffectDownStyle, -1, -1, -1);
		m_cutterEffectUpFont.Init();
		m_cutterEffectUpFont.SetFont(m_rect, m_guiContent, ref m_cutterEffectUpStyle, -1, -1, -1);	


		// Cached once here and used as the anchor for every player-side effect.
		m_playerTag = SingletonManual<CharacterManager>.Instance.GetPlayer().TagHead;

		// Added penegration effects
		Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		player.EventBleed += OnBleed;
		player.EventBleeded += OnBleeded;
		player.EventBlockPenetrat += OnBlockPenetrat;
		player.EventBlockPenetrated += OnBlockPenetrated;


		// DeInit repeats this same mode test to unsubscribe, so the game mode must be unchanged
		// between Init and DeInit.
		if (SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode())
		{
			if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Survival)
			{
				foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
				{
					cutter.EventDurabilityChange += OnDurabilityChange;
				}
			}
			else if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Glory)
			{
				SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.EventScoreChanged += OnScoreChanged;
			}
			else
			{
				Assert.Throw("Wrong mode ");
			}
		}

		m_playerHealthController = player.GetHealth();
		// Tracks current plus extra health, so a change to either one shows up as a single delta.
		m_playerCurHealth = m_playerPrevHealth = m_playerHealthController.GetCurrentHealth() + m_playerHealthController.GetExtraHealth();
		m_playerHealthController.EventHealthChange += OnPlayersHealthChanged;
		m_playerHealthController.EventExtraHealthChange += OnPlayersHealthChanged;

		SingletonManual<LockManager>.Instance.EventOnLock += OnLock;
		SingletonManual<LockManager>.Instance.EventOnUnlock += OnUnlock;

		SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.OpponentBoosters.EventInvincibleEffect += OnInvincibleEffect;
	}

	/// <summary>
	/// Clears pending items and removes the handlers added by Init. Opponent handlers are removed
	/// only if a lock is still active.
	/// </summary>
	public void DeInit()
	{
		m_items.Clear();
		SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.OpponentBoosters.EventInvincibleEffect -= OnInvincibleEffect;

		SingletonManual<LockManager>.Instance.EventOnUnlock -= OnUnlock;
		SingletonManual<LockManager>.Instance.EventOnLock -= OnLock;
		m_playerHealthController.EventHealthChange -= OnPlayersHealthChanged;
		m_playerHealthController.EventExtraHealthChange -= OnPlayersHealthChanged;
		if (m_locked)
		{
			m_opponentHealthController.EventExtraHealthChange -= OnOpponentHealthChanged;
			m_opponentHealthController.EventHealthChange -= OnOpponentHealthChanged;
		}

		Character _player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		_player.EventBleed -= OnBleed;
		_player.EventBleeded -= OnBleeded;
		_player.EventBlockPenetrat -= OnBlockPenetrat;
		_player.EventBlockPenetrated -= OnBlockPenetrated;

		if (SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode())
		{
			if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Survival)
			{
				foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
				{
					cutter.EventDurabilityChange -= OnDurabilityChange;
				}
			}
			else if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Glory)
			{
				SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.EventScoreChanged -= OnScoreChanged;
			}
			else
			{
				Assert.Throw("Wrong mode ");
			}
		}
	}



	/// <summary>
	/// Returns without doing anything while inactive. Cutter and score effects start at a fixed
	/// screen anchor, while other effects start near the projected head tag. Both kinds get a
	/// random angle and speed.
	/// </summary>
	void CreateEffect(string text, Transform characterHeadTag, HUDFont font, bool isCutterEffect = false)
	{
		if (!m_isActive)
			return;
		
		float angle;
		float flySpeed;
		HealthEffectItem healthEffectItem;

		if (isCutterEffect)
		{
			Vector2 pos;
			pos.x = m_cutterEffectStartPoint.x * Screen.width;
			pos.y = m_cutterEffectStartPoint.y * Screen.height;

			// The window is measured from the previous effect, so a steady stream keeps stacking.
			// The offset uses the count before it is incremented: with anchor (0.5,0.5) at
			// 1920x1080, the third chained effect (count 1) gets y = 540 + 1080*0.017 ≈ 558.4.
			if (m_cutterEffectsTime + m_minTimeForRandomEffect >= Time.time)  // Attention! Breakable raise the EventDurabilityChange two times in one Update loop. Don't multiple to Time.deltaTime!
			{
				m_rect.Set(pos.x + Screen.width * (m_cutterNextEffectShift.x * m_cutterEffectsCount), pos.y + Screen.height * (m_cutterNextEffectShift.y * m_cutterEffectsCount), Screen.width * m_cutterEffectWH.x, Screen.height * m_cutterEffectWH.y);

				m_cutterEffectsCount++;
				m_cutterEffectsTime = Time.time;
			}
			else
			{
				m_cutterEffectsCount = 0;
				m_cutterEffectsTime = Time.time;
				m_rect.Set(pos.x, pos.y, Screen.width * m_cutterEffectWH.x, Screen.height * m_cutterEffectWH.y);
			}		

			angle = m_cutterAngle + Random.Range(-m_randomRangeCutterAngle, m_randomRangeCutterAngle); // not multiple to Time.deltaTime!
			flySpeed = m_cutterEffectFlySpeed + UnityEngine.Random.Range(-m_randomRangeCutterFlySpeed, m_randomRangeCutterFlySpeed);
			// isCutterEffect is true on this path, so isFlyingUp is false and these items drift
			// down the screen.
			healthEffectItem = new HealthEffectItem(text, m_rect, angle, m_cutterEffectLifeTime, flySpeed, m_activeStyle, font, !isCutterEffect);
		}
		else
		{
			// Projects the head tag to screen pixels. This path needs a non-null tag, unlike the
			// cutter path.
			Vector2 pos = (Vector2)SingletonManual<CameraManager>.Instance.GetMainCamera().WorldToScreenPoint(characterHeadTag.position);
			if (m_transformTime.ContainsKey(characterHeadTag))
			{
				if (m_transformTime[characterHeadTag].m_time + m_minTimeForRandomEffect >= Time.time) // Attention! Breakable raise the EventDurabilityChange two times in one Update loop. Don't multiple to Time.deltaTime!
				{
					// The base offset is (-0.1, -0.3) of the screen, plus the shift times the
					// stack count. With times = 1 at a height of 1080, y = pos.y - 305.64 against
					// a base of pos.y - 324, so each stacked label sits 18.36 px lower.
					m_rect.Set(pos.x + Screen.width * (m_nextEffectShift.x * m_transformTime[characterHeadTag].m_times - 0.1f), pos.y + Screen.height * (m_nextEffectShift.y * m_transformTime[characterHeadTag].m_times - 0.3f), Screen.width * m_healthEffectWH.x, Screen.height * m_healthEffectWH.y);
					m_transformTime[characterHeadTag].m_times++;
					m_transformTime[characterHeadTag].m_time = Time.time;
				}
				else
				{
					// The window has expired, so the entry is reset to count 1 at the current time
					// and the label goes at the base position.
					m_transformTime[characterHeadTag] = new TimeTimesClass();
					m_rect.Set(pos.x - Screen.width * 0.1f, pos.y - Screen.height * 0.3f, Screen.width * m_healthEffectWH.x, Screen.height * m_healthEffectWH.y);
				}
			}
			else
			{
				m_transformTime.Add(characterHeadTag, new TimeTimesClass());
				m_rect.Set(pos.x - Screen.width * 0.1f, pos.y - Screen.height * 0.3f, Screen.width * m_healthEffectWH.x, Screen.height * m_healthEffectWH.y);
			}

			// A random angle in degrees within ±m_angle. Zero means straight up.
			angle = Random.Range(-m_angle, m_angle); // not multiple to Time.deltaTime!
			flySpeed = m_flySpeed + UnityEngine.Random.Range(-m_randomRangeFlySpeed, m_randomRangeFlySpeed);
			healthEffectItem = new HealthEffectItem(text, m_rect, angle, m_lifeTime, flySpeed, m_activeStyle, font, !isCutterEffect);
		}

		m_items.Add(healthEffectItem);
	}

	public void Tick()
	{
		// HealthEffectItem is a struct, so the copy is ticked and then written back. Without the
		// write-back the list would keep the old position and lifetime. i-- after RemoveAt stops
		// the next item from being skipped.
		for (int i = 0; i < m_items.Count; i++)
		{
			HealthEffectItem effect = m_items[i];
			effect.Tick();
			m_items[i] = effect;
			if (effect.GetLifeTime() <= 0)
			{
				m_items.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Unlike DrawGameEnd, this does not check m_isActive.
	/// </summary>
	public void Draw()
	{
		foreach (HealthEffectItem effect in m_items)
		{
			effect.Draw();
		}
	}

	public void DrawGameEnd()
	{
		if (!m_isActive)
			return;
		Draw();
	}

	/// <summary>
	/// Ticks only while active, so a hidden end screen freezes its effects.
	/// </summary>
	public void TickGameEnd()
	{
		if (!m_isActive)
			return;
		Tick();
	}

	public void SetActive(bool value)
	{
		m_isActive = value;
	}

	public void PrepareInGameEnd()
	{
		m_items.Clear();
	}

	/// <summary>
	/// Both the health and extra-health events land here. The value argument is ignored and the sum
	/// is read again. Drops flagged IsOverhealthDecrease or suicide show nothing. Gains show only
	/// when previous health was above 0. CeilToInt turns a drop from 100 to 87.5 into "-13".
	/// </summary>
	void OnPlayersHealthChanged(Character c, float value)
	{
		m_playerCurHealth = m_playerHealthController.GetCurrentHealth() + m_playerHealthController.GetExtraHealth();
		if (m_playerCurHealth < m_playerPrevHealth && !m_playerHealthController.IsOverhealthDecrease)
		{
			if (m_playerHealthController.IsSuperHit())
			{
				m_activeStyle = m_styleAbility;
				CreateEffect("-" + Mathf.CeilToInt(m_playerPrevHealth - m_playerCurHealth).ToString(), m_playerTag, m_AbilityHitFont);
			}
			else if (!m_playerHealthController.IsSuicide())
			{
				m_activeStyle = m_style;
				CreateEffect("-" + Mathf.CeilToInt(m_playerPrevHealth - m_playerCurHealth).ToString(), m_playerTag, m_font);
			}
		}
		else if (m_playerCurHealth > m_playerPrevHealth && m_playerPrevHealth > 0)
		{
			m_activeStyle = m_healthUpStyle;
			CreateEffect("+" + Mathf.CeilToInt(m_playerCurHealth - m_playerPrevHealth).ToString(), m_playerTag, m_healthUpFont);
		}

		// Updated on every call, so even a change that shows no effect becomes the baseline for
		// the next delta.
		m_playerPrevHealth = m_playerCurHealth;
	}

	/// <summary>
	/// Uses current health only. An extra-health event therefore usually sees no change and shows
	/// nothing. Decreases show only when the previous value is at or below max health.
	/// Mathf.RoundToInt rounds halves to even, so a 12.5 drop shows "-12".
	/// </summary>
	void OnOpponentHealthChanged(Character c, float value)
	{
		if (!m_locked)
		{
			Assert.Throw("If don't locked - OnOpponentHealthChanged can't work!");
			return;
		}

		m_enemyCurHealth = m_opponentHealthController.GetCurrentHealth();
		if (m_enemyCurHealth < m_enemyPrevHealth && m_enemyPrevHealth <= m_opponentHealthController.GetMaxHealth())
		{
			if (m_opponentHealthController.IsSuperHit())
			{
				m_activeStyle = m_styleAbility;
				CreateEffect("-" + Mathf.RoundToInt(m_enemyPrevHealth - m_enemyCurHealth).ToString(), m_enemyTag, m_AbilityHitFont);
			}
			else if (!m_opponentHealthController.IsSuicide())
			{
				m_activeStyle = m_style;
				CreateEffect("-" + Mathf.RoundToInt(m_enemyPrevHealth - m_enemyCurHealth).ToString(), m_enemyTag, m_font);
			}
		}
		m_enemyPrevHealth = m_enemyCurHealth;
	}

	// after the start of CharacterManagerImpl's Init
	public void OnLock(Character character, Target opponent) // from LockManager
	{
		Character _player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		if (character == _player && opponent.GetCharacter() != null)
		{
			m_locked = true;
			m_opponentHealthController = opponent.GetCharacter().GetHealth();
			m_opponentHealthController.EventExtraHealthChange += OnOpponentHealthChanged;
			m_opponentHealthController.EventHealthChange += OnOpponentHealthChanged;
			m_enemyCurHealth = opponent.GetCharacter().GetHealth().GetCurrentHealth();
			m_enemyPrevHealth = m_enemyCurHealth;
			m_enemyTag = opponent.GetCharacter().TagHead;
		}
	}

	/// <summary>
	/// Sets the controller to null after unsubscribing. OnOpponentHealthChanged is guarded by
	/// m_locked.
	/// </summary>
	public void OnUnlock(Character character, Target opponent) //from LockManager
	{
		Character _player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		if (character == _player && opponent.GetCharacter() != null)
		{
			m_locked = false;
			m_opponentHealthController.EventExtraHealthChange -= OnOpponentHealthChanged;
			m_opponentHealthController.EventHealthChange -= OnOpponentHealthChanged;
			m_opponentHealthController = null;
		}
	}

	/// <summary>
	/// The label goes over m_enemyTag, the head of the last opponent captured by OnLock, and only
	/// when the bleeding target is the player's current opponent.
	/// </summary>
	public void OnBleed(Character current, Character target, Punchable.PunchInfo punchInfo) // from Character class EventBleed
	{
		Target opponent = SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent();
		if (opponent != null && opponent.GetCharacter() != null && target == opponent.GetCharacter())
		{
			m_activeStyle = m_styleBleeding;
			CreateEffect("BLEED".Translate(), m_enemyTag, m_bleedingFont);
		}
	}

	/// <summary>
	/// Always shown over the player. A staff hit is labelled as poison and any other weapon as
	/// bleeding.
	/// </summary>
	public void OnBleeded(Character current, Character target, Punchable.PunchInfo punchInfo)
	{
		if (punchInfo.m_weapon.IsStaff())
		{
			m_activeStyle = m_stylePoisoned;
			CreateEffect("POISONED".Translate(), m_playerTag, m_poisonedFont);
		}
		else
		{
			m_activeStyle = m_styleBleeding;
			CreateEffect("BLEEDED".Translate(), m_playerTag, m_bleedingFont);
		}
	}

	public void OnBlockPenetrat(Character current, Character target, Punchable.PunchInfo sendPunchInfo) // from Character class EventBlockPenetrat
	{
		// I assume that current always player, so I check only target
		Target opponent = SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent();
		if (opponent != null && opponent.GetCharacter() != null && target == opponent.GetCharacter())
		{
			m_activeStyle = m_stylePenetration;
			CreateEffect("PENETRATE".Translate(), m_enemyTag, m_penetrationFont);
		}
	}

	/// <summary>
	/// Shown over the player with no check on current or target.
	/// </summary>
	public void OnBlockPenetrated(Character current, Character target, Punchable.PunchInfo sendPunchInfo) // from Character class EventBlockPenetrated
	{
		m_activeStyle = m_stylePenetration;
		CreateEffect("PENETRATED".Translate(), m_playerTag, m_penetrationFont);
	}

	/// <summary>
	/// m_prevScore starts at 0, so the first change shows the full score. An event with an
	/// unchanged score adds nothing.
	/// </summary>
	void OnScoreChanged(int newScore)
	{
		m_curScore = newScore;
		if (m_prevScore != m_curScore)
		{
			m_activeStyle = m_cutterEffectUpStyle;
			CreateEffect("+" + Mathf.RoundToInt(m_curScore - m_prevScore).ToString(), null, m_cutterEffectUpFont, true);
			m_prevScore = m_curScore;
		}
	}

	/// <summary>
	/// Ignores owner and newValue and sums Durability over all cutters. With two cutters of max
	/// 100, one dropping to 70 gives 170 against 200 and shows "-30". Equal totals show "+0", and a
	/// total of 0 makes the next call re-seed from max durabilities.
	/// </summary>
	void OnDurabilityChange(Breakable owner, float newValue)
	{
		m_cutterCurDurability = 0;
		if (m_cutterPrevDurability == 0)
		{
			foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
			{
				m_cutterPrevDurability += cutter.GetMaxDurability();
			}
		}

		foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
		{
			m_cutterCurDurability += cutter.Durability;
		}

		if (m_cutterCurDurability >= m_cutterPrevDurability)
		{
			m_activeStyle = m_cutterEffectUpStyle;
			CreateEffect("+" + Mathf.RoundToInt(m_cutterCurDurability - m_cutterPrevDurability).ToString(), null, m_cutterEffectUpFont, true);
		}
		else
		{
			m_activeStyle = m_cutterEffectDownStyle;
			CreateEffect("-" + Mathf.RoundToInt(m_cutterPrevDurability - m_cutterCurDurability).ToString(), null, m_cutterEffectDownFont, true);
		}
		m_cutterPrevDurability = m_cutterCurDurability;
	}

	/// <summary>
	/// Shown over m_enemyTag, with the translated booster type name as its text.
	/// </summary>
	void OnInvincibleEffect()
	{
		m_activeStyle = m_invincibleEffectStyle;
		CreateEffect(Booster.BoosterType.InvincibleBooster.ToString().Translate(), m_enemyTag, m_invincibleEffectFont);
	}
}

/// <summary>
/// One floating label. It owns a copy of its style so that changing its alpha each frame leaves the
/// shared styles untouched.
/// </summary>
struct HealthEffectItem
{
	HUDFont			m_font;
	Color			m_color;
	GUIStyle		m_curStyle;
	float			m_maxLifeTime;

	string			m_text;
	Rect			m_pos;
	float			m_lifeTime;
	float			m_angle;
	float			m_flySpeed;
	bool			m_isFlyingUp;

	public HealthEffectItem(string t, Rect rect, float angle, float lifeTime, float flySpeed, GUIStyle s, HUDFont f, bool isFlyingUp = true )
	{
		m_text		   = t;
		m_pos          = rect;
		m_angle        = angle;
		m_lifeTime     = lifeTime;
		m_flySpeed     = flySpeed;
		m_maxLifeTime  = lifeTime;
		m_curStyle     = new GUIStyle(s);
		m_curStyle.alignment = TextAnchor.UpperCenter;
		m_font		   = f;
		m_color		   = m_font.GetColor();
		m_isFlyingUp   = isFlyingUp;
	}

	/// <summary>
	/// Does nothing while paused. Lifetime drops by deltaTime, but movement is per frame, and both
	/// axes scale by screen height. Alpha is remaining over max lifetime: 0.75 s left of 1.5 gives
	/// 0.5.
	/// </summary>
	public void Tick()
	{
		if (!SingletonManual<PauseManager>.Instance.IsPause())
		{
			m_lifeTime -= Time.deltaTime;
			// With isFlyingUp the y position falls, which moves the label up in GUI coordinates. A
			// positive angle also moves it left.
			m_pos.y -= m_flySpeed * Screen.height * Mathf.Cos(m_angle * Mathf.Deg2Rad) * (m_isFlyingUp ? 1 : -1);
			m_pos.x -= m_flySpeed * Screen.height * Mathf.Sin(m_angle * Mathf.Deg2Rad);
			m_color = m_font.GetColor();
			m_color.a = m_lifeTime / m_maxLifeTime;
			m_curStyle.normal.textColor = m_color;
		}
	}

	public void Draw()
	{
		// Labels are hidden, not removed, while paused.
		if(!SingletonManual<PauseManager>.Instance.IsPause())
			GUI.Label(m_pos, m_text, m_curStyle);
	}

	public float GetLifeTime()
	{
		return m_lifeTime;
	}
}
