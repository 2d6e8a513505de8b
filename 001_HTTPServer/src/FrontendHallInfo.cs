using UnityEngine;

public class FrontendHallInfo
{
}
