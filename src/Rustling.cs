/*
 * Plays a sound when a tagged character enters the trigger, then ignores further entries until a
 * cooldown of Delay seconds runs out.
 */
using UnityEngine;

//кусты шумят, если рядом враг
public class Rustling : MonoBehaviour
{
    public AudioSource source;
    float timer;
    public float Delay=3f;

    void Update()
    {
        if(timer > 0)
        {
            timer -= Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // With Delay 3, at most one play happens per three seconds, whoever enters.
        if (timer > 0) return;
        switch (other.gameObject.tag)
        {
            case "Player":
            case "Victim":
            case "Hunter":
                timer = Delay;
                source.Play();
                break;
        }
    }
}
