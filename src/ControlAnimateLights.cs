using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches each listed lamp on or off at random, at a fixed interval after a start delay.
/// </summary>
public class ControlAnimateLights : MonoBehaviour
{
    public List<ButtonLamp> controls;
    public float interval = 1f;
    public float startTime = 1f;
    int result;

    // Start is called before the first frame update
    void Start()
    {
        // Run is found by name, so renaming that method silently stops the blinking.
        InvokeRepeating("Run", startTime, interval);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void Run()
    {
        foreach (var item in controls)
        {
            // The upper bound is exclusive, so result is 0 or 1, giving each lamp an even chance
            // of being on.
            result = Random.Range(0, 2);
            item.on = intToBool(result);
        }
    }

    public static bool intToBool(int Number)
    {
        if (Number != 0)
        {
            return true;
        }
        return false;
    }
}
