using UnityEngine;

/// <summary>
/// Only exposes the Blends array. Start and Update do nothing.
/// </summary>
public class Spawn : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject[] Blends;
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }
}
