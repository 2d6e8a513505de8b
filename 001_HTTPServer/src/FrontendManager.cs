using UnityEngine;

public class FrontendManager
{
}
