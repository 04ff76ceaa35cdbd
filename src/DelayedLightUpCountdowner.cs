/*
 * Waits a set delay, then broadcasts BeginLightingUp to this GameObject and its children and
 * removes only this component, so the message is sent once.
 */
using UnityEngine;

public class DelayedLightUpCountdowner : MonoBehaviour
{
    public float LightingUpSourceLoc { get; set; }
    public bool DoLightConnectingStreets { get; set; }
    /// <summary>
    /// Left at -1, an uninitialized countdowner fires on its first Update.
    /// </summary>
    private float timeUntilLightUp = -1f;
    
    public void Initialize(float _delay, float _lightingUpSourceLoc, bool _doLightConnectingStreets)
    {
        timeUntilLightUp = _delay;
        LightingUpSourceLoc = _lightingUpSourceLoc;
        DoLightConnectingStreets = _doLightConnectingStreets;
    }
    void Update()
    {
        timeUntilLightUp -= Time.deltaTime;
        if(timeUntilLightUp <= 0f)
        {
            BroadcastMessage("BeginLightingUp");
            Destroy(this);
        }
    }
}
