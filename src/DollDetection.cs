/*
 * Doll item that appears after its chest opens. A particle pillar marks it right away, and it
 * becomes tappable after the delay. Taking it is replicated to all clients as a buffered RPC that
 * hides the doll and hits the hunter.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DollDetection : ItemDetection
{
    public ParticleSystem pillar;

    void Start()
    {
        predicate = pred;
    }

    public override void Action()
    {
        photonView.RPC("Take", PhotonTargets.AllBuffered);
    }

    /// <summary>
    /// Runs on every client, including later joiners, because Action sends it AllBuffered.
    /// </summary>
    [PunRPC]
    public void Take()
    {
        gameObject.SetActive(false);
        pillar.Stop();
        GameManager.Instance.Hunter.HitHunter();
        delete_circle();
    }

    public override void Activate(float t)
    {
        pillar.Play();
        StartCoroutine(wait(t, activation));
    }

    /// <summary>
    /// After the base setup, the TakeDoll on the new marker is pointed at this doll.
    /// </summary>
    protected override void activation()
    {
        base.activation();
        button.GetComponent<TakeDoll>().doll = this;
    }

    void Update()
    {
        f_update();
    }

    void OnBecameInvisible()
    {
        OnInvisible();
    }

    void OnBecameVisible()
    {
        OnVisible();
    }

}
