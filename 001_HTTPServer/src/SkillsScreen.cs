using UnityEngine;

public class SkillsScreen
{
}
