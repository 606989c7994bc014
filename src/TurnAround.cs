using UnityEngine;

public class TurnAround : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns 1 degree per frame, so the spin rate depends on frame rate.
        transform.RotateAround(transform.position, Vector3.up, 1f);
    }
}
