/*
 * Forwards the assigned Wiezien to Fabula on request and, every frame, restyles that Wiezien's
 * akta and oskarzenia texts to show its state.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public class AKTAwiezien : MonoBehaviour
{
    public Wiezien wiezien;
    public Fabula fabula;
    public void setUpAkta()
    {
        fabula.wyswietlaAktaDlaWieznia(wiezien);
    }

    public void oskarz()
    {
        fabula.oskarzenie(wiezien);
    }

    void Update()
    {
        if(wiezien != null)
        {
            if (wiezien.alibiSprawdzone)
            {
                wiezien.akta.fontStyle = TMPro.FontStyles.Strikethrough;
                wiezien.oskarzenia.fontStyle = TMPro.FontStyles.Strikethrough;
            }
            // Runs after the alibi check, so an inactive Wiezien ends up red and struck through
            // whether or not its alibi was checked.
            if (!this.wiezien.gameObject.activeSelf)
            {
                wiezien.akta.color = Color.red;
                wiezien.oskarzenia.color = Color.red;
                wiezien.akta.fontStyle = TMPro.FontStyles.Strikethrough;
                wiezien.oskarzenia.fontStyle = TMPro.FontStyles.Strikethrough;
            }
        }
    }
}
