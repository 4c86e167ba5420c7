/*
 * Drives a lamp's emission color from two public fields, checked every frame. When on, the color
 * matching lightColor is written to the lamp renderer's material; when off, emission is set to
 * black with zero alpha. Start caches the Renderer of the lamp transform, so lamp must be assigned
 * before Start runs.
 */
using UnityEngine;

public class ButtonLamp : MonoBehaviour
{
    public bool on;
    public Transform lamp;
    public enum eColor { Red, Yellow, Green, Blue };
    public eColor lightColor;
    Renderer rend;


    // Start is called before the first frame update
    void Start()
    {
        rend = lamp.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (on)
        {
            switch(lightColor)
            {
                case eColor.Red:
                    rend.material.SetColor("_EmissionColor", new Color(1f,0f,0.02f,1f));
                    break;
                case eColor.Yellow:
                    rend.material.SetColor("_EmissionColor", new Color(1f,0.65f,0f,1f));
                    break;
                case eColor.Green:
                    rend.material.SetColor("_EmissionColor", new Color(0.15f,1f,0f,1f));
                    break;
                case eColor.Blue:
                    rend.material.SetColor("_EmissionColor", new Color(0f,0.33f,1f,1f));
                    break;
            }
        } else
        {
            rend.material.SetColor("_EmissionColor", new Color(0f,0f,0f,0f));
        }
    }
}
