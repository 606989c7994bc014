/*
 * Turns its object about the forward axis from horizontal mouse drags and keeps it spinning after
 * release. At start it also switches on a random set of Blocks.
 */
using UnityEngine;

public class Mechanics : MonoBehaviour
{
    private const float ClickedPos = 0;
    public GameObject[] Blocks;
    float f_lastX = 0f;
    int RRange;
    int rangeEdge;
    float f_steps = 0f;
    float f_difX = 2f;       // increasing/decreasing movement speed
    int i_direction = 1;     // rotation direction
    // Start is called before the first frame update
    void Start()
    {
        rangeEdge = PlayerPrefs.GetInt("rangeEdge");
        // RRange lies in 0 to rangeEdge-1 and the loop runs RRange+1 times, so it makes 1 to
        // rangeEdge picks from indices 0-31, repeats possible; Blocks needs 32 entries.
        RRange = Random.Range(0, rangeEdge);
        for (int i = 0; i <= RRange; i++)
        {
            Blocks[Random.Range(0, 32)].gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            f_difX = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            f_difX = Mathf.Abs(f_lastX - Input.GetAxis("Mouse X"));

            if (f_lastX < Input.GetAxis("Mouse X"))
            {
                i_direction = -1;
                transform.Rotate(Vector3.forward, -f_difX);
            }
            if (f_lastX > Input.GetAxis("Mouse X"))
            {
                i_direction = 1;
                transform.Rotate(Vector3.forward, f_difX);
            }

            f_lastX = -Input.GetAxis("Mouse X");
        }
        else
        {
            // After release the step drifts toward 0.1 by 0.01 a frame, so from 0.5 it takes 40
            // frames. The spin keeps the direction of the last drag.
            if (f_difX > 0.1f)
            {
                f_difX -= 0.01f;
            }
            if (f_difX < 0.1f)
            {
                f_difX += 0.01f;
            }

            transform.Rotate(Vector3.forward, f_difX * i_direction);
        }

    }



}
