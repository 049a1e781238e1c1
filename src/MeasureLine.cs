/*
 * Carries one integer time set by other code; Start and Update do nothing.
 */
using UnityEngine;

public class MeasureLine : MonoBehaviour {
    [HideInInspector]
    public int time;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
