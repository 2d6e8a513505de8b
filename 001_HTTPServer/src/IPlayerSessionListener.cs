/// <summary>
/// Callbacks for meters walked, calories lost and cutters broken.
/// </summary>
public interface IPlayerSessionListener
{
    void OnStep(int meters);
    void OnWeightLoss(int caloryCount);
    void OnBrokeCutter(int count);
}
