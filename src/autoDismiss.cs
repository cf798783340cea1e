/*
 * Hides its object after a little over three seconds, while an optional Image fill shows the
 * elapsed fraction and the timer resets for the next showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class autoDismiss : MonoBehaviour
{
    private float time;
    public Image fill;
    private void Update()
    {

        if (time > 3f)
        {
            gameObject.SetActive(false);
            time = 0;
        }
        else
        {
            time += Time.deltaTime;
        }
        if (fill != null)
        {
            fill.fillAmount = time / 3f;
        }
    }

}
