/*
 * Static helpers that act on characters through the manager singletons. They switch a character's
 * input on and off, and for players also the controller of the neutral camera. They freeze or hide
 * every registered character, and they measure distances on the ground plane between a character
 * and other objects. The overloads for characters, cutters, buttons and the macler subtract radii
 * and clamp at zero, while the item and GameObject overloads measure center to center.
 * GetMoreNearestItem combines the nearest results of the three item managers into one winner.
 */
using UnityEngine;

/// <summary>
/// Extension methods
/// </summary>
public static class CharacterHelper
{
    /// <summary>
    /// Turn On ai
    /// </summary>
    public static void Enable(Character character)
    {
        character.Enable();

        // Non-player characters stop here; only the player's character also drives the camera
        // controller of the neutral camera.
        if (!character.IsPlayer())
            return;

        Camera cam = SingletonManual<CameraManager>.Instance.GetCamera("CameraNeutral");
        CameraStateController controller = cam.GetComponent<CameraStateController>();
        controller.Enable();
    }

    /// <summary>
    /// Pause AI Controller
    /// </summary>
    public static void Disable(Character character)
    {
        // Goes through DisableInput, so a player's state controller input is reset before the
        // camera's input is reset and the camera controller is switched off.
        DisableInput(character);

        if (!character.IsPlayer())
            return;

        Camera cam = SingletonManual<CameraManager>.Instance.GetCamera("CameraNeutral");
        CameraStateController controller = cam.GetComponent<CameraStateController>();
        controller.ResetInput();
        controller.Disable();
    }

    public static bool IsEnabled(Character character)
    {
        bool isEnabled = true;
        // Unlike Enable and Disable, the camera controller is checked for every character, so a
        // non-player reports false whenever that camera controller is off.
        isEnabled &= character.IsEnabled();

        Camera cam = SingletonManual<CameraManager>.Instance.GetCamera("CameraNeutral");
        CameraStateController controller = cam.GetComponent<CameraStateController>();
        isEnabled &= controller.IsEnabled();

        return isEnabled;
    }


    public static void EnableInput(Character character)
    {
        // Only the character is switched on; the camera controller is left as it is, unlike
        // Enable.
        character.Enable();
    }

    public static void FrezzeAllCharacters()
    {
        // Clears the auto-lock target, then puts every character into an inert state: idle status,
        // no move point, no input, no bleeding, immune to hits.
        SingletonManual<LockManager>.Instance.SetAutoLock(null);

        foreach (Character character in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            character.GetStateController().SetStatus(CharacterStateController.Status.Idle);
            // SetMovePoint also clears TargetOpp; in multiplayer real-time mode that clear raises
            // an event instead of assigning the field.
            character.GetStateController().SetMovePoint(null);
            DisableInput(character);
            character.GetHealth().ClearBleeding();
            character.SetHitImmune(true);
            if (character.IsAI())
            {
                // The navigation agent stops driving position and rotation and is switched off, so
                // frozen AI characters are not moved by pathing.
                NavMeshAgent agent = character.GetLocomotion().GetNavMeshAgent();
                agent.updatePosition = false;
                agent.updateRotation = false;
                agent.enabled = false;
            }
        }

        foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
        {
            // Cutters are made hit-immune as well, so neither characters nor cutters take hits
            // during the freeze.
            cutter.SetHitImmune(true);
        }
    }

    public static void HideAllCharacters(Character exception1, Character exception2)
    {
        foreach (Character character in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            // At most two characters stay active; passing null for an exception keeps no extra
            // character.
            if (character == exception1) continue;
            if (character == exception2) continue;
            character.gameObject.SetActive(false);
        }
    }

    public static void DisableInput(Character character)
    {
        character.Disable();
        // Players use CharacterStateControllerPlayer, whose input is reset after the character is
        // disabled.
        if (character.IsPlayer())
            (character.GetStateController() as CharacterStateControllerPlayer).ResetInput();
    }

    public static float Distance(Character character, Target target)
    {
        // A target holding a character is measured edge to edge; otherwise its cutter is used.
        if (target.GetCharacter())
            return Distance(character, target.GetCharacter());
        else
            return Distance(character, target.GetCutter());
    }

    public static float Distance(Character character1, Character character2)
    {
        // Height is dropped so only the ground-plane gap counts, and both body radii are
        // subtracted. Example: centers 2.0 apart with radii 0.5 and 0.4 give 1.1, and overlapping
        // bodies give 0 rather than a negative value.
        Vector3 position = character1.GetPosition() - character2.GetPosition();
        position.y = 0;
        float distance = position.magnitude;

        distance -= character1.GetLocomotion().GetCharacterRadius();
        distance -= character2.GetLocomotion().GetCharacterRadius();

        if (distance < 0)
            distance = 0;
        return distance;
    }

