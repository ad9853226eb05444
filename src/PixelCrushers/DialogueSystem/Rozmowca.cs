/*
 * Listens for the dialogue system's conversation start and end messages on this object. It freezes
 * the player's first-person controller during a conversation and releases it afterwards. At the
 * end, it can give a Straznik a path object when a named dialogue Lua variable is true.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Playables;

namespace PixelCrushers.DialogueSystem
{
    public class Rozmowca : MonoBehaviour
    {
        public Straznik stranznikDoAktywacji;
        public GameObject path;
        public string zmiennaWSystemieDialogow;
        private void OnConversationEnd(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
            // An empty variable name skips the Lua check, so the Straznik keeps whatever path it
            // already has.
            if(zmiennaWSystemieDialogow != "")
            {
                if ( DialogueLua.GetVariable(zmiennaWSystemieDialogow).asBool == true )
                    stranznikDoAktywacji.path = path;
            }
        }
        private void OnConversationStart(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
        }
    }
}
