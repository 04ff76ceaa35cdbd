/*
 * A MonoBehaviour whose Start and Update hooks run no code.
 */
using UnityEngine;

public class WorldUnveilEffect : MonoBehaviour {
	
	void Start () {
	}
	
	
	void Update () {
	}
}
