/*
 * Odbierz answers the phone. It disables the object's own AudioSource and Usable, freezes the
 * player, fires the inspector callback, then starts the conversation named by akcja. The
 * conversation start and end messages freeze the player and then unfreeze them. Nothing here turns
 * the AudioSource or Usable back on, so answering cannot be repeated through this Usable.
 */
using UnityEngine;
using UnityEngine.Events;

using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem
{
    public class Telefon : MonoBehaviour
    {
        public string akcja = "Telefon";
        public UnityEvent callback;
        void Update()
       {
       }
        void Start()
        {
        }

        public void Odbierz()
        {
            GetComponent<AudioSource>().enabled = false;
            GetComponent<Usable>().enabled = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            // The callback's listeners run before StartConversation is called, so they act before
            // the conversation begins.
            callback.Invoke();
            DialogueManager.StartConversation(akcja);
        }
        private void OnConversationEnd(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
        }
        private void OnConversationStart(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
        }
    }
}
