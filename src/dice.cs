/*
 * Holds an open-state flag, an angle and a maximum scale that defaults to 1; Update does nothing.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class dice : MonoBehaviour
{
    public bool isOpenState;
    private float angle;
    public float maxScale = 1;

    void Update()
    {
    }
}
