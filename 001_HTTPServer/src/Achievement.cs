/*
 * Holds one achievement's identifiers, which are set in the Unity inspector, along with its
 * translated name and description, an achieved flag and a progress counter. Subclasses decide when
 * the goal is met and call Achieve, which sets the flag and then notifies each registered
 * listener. Init has to run before GetName or GetDescription return anything but empty strings.
 * GetPicture loads a texture that matches the current HUD quality setting.
 */
using UnityEngine;


public abstract class Achievement
{
    private ListenersContainer<IAchievementListener> m_listeners = new ListenersContainer<IAchievementListener>();
    
    [SerializeField]
    private string m_achievementID;
    [SerializeField]
    private string m_gameCenterID;
    [SerializeField]
    private string m_amazonGameCircleID;

    protected bool m_isIngame = false;
    
    private string m_achievementName = string.Empty;
    
    private string m_description = string.Empty;
    
    protected bool m_isAchieved = false;

    private int m_currentProgress = 0;
    private int m_targetProgresss = 1;

    /// <summary>
    /// The description key is the ID with "_desc" appended. For example, ID "win3" is translated as
    /// "win3_desc".
    /// </summary>
    public virtual void Init()
    {
        m_achievementName = m_achievementID.Translate();
        m_description =( m_achievementID + "_desc").Translate();
    }

    public ListenersContainer<IAchievementListener> GetListeners()
    {
        return m_listeners;
    }

    public bool IsAchieved()
    {
        return m_isAchieved;
    }

    public virtual void OnBribe()
    {
    }

    /// <summary>
    /// The flag is set before listeners are called, so any listener that checks IsAchieved sees
    /// true.
    /// </summary>
    protected void Achieve()
    {
        m_isAchieved = true;
      
        m_listeners.CallMethod((listener) => listener.Achieved(this) );
    }

    /// <summary>
    /// Unlike Achieve, this does not notify listeners.
    /// </summary>
    public void SetIsAchieved(bool value)
    {
        m_isAchieved = value;
    }

    public string GetName()
    {
        return m_achievementName;
    }

    public string GetDescription()
    {
        return m_description;
    }

    public string GetGameCenterId()
    {
        return m_amazonGameCircleID;
    }

    public string GetAchievementId()
    {
        return m_achievementID;
    }

    /// <summary>
    /// The path ends in "_H" when high-texture HUD quality is on and "_L" otherwise, so both
    /// variants need to exist under Textures/GUI/Achievements.
    /// </summary>
    public Texture2D GetPicture()
    {
        Texture2D picture = null;

        if (SingletonGameObject<QualityManager>.Instance.GetQuality().m_highTextureHud)
        {
            picture = ResourcesProvider.LoadSync("Textures/GUI/Achievements/" + this.m_achievementID + "_H", typeof(Texture2D)) as Texture2D;
        }
        else
        {
            picture = ResourcesProvider.LoadSync("Textures/GUI/Achievements/" + this.m_achievementID + "_L", typeof(Texture2D)) as Texture2D;
        }
        return picture;

    }

    public bool IsIngame()
    {
        return m_isIngame;
    }

    public void ResetName()
    {
        m_achievementName = string.Empty;
    }

    /// <summary>
    /// With current progress 2 and target 5 the text is the translated ID, then ": 2\5". Once
    /// achieved, the counts are replaced by "already achieved!".
    /// </summary>
    public override string ToString()
    {
        string result = GetAchievementId().Translate() + ": ";
        if (m_isAchieved)
            return result + "already achieved!";
        else
            return result + m_currentProgress + "\\" + m_targetProgresss;
    }

    public void SetCurrentProgress(int progress)
    {
        m_currentProgress = progress;
    }

    public void SetTargetProgress(int progress)
    {
        m_targetProgresss = progress;
    }

    public abstract void DeInit();
}
