/// <summary>
/// Ingame achievement, met by any victory won while the game manager reports a handfight. It sets
/// no progress or target.
/// </summary>
[System.Serializable]
public class HandfightAchievement : Achievement, IGameSessionListener
{
    public HandfightAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IGameSessionListener{
    public void OnVictory(VictoryDesc victoryDesc)
    {
        if (IsAchieved())
        {
            return;
        }

        // The handfight state is read at the moment of the victory callback, not tracked over the
        // game.
        if (GameManager.Instance.IsHandfight())
        {
            Achieve();
        }
    }

    public void OnLooseChain(int count)
    {
    }
    // #comment: IGameSessionListener}
}
