/*
 * Shrinks this object's local scale to 0.05 on x and y when it wakes.
 */
using UnityEngine;

public class GameWorld : MonoBehaviour
{
    private void Awake()
    { 
        transform.localScale = new Vector3(0.05f, 0.05f, 1);
    }
}
