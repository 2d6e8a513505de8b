// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Space = 32,
        LeftArrow = 276,
        RightArrow = 275,
        B = 98,
        C = 99,
        Comma = 44,
        DownArrow = 274,
        Escape = 27,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        KeypadEnter = 271,
        L = 108,
        LeftBracket = 91,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Period = 46,
        Quote = 39,
        R = 114,
        Return = 13,
        RightBracket = 93,
        RightShift = 303,
        Semicolon = 59,
        Slash = 47,
        T = 116,
        U = 117,
        UpArrow = 273,
        V = 118,
        Y = 121
    }
}
