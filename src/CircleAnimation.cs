/*
 * Flips an image between the white and red sprites every `period` seconds, starting white, timed
 * from level load.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleAnimation : MonoBehaviour
{
    public Image image;
    float timer;
    public float period = 1f;
    public Sprite white;
    public Sprite red;
    bool is_white;

    void Awake()
    {
        timer = Time.timeSinceLevelLoad;
        image.sprite = white;
        is_white = true;
    }

    void Update()
    {
        if (Time.timeSinceLevelLoad - timer > period)
        {
            timer = Time.timeSinceLevelLoad;
            is_white = !is_white;
            if (is_white)
            {
                image.sprite = white;
            }
            else
            {
                image.sprite = red;
            }
        }
    }
}
