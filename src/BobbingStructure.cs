using System;
using UnityEngine;

/// <summary>
/// One head bobbing stage: key is the pose name, with "_Run" when running; both curves are read
/// over one period, from 0 to 1, and scaled by their amplitudes.
/// </summary>
[Serializable]
public class BobbingStructure
{
    public string key;
    public float period = 1;
    public AnimationCurve vertical = new AnimationCurve();
    public float vertical_amplitude;
    public AnimationCurve slope = new AnimationCurve();
    public float slope_amplitude;
}
