/*
 * Has a single method that deactivates whichever GameObject is passed to it.
 */
using UnityEngine;

public class hideChatOuter : MonoBehaviour
{
    public void hideChat(GameObject o)
    {
        o.SetActive(false);
    }
}
