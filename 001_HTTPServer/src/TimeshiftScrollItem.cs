using UnityEngine;

public class TimeshiftScrollItem
{
}
