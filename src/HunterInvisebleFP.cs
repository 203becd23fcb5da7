/*
 * Switches every listed first-person skinned renderer on or off together.
 */
using UnityEngine;

public class HunterInvisebleFP : MonoBehaviour {

    public SkinnedMeshRenderer[] renderes;

    public void Invise(bool state)
    {
        foreach (SkinnedMeshRenderer smr in renderes)
        {
            smr.enabled = state;
        }
    }
}
