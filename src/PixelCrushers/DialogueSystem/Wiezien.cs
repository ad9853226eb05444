/*
 * Represents one inmate. At Start it can swap in a random model and render a portrait into
 * portret2D through its child camera, and every frame it writes a cell label into the optional
 * akta and oskarzenia texts. Rozmawiaj fills the "Temp" conversation with this inmate's alibi
 * texts and podejrzenie, attaches listeners that set alibiSprawdzone and podejrzenieZnane, and
 * starts it. Fabula's dzien decides when the podejrzenie is offered.
 */
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{ 
    public class Wiezien : MonoBehaviour
    {
        public int pietro;
        public char blok;
        public int numer;
        public string imie;
        public string nazwisko;
        public string imieOdmienione;
        public string nazwiskoOdmienione;
        public bool morderca = false;
        public bool nieZyje = false;
        public bool poznany = false;
        public bool alibiSprawdzone = false;
        [HideInInspector]
        public DialogueDatabase database;
        public Texture2D portret2D;
        public List<AlibiText> alibi = new List<AlibiText>();
        public List<Wiezien> wrogowie;
        public bool klamca;
        public string podejrzenie = "";
        public int podejrzenieDostepneOdDnia = 1;
        public bool podejrzenieZnane = false;
        public List<GameObject> listOfModels;
        public Fabula fabula;
        public TextMeshProUGUI akta, oskarzenia;
        // Start is called before the first frame update
        void Start()
        {
            // Any inspector value is replaced here. Rozmawiaj and zapytanoOPodejrzenie read
            // fabula.dzien, so they depend on Start having run.
            fabula = FindObjectOfType<Fabula>();
            if (listOfModels.Count() > 0)
            {
                // The new model takes the first child Animator object's position, rotation and
                // parent; that original object is then deactivated, not destroyed.
                GameObject animator = GetComponentInChildren<Animator>().gameObject;
                Instantiate(listOfModels[UnityEngine.Random.Range(0, listOfModels.Count())], animator.transform.position,
                        animator.transform.rotation, animator.transform.parent);
                // This runs after Instantiate, so the new model also gets the wiezien layer
                // whenever its parent lies under this transform.
                ChangeLayersRecursively(transform, "wiezien");
                animator.SetActive(false);
            }
            // Renders one frame from the child camera into an 800x800 render texture with a 24-bit
            // depth buffer, then copies it to a Texture2D. ReadPixels reads from
            // RenderTexture.active, which is why that is set first.
            Camera selfiecam = transform.GetComponentInChildren<Camera>();
            RenderTexture rt = new RenderTexture(800, 800, 24);
            selfiecam.targetTexture = rt;
            selfiecam.Render();
            portret2D = new Texture2D(800, 800, TextureFormat.RGB24, false);
            RenderTexture.active = rt;
            portret2D.ReadPixels(new Rect(0, 0, 800, 800), 0, 0);
            portret2D.Apply();
            selfiecam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
        }

        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }


        // Update is called once per frame
        void Update()
        {
            if (akta != null)
            {
                // Example: pietro 2, blok 'B', numer 5 gives "2B05", because a literal 0 always
                // sits between blok and numer.
                akta.text = string.Format("{0}{1}0{2}", pietro, blok, numer);
            }
            if (oskarzenia != null)
            {
                oskarzenia.text = string.Format("{0}{1}0{2}", pietro, blok, numer);
            }
        }
        private void zapytanoOPodejrzenie()
        {
            // Marks the suspicion as known only once the day has reached podejrzenieDostepneOdDnia
            // and the text is not the placeholder that Rozmawiaj shows before that day.
            if(podejrzenieDostepneOdDnia<=fabula.dzien && podejrzenie != "Na razie nikogo nie podejrzewam.") { 
                podejrzenieZnane = true;
            }
        }
        private void setAlibi()
        {
            alibiSprawdzone = true;
        }
        private void OnConversationStart(Transform actor)
        {
            // Only shows the cursor; OnConversationEnd does not hide it again.
            Cursor.visible = true;
        }

        public void Rozmawiaj()
        {
            Conversation cv = database.GetConversation("Temp");
            for (int i = 0; i < 5; i++)
            {
                // For i from 0 to 4, fills the entries titled Alibi1 to Alibi5 with the AlibiText
                // whose numerZbrodni matches. Each of 1 to 5 needs both an entry and an AlibiText,
                // or a lookup returns null and the access throws.
                cv.dialogueEntries.Find(x => x.Title == string.Format("Alibi{0}", i + 1)).DialogueText = alibi.FirstOrDefault(x => x.numerZbrodni == i + 1).text;
                // Only confidence above 0.7 marks the alibi as checked. Old listeners are cleared
                // in either case, since "Temp" is shared between inmates.
                if (alibi.FirstOrDefault(x => x.numerZbrodni == i + 1).pewnosc > 0.7)
                {
                    cv.dialogueEntries.Find(x => x.Title == string.Format("Alibi{0}", i + 1)).onExecute.RemoveAllListeners();
                    cv.dialogueEntries.Find(x => x.Title == string.Format("Alibi{0}", i + 1)).onExecute.AddListener(setAlibi);
                }
                else
                {
                    cv.dialogueEntries.Find(x => x.Title == string.Format("Alibi{0}", i + 1)).onExecute.RemoveAllListeners();
                }
            }
            
            // Before podejrzenieDostepneOdDnia, the entry shows the placeholder and has no
            // listener. From that day on, it shows podejrzenie and runs zapytanoOPodejrzenie.
            if (fabula.dzien >= podejrzenieDostepneOdDnia)
            { 
                cv.dialogueEntries.Find(x => x.Title == "podejrzenie").DialogueText = podejrzenie;
                cv.dialogueEntries.Find(x => x.Title == "podejrzenie").onExecute.RemoveAllListeners();
                cv.dialogueEntries.Find(x => x.Title == "podejrzenie").onExecute.AddListener(zapytanoOPodejrzenie);
            }
            else
            {
                cv.dialogueEntries.Find(x => x.Title == "podejrzenie").DialogueText = "Na razie nikogo nie podejrzewam.";
                cv.dialogueEntries.Find(x => x.Title == "podejrzenie").onExecute.RemoveAllListeners();
            }

            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            DialogueManager.StartConversation(cv.Title);
        }
        private void OnConversationEnd(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
        }
    }
}
