/*
 * Keeps one music object alive across scene loads. A later copy hands the surviving object's
 * AudioSource to slot 0 of the new scene's UIManager, then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Music : MonoBehaviour
{
    static List<GameObject> _ddolObjects = new List<GameObject>();
    static Music _instance = null;
    UIManager UImanager;
    void Awake()
    {
        UImanager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>();
        if (_instance != null && _instance != this)
        {
            UImanager.ASources[0] = _ddolObjects[0].gameObject.GetComponent<AudioSource>();

            Destroy(this.gameObject);
            return;
        }
        _ddolObjects.Add(this.gameObject);
        _instance = this;
        DontDestroyOnLoad(this.gameObject);



    }
    // Update is called once per frame
    void Update()
    {





    }
}
