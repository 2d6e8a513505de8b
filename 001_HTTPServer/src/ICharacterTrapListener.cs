/// <summary>
/// Notified with punch details when a trap damages a character, and on hands-of-fate sends.
/// </summary>
public interface ICharacterTrapListener
{
	void OnTrapDamaged(Character current, Trap trap, Punchable.PunchInfo punchInfo);

	void OnTrapHandsOfFateSent();
}
