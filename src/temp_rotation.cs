using UnityEngine;

public class temp_rotation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Assigns a new random rotation every frame.
        transform.rotation = Random.rotation;
    }
}
