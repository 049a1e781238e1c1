/*
 * Empty component: Start and Update have no bodies, so attaching it adds no behaviour.
 */
using UnityEngine;
using AudioSynthesis;
using AudioSynthesis.Bank;
using AudioSynthesis.Sequencer;
using AudioSynthesis.Synthesis;
using NAudio.Midi;

public class MidiRecorder : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
