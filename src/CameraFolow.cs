using UnityEngine;

public class CameraFolow : MonoBehaviour
{
    /// <summary>
    /// Maximum distance per frame the camera moves. BallMovement sets it to 3 during a speed-up and
    /// back to 0.9 afterwards.
    /// </summary>
    public float frame;
    public Transform Player;
    // Start is called before the first frame update
    void Start()
    {

        frame = 0.9f;
        Player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    // Update is called once per frame
    void Update()
    {


        transform.position = Vector3.MoveTowards(transform.position, new Vector3(Player.transform.position.x, Player.transform.position.y - 9f, Player.transform.position.z - 15f), frame);
        transform.LookAt(Player);

    }
}
