/*
 * Deactivates its own game object as soon as it starts; its Update does nothing.
 */
using UnityEngine;

public class NGUIfps : MonoBehaviour
{
    float accum = 0;
    int frames = 0;
    float timeleft;

    public static float FPS { get; private set; }
    
    UILabel label;

    public float updateInterval = 0.5F;
    
    void Start()
    {
        gameObject.SetActive(false);
    }
    
    void Update()
    {
    
    }
}
