using UnityEngine;

/// <summary>The battle HUD's counter of the points won in an invasion session.</summary>
public class InvasionBattlePointsUI : MonoBehaviour
{
}
