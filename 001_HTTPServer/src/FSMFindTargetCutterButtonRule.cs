/// <summary>
/// Правило поиска кнопки для пилы
/// </summary>
public class FSMFindTargetCutterButtonRule : FSMRule
{
    public FSMFindTargetCutterButtonRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        // The rule fails when the controller has no target or that target is not a
        // cutter.
        var target = state.GetCallback().GetController().GetTarget();
        if (target == null)
        {
            return false;
        }
        Cutter cutter = target.GetCutter();
        if (cutter == null)
        {
            return false;
        }
        // Get all cutter's buttons
        System.Collections.Generic.List<CutterButton> list = SingletonManual<ButtonManager>.Instance.GetButtonsByCutter(cutter);

        CutterButton result = null;
        float distance = float.MaxValue;
        UnityEngine.Vector3 pos = state.GetCallback().GetChar().GetPosition();

        // Find nearest button
        foreach (CutterButton item in list)
        {
            // Only buttons whose up type is set are candidates; the nearest is picked in the
            // horizontal plane.
            if (item.GetUpType())
            {
                UnityEngine.Vector3 dir = pos - item.transform.position;
                dir.y = 0.0f;
                if (distance > dir.sqrMagnitude)
                {
                    result = item;
                    distance = dir.sqrMagnitude;
                }
            }
        }

        if (result == null)
        {
            return false;
        }
        state.GetCallback().GetController().SetMovePoint(result.gameObject);
        return true;
    }
};
