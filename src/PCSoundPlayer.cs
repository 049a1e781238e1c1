/*
 * Declares the state of a synthesizer-driven sound source on a required AudioSource: a patch bank,
 * a synthesizer, a float sample buffer with a head index, a pause flag and a queue of MIDI
 * messages.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSynthesis.Bank;
using AudioSynthesis.Midi;
using AudioSynthesis.Synthesis;
using UnityEngine;

/// <summary>
/// Main functionality for current sound source
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PCSoundPlayer : MonoBehaviour {
    /// <summary>
    /// Embed dll bank file 
    /// </summary>
    [SerializeField] public StreamingAssetResouce bankSource;

    private PatchBank bank;

    private Synthesizer synthesizer;

    private AudioSource audioSource;

    private int bufferHead;

    public AudioSource AudioSource {
        get { return audioSource; }
    }

    private float[] currentBuffer;

    /// <summary>
    /// Output settings editable in the inspector, defaulting to one channel at 44100 Hz in
    /// 1024-sample buffers.
    /// </summary>
    [SerializeField] private int channel = 1;
    [SerializeField] private int sampleRate = 44100;
    [SerializeField] private int bufferSize = 1024;


    public PatchBank Bank {
        get { return bank; }
    }

    private bool pauseNow;


    private Queue<MidiMessage> mBallEventsQueue =
        new Queue<MidiMessage>();
}
