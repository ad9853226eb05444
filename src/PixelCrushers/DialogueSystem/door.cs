/*
 * Opens a door through the Animator's Open bool and closes it again after timeToClose seconds.
 * While the door is open, the Usable on it (or, if it has none, on a child) is disabled, and
 * Update re-enables it on closing. OpenDoor can require the player's Inventory to hold a key,
 * while OpenDoorAI skips that check.
 */
using UnityEngine;
using TMPro;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem
{ 
    public class door : MonoBehaviour
    {
        public float timeToClose = 5.0f;
        public bool is_open;
        private float currentTime;
        public bool potrzebnyKlucz = true;
        // Start is called before the first frame update
        void Start()
        {
        }
        // Update is called once per frame
        void Update()
        {
            if (is_open)
            {
                // Example: with timeToClose 5 at 60 frames a second, the door closes after about
                // 300 frames. currentTime is reset so the next opening counts from zero.
                currentTime += Time.deltaTime;
                if (currentTime >= timeToClose)
                {
                    is_open = false;
                    currentTime = 0;
                    if (transform.GetComponent<Usable>() != null)
                         transform.GetComponent<Usable>().enabled = true;
                    else transform.GetComponentInChildren<Usable>().enabled = true;
                    transform.GetComponent<Animator>().SetBool("Open", is_open);
                }
            }
        }


        public void OpenDoor()
        {
            if(potrzebnyKlucz)
            {
                if (!GameObject.FindGameObjectWithTag("Player").GetComponent<Inventory>().hasKey)
                {
                    // Without a key the door stays shut and its Usable stays enabled; the
                    // CloseDoor conversation plays instead.
                    DialogueManager.StartConversation("CloseDoor");
                    return;
                }
            }
            is_open = true;
            transform.GetComponent<Animator>().SetBool("Open", is_open);
            if (transform.GetComponent<Usable>() != null)
                transform.GetComponent<Usable>().enabled = false;
            else transform.GetComponentInChildren<Usable>().enabled = false;
        }

        public void OpenDoorAI()
        {
            is_open = true;
            transform.GetComponent<Animator>().SetBool("Open", is_open);
            if (transform.GetComponent<Usable>() != null)
                transform.GetComponent<Usable>().enabled = false;
            else transform.GetComponentInChildren<Usable>().enabled = false;
        }
    }
}
