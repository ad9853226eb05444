/*
 * Plays the Door_open animation when a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class Doors : MonoBehaviour
{

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Player")
        {
            GetComponent<Animator>().Play("Door_open");
            this.enabled = false;
        }
    }
}