    public static float Distance(Character character, Weapon weapon)
    {
        // Item distances are center to center on the ground plane; no radius is subtracted on
        // either side.
        Vector3 charPosition = character.GetPosition();
        Vector3 weaponPosition = weapon.transform.position;

        Vector3 delta = charPosition - weaponPosition;
        delta.y = 0;
        return delta.magnitude;
    }

    public static float Distance(Character character, Potion potion)
    {
        Vector3 charPosition = character.GetPosition();
        Vector3 potionPosition = potion.transform.position;

        Vector3 delta = charPosition - potionPosition;
        delta.y = 0;
        return delta.magnitude;
    }

    public static float Distance(Character character, MoneyPack moneyPack)
    {
        Vector3 charPosition = character.GetPosition();
        Vector3 moneyPackPosition = moneyPack.transform.position;

        Vector3 delta = charPosition - moneyPackPosition;
        delta.y = 0;
        return delta.magnitude;
    }

    public static float SqrDistance(Character character, GameObject gameObject)
    {
        // Squared horizontal distance, for comparisons that can skip the square root.
        Vector3 position = character.GetPosition() - gameObject.transform.position;
        position.y = 0;
        return position.sqrMagnitude;
    }

    public static float Distance(Character character, GameObject gameObject)
    {
        Vector3 position = character.GetPosition() - gameObject.transform.position;
        position.y = 0;
        return position.magnitude;
    }

    public static float Distance(Character character, Cutter cutter)
    {
        // A cutter is treated as having a fixed radius of 0.5.
        return GetDistance(character, cutter.GetPosition(), 0.5f);
    }

    public static float Distance(Character character, Button button)
    {
        // A button counts as a point: only the character's radius is subtracted.
        return GetDistance(character, button.transform.position, 0f);
    }

    public static float Distance(Character character, MaclerController macler)
    {
        return GetDistance(character, macler.transform.position, 0.5f);
    }

    private static float GetDistance(Character character1, Vector3 position2, float radius2)
    {
        // Same edge-to-edge rule as the two-character overload, with the second radius given by
        // the caller. Example: a character of radius 0.4 whose center is 1.0 from a cutter gives
        // 1.0 - 0.4 - 0.5 = 0.1.
        Vector3 position = character1.GetPosition() - position2;
        position.y = 0;
        float distance = position.magnitude;

        distance -= character1.GetLocomotion().GetCharacterRadius();
        distance -= radius2;

        if (distance < 0)
            distance = 0;
        return distance;
    }

    public static void GetMoreNearestItem(out Weapon weapon, out Potion potion, out MoneyPack moneyPack, Character current)
    {
        weapon = SingletonManual<WeaponManager>.Instance.GetNearestWeapon(current);
        potion = SingletonManual<PotionManager>.Instance.GetNearestPotion(current);
        moneyPack = SingletonManual<MoneyPackManager>.Instance.GetNearestMoneyPack(current);

        // A missing item gets -1 so it fails the >= 0 test below; squared distances are enough
        // because only their order matters.
        float weaponDist = (weapon) ? (current.GetPosition() - weapon.transform.position).sqrMagnitude : -1f;
        float potionDist = (potion) ? (current.GetPosition() - potion.transform.position).sqrMagnitude : -1f;
        float moneyPackDist = (moneyPack) ? (current.GetPosition() - moneyPack.transform.position).sqrMagnitude : -1f;

        MonoBehaviour nearestItem = null;
        float maxDist = float.MaxValue;
        // Strict comparisons mean a tie keeps the earlier candidate, in the order weapon, potion,
        // money pack.
        if (weaponDist >= 0 && (maxDist > weaponDist))
        {
            maxDist = weaponDist;
            nearestItem = weapon;
        }
        if (potionDist >= 0 && (maxDist > potionDist))
        {
            maxDist = potionDist;
            nearestItem = potion;
        }
        if (moneyPackDist >= 0 && (maxDist > moneyPackDist))
        {
            maxDist = moneyPackDist;
            nearestItem = moneyPack;
        }

        // Only the nearest of the three stays set; all three come back null when no manager found
        // anything.
        if (nearestItem != weapon)
        {
            weapon = null;
        }

        if (nearestItem != potion)
        {
            potion = null;
        }

        if (nearestItem != moneyPack)
        {
            moneyPack = null;
        }
    }

    public static bool IsDoll(this Character _this)
    {
        CharacterHuman human = _this as CharacterHuman;
        if (human != null)
            return IsDoll(human);
        return false;
    }

    public static bool IsDoll(this CharacterHuman _this)
    {
        if (_this == null)
            return false;
        // Only in multiplayer real-time mode can a character be a doll; elsewhere this returns
        // false without asking the state controller.
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return false;
        return _this.GetStateController().IsDoll();
    }


}
