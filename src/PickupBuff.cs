/*
 * A respawning pickup. When an object tagged Player enters its trigger, it activates the buff for
 * the local role and hides its first child and collider. It brings both back after respawn_time
 * seconds. These changes stay on this client, and nothing here sends them over the network.
 */
using UnityEngine;

public class PickupBuff : MonoBehaviour {
    public BuffList KeyVictim;
    public BuffList KeyHunter;

    public float respawn_time = 5f;

    private BuffContainer container;

    private bool respawn;
    private float timer;

    private GameObject visual;
    private Collider col;

    public void Start() {
        col = GetComponent <Collider> ();
        // The first child is taken as the visible model.
        visual = transform.GetChild(0).gameObject;
        if (GameManager.Instance.PlayerIsHunter)
        {
            // On a hunter's client the trigger starts disabled and container stays null.
            col.enabled = false;
        }
        else
        {
            container = FindObjectOfType<BuffContainer>();
        }
	}

    void Update()
    {
        if (respawn)
        {
            timer += Time.deltaTime;
            if (timer >= respawn_time)
            {
                respawn = false;
                visual.SetActive(true);
                col.enabled = true;
            }
        }
    }

    public void PickUp(BuffList key)
    {
        container.Activate(key);
        visual.SetActive(false);
        col.enabled = false;
        respawn = true;
        timer = 0;
    }

    private void OnTriggerEnter (Collider other) {
        if (other.gameObject.tag == "Player")
        {
            if (GameManager.Instance.PlayerIsHunter)
            {
                PickUp(KeyHunter);
            }
            else
            {
                PickUp(KeyVictim);
            }
        }
    }
}
