/*
 * Tints the assigned material a random color once at startup.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public Material Renk;
    void Start()
    {
        // ColorHSV defaults allow any hue, saturation and brightness.
        Renk.color = Random.ColorHSV();
    }

    void Update()
    {

    }
}
