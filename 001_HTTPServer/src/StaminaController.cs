/*
 * Base stamina stub: it never reports breathing, ignores both setters and always returns a current
 * stamina equal to the fixed maximum of 1000.
 */
using UnityEngine;

public class StaminaController : MonoBehaviour
{
	public virtual bool IsBreathing()
	{
		return false;
	}

	public virtual void SetCurrentStamina(float value)
	{
	}

	public virtual float GetCurrentStamina()
	{
		return GetMaxStamina();
	}

	public virtual void SetMaxStamina(float value)
	{
	}

	public virtual float GetMaxStamina()
	{
		return 1000f;
	}
}
