/// <summary>
/// Gives each of six character body parts its own bit in a byte, so parts combine with |; the
/// aliases reuse those bits, and the extensions test for overlap, containment or emptiness.
/// </summary>
[System.Flags]
public enum CharacterPart : byte
{
    None = 0,
    head = 1, // 1
    leftarm = 2, // 2
    rightarm = 4, // 4
    leftleg = 8, // 8
    rightleg = 16, // 16
    body = 32, // 32
    All = 63, // 63
    Head = head,
    Body = body,
    LeftArm = leftarm,
    ArmLeft = leftarm,
    LeftHand = leftarm,
    LHand = leftarm,
    LeftShoulder = leftarm,
    RightArm = rightarm,
    RHand = rightarm,
    RightShoulder = rightarm,
    LeftLeg = leftleg,
    LLeg = leftleg,
    LeftBoot = leftleg,
    RightLeg = rightleg,
    RLeg = rightleg,
    RightBoot = rightleg,
    Helmet = head,
    Entrails = body,
    PartHand = leftarm | rightarm,
    PartAll = All,
    /// <summary>
    /// Number follows PartAll and so equals 64, a bit outside All.
    /// </summary>
    Number
}

public static class CharacterPartExtensions
{
    public static bool HasFlag(this CharacterPart _this, CharacterPart flag)
    {
        // True on any shared bit: PartHand (6) & leftarm (2) is 2, so true; any test against None
        // is false.
        return !((_this & flag) == CharacterPart.None);
    }

    /// <summary>
    /// True when every bit of part (a CharacterPart value as a byte) is set.
    /// </summary>
    public static bool Contains(this CharacterPart _this, byte part)
    {
        return ((byte)_this & part) == part;
    }

    public static bool IsNone(this CharacterPart _this)
    {
        return _this == CharacterPart.None;
    }
}
