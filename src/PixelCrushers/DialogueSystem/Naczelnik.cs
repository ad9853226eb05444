/*
 * Locks the player's first-person controller, then hands off to the shared Fabula object to open
 * one of its screens.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem {
public class Naczelnik : MonoBehaviour
{
    public Fabula fabula;
    public FirstPersonAIO firstPersonAIO;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void otworzOskarzania(){
        firstPersonAIO.enableCameraMovement = false;
        firstPersonAIO.playerCanMove = false;
        fabula.OtworzOskarzenie();
    }
    public void koniecGRY(){
        // Disabling the whole component stops more than otworzOskarzania's two flags do.
        firstPersonAIO.enabled = false;
        fabula.otworzEkranKoncowy();
    }
}

}
