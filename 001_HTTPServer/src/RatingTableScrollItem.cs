using UnityEngine;

public class RatingTableScrollItem
{
}
