/*
 * Serializable set of six behaviour kinds that IController.SetBehaviourType accepts.
 */
using System;

[Serializable]
public enum BehaviourType
{
    Fighter,
    Destructor,
    Defender,
    Survival,
    Friendly,
    Glory
}
