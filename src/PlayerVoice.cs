/*
 * Plays pain cries on a voice AudioSource and reports Active once a delay after Awake has passed.
 * Awake loads the background breath clip into the source and starts a coroutine that sets _active
 * after activate_delay seconds.
 */
using System.Collections;
using UnityEngine;

public class PlayerVoice : MonoBehaviour {
    [Header("    Sounds")]
    public AudioSource VoiceAS;
    public AudioClip[] Pain;
    [Header("    States")]
    [HideInInspector]
    public bool Talking;
    [HideInInspector]
    public bool Breathing;

    public bool Active { get { return _active; } }
    private int AudioTime;

    private bool _active = false;
    public float activate_delay = 2;


    public void PlayPain(float strength, float volume = 1)
    {
        if (!VoiceAS.isPlaying)
        {
            // Strength 0..1 picks the clip, e.g. 0.5 with five clips gives index 2; a cry plays
            // only when the source is silent.
            int index = (int)(strength * (Pain.Length - 1));
            VoiceAS.clip = Pain[index];
            VoiceAS.volume = volume;
            VoiceAS.Play();
        }
    }

    void Awake()
    {
        AudioClip bgr = SoundManager.Load("backgroundBreath");
        AudioClip breath = SoundManager.Load("breath");
        VoiceAS.clip = bgr;

        activate();
    }

    private void activate()
    {
        StartCoroutine(OnWithDelay(activate_delay));
    }

    private IEnumerator OnWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        _active = true;

    }



    public void FillReferences()
    {
        // Finds the voice source on a child named "as_voice".
        VoiceAS = transform.FindChild("as_voice").GetComponent<AudioSource>();
    }
}
