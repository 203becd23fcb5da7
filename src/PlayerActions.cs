/*
 * Has empty Update, FixedUpdate and DropItem; Player disables it on death.
 */
using UnityEngine;

public class PlayerActions : MonoBehaviour
{
    void Update()
    {
    }

    //Public

    public void DropItem()
    {
       
        
    }

    void FixedUpdate()
    {
    }
    
}
