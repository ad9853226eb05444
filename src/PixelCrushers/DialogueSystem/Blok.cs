using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A cell block. Gives each inmate below it the block's floor and letter, and his cell number
    /// counted from 1 in the order of the block's children.
    /// </summary>
    public class Blok : MonoBehaviour
    {
        public int pietro;
        public char blok;

        public void oznaczajWiezniow()
        {
            int numer = 1;
            foreach (Wiezien wiezien in GetComponentsInChildren<Wiezien>())
            {
                wiezien.pietro = pietro;
                wiezien.blok = blok;
                wiezien.numer = numer++;
            }
        }
    }
}
