/*
 * Clears objects left below the player: every frame it moves to 50 units under the player and
 * destroys the GameObject of every collider within 15 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    public GameObject Player;
    Collider[] col;
    // Start is called before the first frame update
    void Start()
    {

        Player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {

        transform.position = new Vector3(Player.transform.position.x, Player.transform.position.y - 50, Player.transform.position.z);
        col = Physics.OverlapSphere(transform.position, 15f);
        StartCoroutine(Delete());

    }
    /// <summary>
    /// The loop runs before the first yield, so the objects are destroyed in the same frame
    /// StartCoroutine is called.
    /// </summary>
    IEnumerator Delete()
    {
        for (int i = 0; i < col.Length; i++)
        {
            Debug.Log("destroyed");
            Destroy(col[i].gameObject);
        }
        yield return new WaitForSeconds(0);
    }
}
