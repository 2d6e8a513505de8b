/// <summary>
/// Unlocks the first time the player bribes the crowd after a defeat.
/// </summary>
[System.Serializable]
public class BribeAchievement : Achievement
{
    public override void OnBribe()
    {
        if (!IsAchieved())
        {
            Achieve();
        }
    }

    public override void DeInit()
    {
    }
}
