/// <summary>
/// Notified of cutter damage and breakage, neutral player steps and stamina use.
/// </summary>
public interface ICharacterDiverseListener 
{
	void OnCutterBrokenPart(Character character, Cutter cutter);
	
	void OnCutterBroken(Character character, Cutter cutter);
	
	void OnPlayerNeutralStep();
	
	void OnPlayerStaminaUse(float percent);
}
