/*
 * Turns an analog axis reading into -1, 0 or 1, and treats any magnitude up to 0.3 as zero. For
 * example, 0.25 gives 0 and -0.6 gives -1.
 */
using UnityEngine;

public static class InputUtils
{
    public const float AxisSensitivity = 0.3f;
    
    public static int GetAxisInt(string name)
    {
        if(Mathf.Abs(Input.GetAxis(name)) <= AxisSensitivity)
        {
            return 0;
        }
        
        return Input.GetAxis(name) > 0 ? 1 : -1;
    }
    
    /// <summary>
    /// Works the same way on the raw value, before Unity applies any smoothing.
    /// </summary>
    public static int GetAxisRawInt(string name)
    {
        if(Mathf.Abs(Input.GetAxisRaw(name)) <= AxisSensitivity)
        {
            return 0;
        }
        
        return Input.GetAxisRaw(name) > 0 ? 1 : -1;
    }
}
