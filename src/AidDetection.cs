using UnityEngine;

/// <summary>
/// Aid item; taking it hides it on every client and heals the victim who took it.
/// </summary>
public class AidDetection : ItemDetection
{
    public float heal = 50;

    void Start()
    {
        predicate = pred;
    }

    public override void Action()
    {
        photonView.RPC("Take", PhotonTargets.AllBuffered, PhotonNetwork.player);
    }

    [PunRPC]
    public void Take(PhotonPlayer player)
    {
        gameObject.SetActive(false);
        delete_circle();
        if (player == PhotonNetwork.player)
        {
            Player.Instance.AddHp(heal);
        }
    }

    protected override void activation()
    {
        base.activation();
        button.GetComponent<TakeAid>().aid = this;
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
