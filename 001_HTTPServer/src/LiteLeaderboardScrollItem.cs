/*
 * One row of a compact leaderboard drawn with immediate-mode GUI. Layout values set in the
 * inspector are normalized to the screen. Init converts them to pixels and builds a one-pixel
 * background texture, and Draw paints the background, the rank, name and score labels, the avatar
 * and the rating-change icon, all shifted by a scroll offset. SetData and the setters fill the row
 * from parsed user data. Init must run before Draw, since Draw uses the pixel rects and texture
 * that Init creates.
 */
using UnityEngine;

[System.Serializable]
public class LiteLeaderboardScrollItem
{
	#region Fields
	[SerializeField] protected HUDLabel m_rankLabel;
	[SerializeField] protected HUDLabel m_nameLabel;
	[SerializeField] protected HUDLabel m_scoreLabel;
	[SerializeField] private Rect m_userBackgroundRect;
	[SerializeField] private Color m_userBackgroundColor = new Color(0.9f, 0.76f, 0.0f, 0.5f);
	[SerializeField] protected string m_replaceChars = "?";
	
	[SerializeField] protected HUDAvatar m_avatar = new HUDAvatar();
	[SerializeField] protected HUDTexture m_ratingChange = new HUDTexture();
	
	/// <summary>
	/// Stays -1 until SetID is called. SetIDs changes the avatar but leaves this value alone.
	/// </summary>
	private int m_id = -1;
	
	private int m_rank;
	private int m_scores;
		
	/// <summary>
	/// Scratch values that Draw reuses on every call instead of allocating new ones.
	/// </summary>
	protected Rect m_curRect = new Rect();
	protected Rect m_resultFotoRect = new Rect();
	protected Vector2 m_curPos = new Vector2();
	
	protected Texture2D m_userBackground = null;
	private Rect m_userBackgroundScreenRect = new Rect();
	
	protected bool m_visible = true;
	#endregion
	
	public LiteLeaderboardScrollItem()
	{
	}
	
	/// <summary>
	/// Copies layout, labels, icon, colour and replacement characters only. Rank, score, id and
	/// visibility start fresh, so a copied row has no data until it is set.
	/// </summary>
	public LiteLeaderboardScrollItem(LiteLeaderboardScrollItem item)
	{
		m_avatar.SetPos(item.m_avatar.GetPos());
		m_avatar.SetWH(item.m_avatar.GetWH());
		m_rankLabel = new HUDLabel(item.m_rankLabel);
		m_nameLabel = new HUDLabel(item.m_nameLabel);
		m_scoreLabel = new HUDLabel(item.m_scoreLabel);
		m_ratingChange = new HUDTexture(item.m_ratingChange);
		m_userBackgroundColor = item.m_userBackgroundColor;
		m_userBackgroundRect = item.m_userBackgroundRect;
		m_replaceChars = item.m_replaceChars;
	}
	
	public virtual void Init(Atlas atlas)
	{
		m_rankLabel.Init();
		m_nameLabel.Init();
		m_scoreLabel.Init();
		InitRatinChange(atlas);
		
		Vector2 pos = m_avatar.GetPos();
		Vector2 scale = m_avatar.GetWH();
		// Normalized to pixels: an avatar at (0.1, 0.2) sized (0.05, 0.1) on a 1000x500 screen
		// becomes a rect at (100, 100) sized 50x50.
		m_resultFotoRect.Set(pos.x * Screen.width, pos.y * Screen.height, scale.x * Screen.width, scale.y * Screen.height);
		
		m_userBackgroundScreenRect.Set(m_userBackgroundRect.xMin * Screen.width, m_userBackgroundRect.yMin * Screen.height, m_userBackgroundRect.width * Screen.width, m_userBackgroundRect.height * Screen.height);
		// A 1x1 texture holding the background colour; DrawTexture stretches it over the whole
		// background rect.
		m_userBackground = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		m_userBackground.SetPixel(0, 0, m_userBackgroundColor);
		m_userBackground.Apply();
		
	}
	
	public void DeInit()
	{
		m_avatar.DeInit();
	}
	
