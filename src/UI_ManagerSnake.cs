using UnityEngine;

/// <summary>
/// The snakes and ladders screen's manager; the bet panel clears its table flag.
/// </summary>
public class UI_ManagerSnake : MonoBehaviour
{
    public bool isTable;
}
