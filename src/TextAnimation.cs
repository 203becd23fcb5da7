/*
 * Plays a fade-and-slide on a label, then runs a callback and resets. Do shows the block, starts
 * move and plays a button sound; move shifts the label left by offset over time seconds while
 * alpha falls to zero, calls the stored action, and one frame later Stop restores position and
 * colour and hides the block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextAnimation : MonoBehaviour
{
    public float time = 0.7f;
    public GameObject block;
    public Image label;
    public float offset = 5;
    public System.Action action;

    Vector3 def_pos;

    void Start()
    {
        def_pos = label.transform.localPosition;
    }

    void OnDestroy()
    {
        Stop();
    }

    public void Do(System.Action a)
    {
        action = a;
        // Stopping first makes a repeated Do restart the animation rather than run two at once.
        StopAllCoroutines();
        block.SetActive(true);
        StartCoroutine(move());
        OnlineManager.Instance.audio_source_button.Play();
    }

    public void Stop()
    {
        StopAllCoroutines();
        label.transform.localPosition = def_pos;
        label.color = Color.white;
        block.SetActive(false);
    }

    IEnumerator move()
    {
        float t = 0;
        while (t < time)
        {
            yield return null;
            t += Time.deltaTime;
            label.transform.localPosition += new Vector3(-offset*Time.deltaTime/time, 0, 0);
            Color c = label.color;
            c.a = 1 - t / time;
            label.color = c;
        }
        action();
        yield return null;
        Stop();
    }
}
