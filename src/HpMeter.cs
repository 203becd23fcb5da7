/*
 * Plays a heartbeat whose volume and pitch rise as health falls. A tracked value follows Hp by at
 * most step per frame, so sudden damage fades in; the loss fraction maps volume from 0 to
 * MaxVolume and pitch from Pitch.x to Pitch.y.
 */
using UnityEngine;

public class HpMeter : MonoBehaviour
{
    [Range(0,1)]
    public float MaxVolume = 1;
    public Vector2 Pitch;
    private float max_hp;
    private AudioSource as_heart;
    float step = 1;
    float prev_value = -1;

    // Use this for initialization
    void Start()
    {
        max_hp = Player.Instance.GetMaxHp();
        prev_value = max_hp;
        as_heart = GetComponent<AudioSource>();
        as_heart.volume = 0;
        as_heart.pitch = Pitch.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.Instance.Dead) return;

        var delta = Player.Instance.Hp - prev_value;
        if (Mathf.Abs(delta) > step)
        {
            prev_value = prev_value + Mathf.Sign(delta) * step;

            // Example: max 100, tracked value 60 gives 0.4, so volume 0.4 times MaxVolume.
            float percent = (max_hp - prev_value) / max_hp;
            as_heart.volume = percent * MaxVolume;
            as_heart.pitch = percent * (Pitch.y - Pitch.x) + Pitch.x;
        }
    }

   
}
