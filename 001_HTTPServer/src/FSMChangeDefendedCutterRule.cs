/*
 * Fires only when the defended cutter was missing or broken and the Distributor, asked to find
 * another for this character, has left one assigned on the controller; an intact cutter never
 * fires it.
 */
using UnityEngine;

public class FSMChangeDefendedCutterRule : FSMRule
{
    public FSMChangeDefendedCutterRule(string name)
        : base(name) { }

    protected override bool CheckTriggered(FSMState state)
    {
        Cutter cutter = state.GetCallback().GetController().GetDefendedCutter();
        if (cutter == null || cutter.IsBroken())
        {
            // Сообщение диспетчеру - мы потеряли опорную точку
            SingletonManual<Distributor>.Instance.FindDefendCutter(state.GetCallback().GetChar());

            // Получаем то что он нам дал
            cutter = state.GetCallback().GetController().GetDefendedCutter();

            return (cutter != null);
        }

        return false;
    }
}
