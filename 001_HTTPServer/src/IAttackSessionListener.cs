/// <summary>
/// Receives attack events: hits with blood and damage, foothold hits, special hits, dodges and
/// combo counts.
/// </summary>
public interface IAttackSessionListener
{
	void OnHit(int bloodShed, int damage);
	
	void OnHitInFoothold(int characterCount);
	
	void OnSpecialHited(int flightDistance, int starCount);
	
	void OnSuccessfulDodge(int vsLion);
	
	void OnMaxCombo(int maxCombo);
	
	void OnCombo(int count);
}
