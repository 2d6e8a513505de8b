/// <summary>
/// Callback interface that is handed an Achievement object once it is achieved.
/// </summary>
public interface IAchievementListener
{
	void Achieved(Achievement achievement);
}