	public virtual void Draw(Vector2 offset)
	{
		if (!m_visible)
			return;
		m_curRect.Set(m_userBackgroundScreenRect.xMin + offset.x, m_userBackgroundScreenRect.yMin + offset.y, m_userBackgroundScreenRect.width, m_userBackgroundScreenRect.height);
		
		GUI.DrawTexture(m_curRect, m_userBackground);
		
		// Each label is moved by the offset only for its own Draw, then set back to its unshifted
		// screen position, so offsets do not pile up from one call to the next.
		Utils.ToScreenPos(m_rankLabel.GetPos(), out m_curPos);
		m_rankLabel.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
		m_rankLabel.Draw();
		m_rankLabel.SetPos(m_curPos.x, m_curPos.y);
		Utils.ToScreenPos(m_nameLabel.GetPos(), out m_curPos);
		m_nameLabel.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
		m_nameLabel.Draw();
		m_nameLabel.SetPos(m_curPos.x, m_curPos.y);
		Utils.ToScreenPos(m_scoreLabel.GetPos(), out m_curPos);
		m_scoreLabel.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
		m_scoreLabel.Draw();
		m_scoreLabel.SetPos(m_curPos.x, m_curPos.y);
		
		// With offset (0, 40), an avatar rect at y 100 is drawn at y 140.
		m_curRect = m_resultFotoRect;
		m_curRect.x += offset.x;
		m_curRect.y += offset.y;
		
		m_avatar.SetRect(m_curRect.x, m_curRect.y, m_curRect.width, m_curRect.height);
		m_avatar.Draw();
		
		Rect r = m_ratingChange.GetRect();
		m_curRect = r;
		m_curRect.x += offset.x;
		m_curRect.y += offset.y;

		m_ratingChange.SetRect(m_curRect);
		m_ratingChange.Draw();
		// Restores the saved rect so the next Draw starts again from the unshifted position.
		m_ratingChange.SetRect(r);
	}
	
	public void Tick(Vector2 offset)
	{
	}
	
	public void SetData(LeaderBoardLiteParsingItem.UserData data)
	{
		// A missing entry shows a placeholder name and leaves the previous rank, score and id in
		// place.
		if (data == null)
		{
			SetName(". . .");
			return;
		}
		
		SetName(data.m_name);
		SetRank(data.m_rank);
		SetScore(data.m_score);
		SetID(data.m_uid);
	}
		
	public bool IsVisible()
	{
		return m_visible;
	}
	
	public string GetName()
	{
		return m_nameLabel.GetText();
	}
	
	public int GetRank()
	{
		return m_rank;
	}
	
	public int GetScore()
	{
		return m_scores;
	}
	
	public void SetVisible(bool active)
	{
		m_visible = active;
		// The avatar's visibility is only touched once the avatar reports itself valid.
		if (m_avatar.IsValid)
			m_avatar.Visible = active;
	}
	
	public void SetName(string name)
	{
		// An empty name is ignored, so the label keeps its previous text.
		if (name.Length > 0)
			m_nameLabel.SetText(StringUtils.ReplaceUnsupportedCharacters(name, m_nameLabel.GetGuiStyle().font, m_replaceChars), true);
	}
	
	public void SetRankChanges(HUDTexture ratingChange, Atlas atlas)
	{
		m_ratingChange = new HUDTexture(ratingChange);
		InitRatinChange(atlas);
	}
	
	private void InitRatinChange(Atlas atlas)
	{
		// A rating-change icon with no name is hidden and is not initialized with the atlas.
		if (string.IsNullOrEmpty(m_ratingChange.GetName()))
		{
			m_ratingChange.SetActive(false);
		}
		else
		{
			m_ratingChange.SetActive(true);
			m_ratingChange.Init(atlas);
		}
	}
	
	public void SetRank(int rank)
	{
		m_rank = rank;
		// Zero or negative ranks are still stored, but they are shown as a placeholder.
		if (m_rank <= 0)
			m_rankLabel.SetText(". . .", true);
		else
			m_rankLabel.SetText(rank.ToString(), true);
	}
	
	public void SetScore(int score)
	{
		m_scores = score;
		m_scoreLabel.SetText(Utils.FormatNumberByDigitNumber(score, 3), true);
	}
	
	public void ClearColor()
	{
		// Fully transparent, so the background rect draws nothing visible.
		SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
	}
	
	public void SetColor(Color color)
	{
		m_userBackgroundColor = color;
		// Before Init there is no texture yet. The stored colour is used when Init creates it.
		if (m_userBackground != null)
		{
			m_userBackground.SetPixel(0, 0, m_userBackgroundColor);
			m_userBackground.Apply();
		}
	}
		
	public void SetID(int uid)
	{
		m_id = uid;
		// Passes an empty second id to the avatar; SetIDs is the way to supply one.
		m_avatar.Init(uid, string.Empty);
	}
	
	public int GetID()
	{
		return m_id;
	}
	
	public void SetIDs(int uid, string fbid)
	{
		m_avatar.Init(uid, fbid);
	}
}
