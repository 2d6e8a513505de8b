/// <summary>
/// Callbacks for a weapon dropped on death or by a trap.
/// </summary>
public interface IWeaponDropListener
{
    void OnWeaponDropOnDeath(Weapon weapon);
    void OnWeaponDropOnTrap(Weapon weapon);
}
