/*
 * Shows one tile of a 4×4 texture atlas on the screen renderer when on, and a dimmed fixed offset
 * when off, updating every frame.
 */
using UnityEngine;

public class Monitor : MonoBehaviour
{
    [Range(0, 15)]
    public int screenImage;
    public bool on;
    public Transform screen;
    Renderer rend;

    // Start is called before the first frame update
    void Start()
    {
        rend = screen.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (on)
        {
            rend.material.SetColor("_EmissionColor", new Color(1.517f, 1.517f, 1.517f, 1f));
            // The column is screenImage % 4 and the row is screenImage / 4, so 6 gives offset
            // (0.5, 0.25).
            rend.material.SetTextureOffset("_MainTex", new Vector2(.25f * (screenImage % 4), .25f * (screenImage / 4)));
        } else
        {
            rend.material.SetColor("_EmissionColor", new Color(.3f, .3f, .3f, .3f));
            rend.material.SetTextureOffset("_MainTex", new Vector2(0, 0.5f));
        }
    }
}
