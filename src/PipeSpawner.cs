using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PipeSpawner : MonoBehaviour
{
    public float roadLength = 12f;
    private int amountOfRoad = 20;
    private int parcaSayisi = 7;
    public GameObject[] roadPrefabs;
    public GameObject[] BackGrounds;
    private float spawnZ;
    private Transform playerTransform;
    int rangeValue;
    // Start is called before the first frame update
    void Start()
    {
        rangeValue = 14;
        PlayerPrefs.SetInt("rangeEdge", rangeValue);
        StartCoroutine(RangeGrow());
        playerTransform = GameObject.FindGameObjectWithTag("Player").gameObject.transform;
        for (int i = 0; i < amountOfRoad; i++)
        {
            this.Spawn();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // The scene sets roadLength to -12, so each Spawn lowers spawnZ by 12 and raises this threshold
        // by 12.
        if (playerTransform.position.y > (amountOfRoad * roadLength) - spawnZ)
        {
            this.Spawn();
        }


    }
    void Spawn()
    {
        GameObject temp = Instantiate(roadPrefabs[0]);

        // With the scene's roadLength of -12 the segments stack upward: the nth sits at y = 60 + 12n.
        temp.transform.position = Vector3.down * spawnZ + new Vector3(0, 60, 0);
        spawnZ += roadLength;

    }
    /// <summary>
    /// Every 30 s raises rangeEdge by one. A value of 22 is undone at once, so it climbs from 14 to
    /// 21 over 210 s and stays there.
    /// </summary>
    IEnumerator RangeGrow()
    {
        Debug.Log(rangeValue);
        yield return new WaitForSeconds(30);
        rangeValue++;
        PlayerPrefs.SetInt("rangeEdge", rangeValue);
        StartCoroutine(RangeGrow());
        if (rangeValue >= 22)
        {
            rangeValue--;
            PlayerPrefs.SetInt("rangeEdge", rangeValue);
        }
    }
}
