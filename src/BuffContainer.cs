/*
 * Builds one instance of every buff and hands each child BuffController the one matching its key,
 * hiding the controllers until they are activated.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffContainer : MonoBehaviour
{
    public List<BuffController> controllers;

    private List<Buff> allBuffs;

    void Start()
    {
        allBuffs = new List<Buff>();

		allBuffs.Add (new LockpickBuff ());
		allBuffs.Add (new MapBuff ());
		allBuffs.Add (new AdrenalineBuff ());
		allBuffs.Add (new RegenBuff ());
		allBuffs.Add (new BloodlustBuff ());
		allBuffs.Add (new RageBuff ());
		allBuffs.Add (new InviseBuff ());
		allBuffs.Add (new RangeAttackBuff ());

        controllers = new List<BuffController>(GetComponentsInChildren<BuffController>());
        foreach (BuffController c in controllers)
        {
            // With no matching buff, Find gives null, SetBuff ignores it, and that controller
            // stays inert.
            c.SetBuff(allBuffs.Find(x => x.Key == c.ActiveBuff));
            c.gameObject.SetActive(false);
        }
    }

    public void Activate(BuffList key)
    {
        // A key with no controller is ignored.
        BuffController cont = controllers.Find(x => x.ActiveBuff == key);
        if (cont != null) {
            cont.On();
        }
    }
}
