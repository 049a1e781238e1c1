/*
 * Stores one displayed note's MIDI message and a missed flag for other code to read and set. It
 * also lets callers swap the sprites of its note and tail images; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using AudioSynthesis.Midi;


public class NoteScore : MonoBehaviour {
    public Image noteIamge;
    public Image tailImage;

    [HideInInspector]
    public MidiMessage _midMessage;

    [HideInInspector]
    public bool _markedMissed;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetImage(Sprite sprite)
    {
        noteIamge.sprite = sprite;
    }

    public void SetTailImage(Sprite sprite)
    {
        tailImage.sprite = sprite;
    }
}
