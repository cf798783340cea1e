/*
 * Stretches a sprite at Start so it covers the orthographic camera's full view, and skips objects
 * that have no SpriteRenderer.
 */
using UnityEngine;

public class fitToScreen : MonoBehaviour
{
    void Start()
    {
        var sr = GetComponent<SpriteRenderer>();
        if (sr == null)
            return;

        transform.localScale = new Vector3(1, 1, 1);
        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;

        // orthographicSize is half the view height in world units; e.g. size 5 on a 1920x1080
        // screen gives a height of 10 and a width of 10/1080*1920 ≈ 17.78, so a sprite 2 by 1
        // units gets a scale of about 8.89 by 10.
        var worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        var tmp = transform.localScale;
        tmp.x = worldScreenWidth / width;
        transform.localScale = tmp;

        tmp = transform.localScale;
        tmp.y = worldScreenHeight / height;
        transform.localScale = tmp;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
