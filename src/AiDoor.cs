/*
 * Opens every child door each physics step that a collider tagged Straznik stays inside this
 * trigger.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class AiDoor : MonoBehaviour

{
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Straznik")
        {
            foreach (door door in transform.GetComponentsInChildren<door>())
            {
                door.OpenDoorAI();
            }
        }
    }
}
