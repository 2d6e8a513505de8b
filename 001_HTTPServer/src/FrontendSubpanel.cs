using UnityEngine;

public class FrontendSubpanel
{
}
