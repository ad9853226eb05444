/*
 * Sets up and runs one murder-mystery round in a Unity scene. On Start it collects every Wiezien
 * in the scene, gives each a random name and has each Blok number its prisoners. It then draws a
 * murderer, up to five victims, per-crime alibis, enemies, liars and suspicions, and writes the
 * victim names into Dialogue System Lua variables. It also hooks dialogue entries that open the
 * accusation screen and the end screen. Once the Lua variable startGame is true, Update counts the
 * day down while the player is in the prison and takes points for each minute, and sleeping
 * through nextDay and nextDay2 advances the day and hides the next victim. The file list and the
 * accusation list are built once, on whichever screen opens first, and most screen methods switch
 * FirstPersonAIO movement and cursor visibility on or off.
 */
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.UnityGUI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Scene controller that owns the round's random setup, the day timer, the score and the
    /// switching between HUD, file, accusation, pause and end canvases.
    /// </summary>
    public class Fabula : MonoBehaviour
    {
        /// <summary>
        /// Pairs a name's base form (text) with its declined form (odmiana); the base forms become
        /// imie and nazwisko, and the declined forms feed the Ofiara1 to Ofiara5 dialogue
        /// variables.
        /// </summary>
        [Serializable]
        public class tekstIOdmiana
        {
            public string text;
            public string odmiana;
        }

        public DialogueDatabase database;
        /// <summary>
        /// Chosen once in losujMorderce; honest suspicions point at this prisoner.
        /// </summary>
        public Wiezien morderca;
        /// <summary>
        /// Replaced in Start by every Wiezien found in the scene, so whatever is assigned in the
        /// Inspector is discarded.
        /// </summary>
        public List<Wiezien> listaWiezniow;
        /// <summary>
        /// Holds up to five non-murderers in random order; entry k-1 is the victim of crime k and
        /// is hidden on day k.
        /// </summary>
        public List<Wiezien> listaOfiar;
        public List<tekstIOdmiana> imiona;
        public List<tekstIOdmiana> nazwiska;
        /// <summary>
        /// Pool the alibis are drawn from: entries with pewnosc 0 act as weak alibis and entries
        /// with pewnosc of 0.7 or more as confirmed ones, and entries with empty text are never
        /// drawn.
        /// </summary>
        public List<AlibiText> WszystkieAlibi;

        /// <summary>
        /// nextDay2 turns entry dzien-1 white for days 2 to 5, so the list needs at least five
        /// images.
        /// </summary>
        public List<Image> HUDKills;
        public TextMeshProUGUI TimerText;
        public TextMeshProUGUI TimerTextAkta;
        /// <summary>
        /// Seconds elapsed in the current day; reset to 0 by nextDay2 and pinned to dayTime when
        /// the day runs out or an accusation is made.
        /// </summary>
        public float currentDayTime;
        /// <summary>
        /// Length of a day in seconds; 600 gives a ten-minute countdown starting at "10:00".
        /// </summary>
        public float dayTime = 600f;
        /// <summary>
        /// One-based day counter, which also serves as the number of the latest murder.
        /// </summary>
        public int dzien = 1;
        /// <summary>
        /// Latched to true by Update once the Lua variable startGame is true; nothing here sets it
        /// back to false.
        /// </summary>
        bool timerGoing = false;
        public GameObject mieszkanieExit;
        public GameObject WiezienieExit;

        /// <summary>
        /// The timer only runs while this is false, that is, while the player is in the prison.
        /// </summary>
        private bool wMieszkaniu = true;
        Akta akta;
        
        public GameObject CanvasDefault;
        public GameObject CanvasAkta;
        public Animator fadeAnimator;
        /// <summary>
        /// Set when the day ends or after an accusation; it makes fadeInWiezienie start the "Sen"
        /// conversation instead of letting the player back in, and nextDay2 clears it.
        /// </summary>
        bool wymaganySen = false;
        public Usable lozko;

        public GameObject CanvasOskarzenia;
        public TextMeshProUGUI prefarbDoOskarzania;

        /// <summary>
        /// Score shown on the end screen: minus 40 per night, minus 5 per started minute of a day,
        /// and minus 100 per wrong accusation, which is the only place it is clamped at 0.
        /// </summary>
        public float punkty = 1000f;
        /// <summary>
        /// Next whole minute at which the timer charges a penalty; the threshold is 60 * minutaKary
        /// seconds.
        /// </summary>
        private int minutaKary = 1;

        /// <summary>
        /// Makes the next nextDay2 ring the phone; set by an accusation or once the day counter
        /// passes 5.
        /// </summary>
        public bool telefon = false;
        public GameObject telefonGameObject;

        public bool mordercaWskazany = false;

        public GameObject drzwiMieszkania;

        public GameObject ekrankoncowy;
        public Text punktyText;

        public bool pauseMenuIsOpen = false;
        /// <summary>
        /// Guards aktaIOskarzenia so that both lists are cloned only once.
        /// </summary>
        private bool czyAktaGenerowane = false;

        public GameObject PauseMenu;

        // Start is called before the first frame update
        void Start()
        {
            // Start gry zablokuj kursor
            Cursor.lockState = CursorLockMode.Locked;
            
            // Kontenery i Refeencje
            akta = gameObject.transform.GetComponent<Akta>();

            // Both canvases stay hidden until startGame shows the HUD or a list screen is opened.
            CanvasAkta.SetActive(false);
            CanvasDefault.SetActive(false);

            // Inicjalizacja więźniów w bazie danych
            listaWiezniow = GameObject.FindObjectsOfType<Wiezien>().ToList();

            // Przypisanie mu imienia i nazwiska
            losujImionaiNazwiskaDlaWiezniow();

            // Przypisuj ID Blokowi w którym przebywa
            BlokOznaczajWiezniow();

            // Losowanie fabuły
            losujMorderce();

            // Must follow losujMorderce, since victims are drawn only from prisoners whose
            // morderca flag is false.
            losujOfiary();

            // Also relies on the murderer flag: only innocents get confirmed alibis.
            losujAlibi();

            // The order of these three calls matters: liars are chosen among prisoners with
            // enemies, and a liar's suspicion points at one of its enemies.
            losujWrogow();

            losujKlamcow();

            losujPodejrzenie();

            // When the Naczelnik conversation runs its entry titled oskarzenieOpen, the accusation
            // screen opens; if no entry has that title, Find returns null and the AddListener call
            // throws.
            var convo = database.GetConversation("Naczelnik");
            convo.dialogueEntries.Find(x => x.Title == "oskarzenieOpen").onExecute.AddListener(() => OtworzOskarzenie());
            
            // All three ending entries of the Koniec conversation open the same end screen.
            var endConvo = database.GetConversation("Koniec");
            endConvo.dialogueEntries.Find(x => x.Title == "Koniec gry").onExecute.AddListener(() => otworzEkranKoncowy());
            endConvo.dialogueEntries.Find(x => x.Title == "Koniec gry 2").onExecute.AddListener(() => otworzEkranKoncowy());
            endConvo.dialogueEntries.Find(x => x.Title == "Koniec gry 3").onExecute.AddListener(() => otworzEkranKoncowy());
        }

        /// <summary>
        /// Called through Invoke 0.25 s after a screen is opened, so it locks movement again if
        /// OnConversationEnd re-enabled it in the meantime.
        /// </summary>
        void zablokujRuch()
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
        }

        /// <summary>
        /// Builds the file list and the accusation list together; callers run it only while
        /// czyAktaGenerowane is false.
        /// </summary>
        void aktaIOskarzenia()
        {
            budujAkta();
            BudujOskarzenia();
        }

        void losujMorderce()
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
            // can be drawn; an empty prisoner list throws here.
            morderca = listaWiezniow[UnityEngine.Random.Range(0, listaWiezniow.Count())];
            morderca.morderca = true;
        }

        /// <summary>
        /// Sorting by a fresh Guid shuffles the non-murderers, and Take(5) keeps up to five of
        /// them.
        /// </summary>
        void losujOfiary()
        {
            IEnumerable<Wiezien> pozaMordercami = listaWiezniow.Where(x => !x.morderca);
            listaOfiar.AddRange(pozaMordercami.OrderBy(x => Guid.NewGuid())
                          .Take(5));

            // Ofiary 1 - 5 pojawiają się w dialogu
            int i = 1;
            // Victims are numbered from 1, so Ofiara1 to Ofiara5 hold the declined name forms used
            // in dialogue lines.
            foreach (Wiezien ofiara in listaOfiar)
            {
                DialogueLua.SetVariable("Ofiara" + i, ofiara.imieOdmienione + " " + ofiara.nazwiskoOdmienione);
                i++;
            }
            // Ofiara11 carries the first victim's base-form name, while Ofiara1 carries the
            // declined form of the same person.
            DialogueLua.SetVariable("Ofiara11", listaOfiar.First().imie + " " + listaOfiar.First().nazwisko);

            // Pierwsza ofiara zostaje usunięta z więzienia.
            listaOfiar.FirstOrDefault().gameObject.SetActive(false);
        }

        /// <summary>
        /// Name and surname are drawn independently for each prisoner, so duplicates are possible;
        /// each prisoner also gets the dialogue database reference.
        /// </summary>
        void losujImionaiNazwiskaDlaWiezniow()
        {
            foreach (Wiezien wiezien in listaWiezniow)
            {
                tekstIOdmiana los_imie = imiona[UnityEngine.Random.Range(0, imiona.Count())];
                tekstIOdmiana los_nazwisko = nazwiska[UnityEngine.Random.Range(0, nazwiska.Count())];
                
                wiezien.imie = los_imie.text;
                wiezien.imieOdmienione = los_imie.odmiana;
                wiezien.nazwisko = los_nazwisko.text;
                wiezien.nazwiskoOdmienione = los_nazwisko.odmiana;
                wiezien.database = database;
            }
        }

        /// <summary>
        /// Works in two passes: every prisoner first gets one weak alibi for each of the five
        /// crimes, then innocents have one to three of these replaced by confirmed alibis.
        /// </summary>
        void losujAlibi()
        {
            // Przypisuje 5 alibi nie ma w tym nic trudnego
            foreach (Wiezien wiezien in listaWiezniow)
            {
                for (int i = 0; i < 5; i++)
                {
                    // A new object is created so that the in-place overwrite in the second pass
                    // changes this prisoner's copy and not the shared pool entry.
                    var alibi = new AlibiText();
                    // The same filter is run twice, once to list the weak entries and once to
                    // count them for the index bound.
                    AlibiText los = WszystkieAlibi.Where(x => x.pewnosc == 0 && x.text != "").ToList()[UnityEngine.Random.Range(0, WszystkieAlibi.Where(x => x.pewnosc == 0 && x.text != "").Count())];
                    alibi.text = los.text;
                    alibi.pewnosc = los.pewnosc;
                    // Crime numbers run from 1 to 5, matching the Morderstwo variables and the
                    // victim order.
                    alibi.numerZbrodni = i + 1;
                    wiezien.alibi.Add(alibi);
                }
            }

            // Gdy są niewinni (czyli inni niż ten morderca)
            foreach (Wiezien wiezien in listaWiezniow)
            {
                // The murderer keeps only weak alibis, so a confirmed alibi rules a prisoner out.
                if (!wiezien.morderca)
                {
                    // Draws 1, 2 or 3, because the upper bound 4 is excluded.
                    int iloscDodatkowych = UnityEngine.Random.Range(1, 4);
                    for (int i = 0; i < iloscDodatkowych; i++)
                    {
                        int numerMordestwa = 0;
                        // Redraws the crime number from 1 to 5 until it lands on a crime without a
                        // confirmed alibi; for example, with crimes 2 and 4 already confirmed, a
                        // draw of 4 is retried, so the upgrades fall on different crimes.
                        while (numerMordestwa == 0 || wiezien.alibi.Where(x => x.pewnosc >= 0.7).FirstOrDefault(x => x.numerZbrodni == numerMordestwa) != null)
                        {
                            numerMordestwa = UnityEngine.Random.Range(1, 6);
                        }
                        AlibiText los_alibi = WszystkieAlibi.Where(x => x.pewnosc >= 0.7 && x.text != "").ToList()[UnityEngine.Random.Range(0, WszystkieAlibi.Where(x => x.pewnosc >= 0.7 && x.text != "").Count())];
                        // Finds the weak alibi already stored for that crime and overwrites its
                        // text and certainty in place.
                        AlibiText alibiStare = wiezien.alibi.FirstOrDefault(x => x.numerZbrodni == numerMordestwa);
                        alibiStare.text = los_alibi.text;
                        alibiStare.pewnosc = los_alibi.pewnosc;
                    }
                }
            }
        }

        /// <summary>
        /// Escape only opens the pause menu; closing it is left to ClosePauseMenu. The start flag
        /// is polled every frame.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape)) OpenPauseMenu();
            if (DialogueLua.GetVariable("startGame").asBool)
                timerGoing = true;
            updateTimer();
        }

        /// <summary>
        /// Logs the label of each prisoner whose suspicion is a real one and unlocked by the
        /// current day; a label joins floor, block, "0" and number, so floor 2, block B and number
        /// 3 give "2B03".
        /// </summary>
        public void listaWiezniowZPodejrzeniami()
        {
            foreach (Wiezien wiezien in listaWiezniow.Where(x => x.podejrzenie != "Na razie nikogo nie podejrzewam." && x.podejrzenieDostepneOdDnia <= dzien))
            {
                Debug.Log(wiezien.pietro + "" + wiezien.blok + "0" + wiezien.numer);
            }
        }

        /// <summary>
        /// Raises the day counter right away, charges 40 points and disables the bed, then fades
        /// out and lets nextDay2 finish the change after two seconds.
        /// </summary>
        public void nextDay()
        {
            dzien += 1;

            lozko.enabled = false;
            punkty -= 40;

            fadeAnimator.SetBool("_fade", false);
            Invoke("nextDay2", 2f);
        }

        void nextDay2()
        {
            currentDayTime = 0;
            wymaganySen = false;
            minutaKary = 1;

            // Past day 5 no more murders happen; the third ending is flagged and the phone is
            // queued.
            if (dzien > 5)
            {
                DialogueLua.SetVariable("Koniec 3", true);
                telefon = true;
            }
            else
            {
                DialogueLua.SetVariable("Morderstwo " + dzien, true);
                // Take(dzien).Last() is the victim of crime dzien; on day 2 it hides the second
                // victim, because the first was already hidden in losujOfiary.
                listaOfiar.Take(dzien).Last().gameObject.SetActive(false);
                HUDKills[dzien - 1].color = Color.white;
            }
            // The phone rings whether it was queued by an accusation or by the end of day 5, and
            // the flag is cleared so that it rings only once.
            if (telefon)
            {
                ZadzwonTelefonem();
                telefon = false;
            }

            fadeAnimator.SetBool("_fade", true);
        }

        /// <summary>
        /// Resets the camera, moves the player to the apartment exit and hides the timer; setting
        /// wMieszkaniu stops the countdown.
        /// </summary>
        public void wrocDoMieszkania()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().RotateCamera(new Vector2(0, 0), useInterpolation: true);
            player.transform.position = mieszkanieExit.transform.position;
            TimerText.gameObject.SetActive(false);
            wMieszkaniu = true;
        }

        /// <summary>
        /// Moves the player to the prison exit; clearing wMieszkaniu lets updateTimer resume the
        /// countdown.
        /// </summary>
        public void wrocDoWiezienia()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().RotateCamera(new Vector2(0, 0), useInterpolation: true);
            player.transform.position = WiezienieExit.transform.position;
            wMieszkaniu = false;
        }

        /// <summary>
        /// Uses the animator parameter "fade", which differs from "_fade", the one used by the day
        /// transition.
        /// </summary>
        public void fadeInMieszkanie()
        {
            fadeAnimator.SetBool("fade", false);
        }

        /// <summary>
        /// When sleep is required, the "Sen" conversation starts instead of the fade into the
        /// prison; otherwise the bed becomes usable again only once the day timer has started.
        /// </summary>
        public void fadeInWiezienie()
        {
            if (wymaganySen)
            {
                DialogueManager.StartConversation("Sen");
            }
            else
            {
                fadeAnimator.SetBool("fadeWiezienie", false);
                if(timerGoing)
                    lozko.enabled = true;
            }
        }

        /// <summary>
        /// Runs only after the game has started, while the player is in the prison and the pause
        /// menu is closed.
        /// </summary>
        void updateTimer()
        {
            if (timerGoing && !wMieszkaniu && !pauseMenuIsOpen)
            {
                TimerText.gameObject.SetActive(true);
                // When the day runs out, the player is faded toward the apartment, any
                // conversation stops, the time is pinned at dayTime and sleep becomes required.
                if (currentDayTime >= dayTime)
                {
                    fadeInMieszkanie();
                    DialogueManager.StopConversation();
                    currentDayTime = dayTime;
                    wymaganySen = true;
                }
                else
                {
                    currentDayTime += Time.deltaTime;
                    // Charges at most one penalty per frame: crossing 60 s costs 5 points and
                    // moves the threshold to 120 s, and so on.
                    if(currentDayTime > 60 * minutaKary)
                    {
                        punkty -= 5;
                        minutaKary++;
                    }
                }
                // The remaining time in seconds. For example, 125.4 s left shows "02:05".
                var secondsLeft = (dayTime - currentDayTime);

                var minutesAmount = Mathf.Floor(secondsLeft / 60);
                var secondsAmount = Mathf.Floor(secondsLeft % 60);

                // MINUTY
                var minutesString = minutesAmount.ToString();

                // Zero-pads minutes so that, for example, 9 shows as "09".
                if (minutesAmount < 10)
                {
                    minutesString = "0" + minutesAmount.ToString();
                }

                // SEKUNDY
                var secondsString = secondsAmount.ToString();

                if (secondsAmount < 10)
                {
                    secondsString = "0" + Mathf.RoundToInt(secondsAmount).ToString();
                }

                TimerText.text = minutesString + ":" + secondsString;
                // The file screen shows the same countdown as the HUD.
                TimerTextAkta.text = minutesString + ":" + secondsString;
            }
        }

        /// <summary>
        /// Lists only living prisoners without a confirmed alibi, sorted by floor, block and
        /// number; because it runs once, later changes to those flags do not update it.
        /// </summary>
        private void BudujOskarzenia()
        {
            float offset = 0f;
            foreach (var wiezien in listaWiezniow.Where(x => !x.alibiSprawdzone && !x.nieZyje).OrderBy(x => x.pietro).ThenBy(x => x.blok).ThenBy(x => x.numer))
            {
                GameObject instance = Instantiate(prefarbDoOskarzania.gameObject, prefarbDoOskarzania.GetComponent<RectTransform>().localPosition,
                                      prefarbDoOskarzania.rectTransform.rotation, prefarbDoOskarzania.rectTransform.parent);

                // Each clone sits 1.5 times the font size below the previous one; with a font size
                // of 36, rows are 54 units apart.
                instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(prefarbDoOskarzania.GetComponent<RectTransform>().anchoredPosition.x, prefarbDoOskarzania.GetComponent<RectTransform>().anchoredPosition.y + offset);



                instance.GetComponent<TextMeshProUGUI>().text = wiezien.pietro + "" + wiezien.blok + "0" + wiezien.numer;
                instance.name = "OSKARZENIA_" + wiezien.pietro + "" + wiezien.blok + "0" + wiezien.numer;

                offset -= prefarbDoOskarzania.fontSize * 1.5f;

                // The row's AKTAwiezien points back to its prisoner, and the prisoner keeps its
                // row in oskarzenia.
                instance.GetComponent<AKTAwiezien>().wiezien = wiezien;

                wiezien.oskarzenia = instance.GetComponent<TextMeshProUGUI>();
            }

            // Forces a canvas rebuild and recalculates the layout so the scroll view has its final
            // height before it is scrolled; a normalized position of 0 is the bottom.
            Canvas.ForceUpdateCanvases();
            CanvasOskarzenia.GetComponentInChildren<VerticalLayoutGroup>().CalculateLayoutInputVertical();
            CanvasOskarzenia.GetComponentInChildren<ContentSizeFitter>().SetLayoutVertical();
            CanvasOskarzenia.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 0f;
            // The template is hidden only after cloning, because Instantiate copies its active
            // state.
            prefarbDoOskarzania.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ends the day at once, like an expired timer, closes the screen and queues the phone
        /// before scoring the choice.
        /// </summary>
        public void oskarzenie(Wiezien w)
        {
            fadeInMieszkanie();
            currentDayTime = dayTime;
            wymaganySen = true;            
            ZamknijOskarzenie();
            telefon = true;

            if (w.morderca)
            {
                mordercaWskazany = true;
                DialogueLua.SetVariable("MordercaWlasciwy", mordercaWskazany);
            }
            else
            {
                // A wrong accusation costs 100 points, with the score clamped at 0, and from day 5
                // on it flags the second ending.
                punkty -= 100;
                if (punkty < 0)
                    punkty = 0;
                if (dzien >= 5)
                    DialogueLua.SetVariable("Koniec 2", true);
            }
            // Set whatever the outcome, while MordercaWlasciwy is set only for a correct choice.
            DialogueLua.SetVariable("MordercaWskazany", true);
        }

        /// <summary>
        /// Turns on the phone's sound and use, sets its action to "Koniec" and disables the
        /// apartment door's Usable.
        /// </summary>
        public void ZadzwonTelefonem()
        {
            telefonGameObject.GetComponent<AudioSource>().enabled = true;
            telefonGameObject.GetComponent<Usable>().enabled = true;
            telefonGameObject.GetComponent<Telefon>().akcja = "Koniec";
            drzwiMieszkania.GetComponent<Usable>().enabled = false;
        }

        /// <summary>
        /// Locks the player for the opening conversation, shows the HUD and makes the bed usable.
        /// </summary>
        public void startGame()
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            DialogueManager.StartConversation("Start");

            CanvasDefault.SetActive(true);

            lozko.enabled = true;
        }

        /// <summary>
        /// Builds both lists on the first visit to either screen, then shows the file canvas and
        /// frees the cursor.
        /// </summary>
        public void przegladajAkta()
        {
            if (!czyAktaGenerowane)
            {
                aktaIOskarzenia();
                czyAktaGenerowane = true;
            }
            CanvasDefault.SetActive(false);
            CanvasAkta.SetActive(true);
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            Cursor.visible = true;
        }

        public void OtworzOskarzenie()
        {
            if (!czyAktaGenerowane)
            {
                aktaIOskarzenia();
                czyAktaGenerowane = true;
            }
            CanvasDefault.SetActive(false);
            CanvasOskarzenia.SetActive(true);
            // Movement is locked now and again 0.25 s later through zablokujRuch.
            Invoke("zablokujRuch", 0.25f);
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            Cursor.visible = true;
        }

        /// <summary>
        /// Reverses OtworzOskarzenie: the HUD comes back, movement returns and the cursor is
        /// hidden.
        /// </summary>
        public void ZamknijOskarzenie()
        {
            CanvasDefault.SetActive(true);
            CanvasOskarzenia.SetActive(false);
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
            Cursor.visible = false;
        }

        public void WyjdzZAkt()
        {
            CanvasDefault.SetActive(true);
            CanvasAkta.SetActive(false);
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
            Cursor.visible = false;
        }

        /// <summary>
        /// Each prisoner has a 25% chance, a draw of 1 to 25 out of 1 to 100, of getting one to
        /// three random enemies other than itself; these links go one way only.
        /// </summary>
        public void losujWrogow()
        {
            foreach (Wiezien wiezien in listaWiezniow)
            {
                int wylosowana = UnityEngine.Random.Range(1, 101);
                if (wylosowana <= 25)
                {
                    int ilosc = UnityEngine.Random.Range(1, 4);
                    wiezien.wrogowie = listaWiezniow.Where(x => x != wiezien).OrderBy(x => Guid.NewGuid()).Take(ilosc).ToList();
                }
            }
        }

        /// <summary>
        /// Draws 0 to 6 liars, but only from prisoners who have at least one enemy, so there may be
        /// fewer.
        /// </summary>
        public void losujKlamcow()
        {
            int ile = UnityEngine.Random.Range(0, 7);

            foreach (var wiezien in listaWiezniow.Where(x => x.wrogowie.Count() > 0).OrderBy(x => Guid.NewGuid()).Take(ile))
            {
                wiezien.klamca = true;
            }
        }

        /// <summary>
        /// Each prisoner has a 30% chance of a suspicion, and every liar gets one; it unlocks on a
        /// random day from 1 to 5. Honest suspicions name the murderer, and a liar's names a random
        /// enemy.
        /// </summary>
        public void losujPodejrzenie()
        {
            foreach (var wiezien in listaWiezniow)
            {                
                if (UnityEngine.Random.Range(1, 101) <= 30 || wiezien.klamca)
                {
                    int wylosowana = UnityEngine.Random.Range(1, 101);

                    wiezien.podejrzenieDostepneOdDnia = UnityEngine.Random.Range(1, 6);

                    Wiezien przypisanyWiezien = morderca;

                    if (wiezien.klamca)
                    {
                        przypisanyWiezien = wiezien.wrogowie.OrderBy(x => Guid.NewGuid()).First();
                    }

                    // The second draw picks the kind of hint: 1 to 20 names the cell number, 21 to
                    // 60 the floor, and 61 to 100 the block.
                    if (wylosowana <= 20)
                    {
                        wiezien.podejrzenie = "Nie jestem pewny, ale wydaje mi się, że mordeca jest z celi 0" + przypisanyWiezien.numer + ". Nie widziałem go, ale widziałem, że ktoś z tak oznaczonym uniformem spotkał się z ofiarą.";
                    }
                    else if (wylosowana <= 60)
                    {
                        // Floor 0 is written as the ground floor ("parteru").
                        var pietroSlownie = przypisanyWiezien.pietro == 0 ? "parteru" : przypisanyWiezien.pietro + " piętra";
                        wiezien.podejrzenie = "Myślę, że mordercą jest ktoś z " + pietroSlownie + ". Na schodach widziałem ślady krwi prowadzące tam, zanim ktoś je zmył.";
                    }
                    else
                    {
                        wiezien.podejrzenie = "Tak! Mam podejrzenie. To na pewno ktoś z bloku " + przypisanyWiezien.blok + ". Tylko tam zamykają największych morderców.";
                    }

                }
                else
                {
                    wiezien.podejrzenie = "Na razie nikogo nie podejrzewam.";
                }
            }
        }

        /// <summary>
        /// Fills the file panel for one prisoner: name, label, enemies, the suspicion once it is
        /// known, portrait and alibi status.
        /// </summary>
        public void wyswietlaAktaDlaWieznia(Wiezien w)
        {
            akta.imieINazwisko.text = w.imie + " " + w.nazwisko;
            akta.oznaczenie.text = w.pietro + "" + w.blok + "0" + w.numer;

            if (w.wrogowie.Count() > 0)
            {
                // Chooses the singular or plural noun, then appends each enemy's label; Trim
                // removes the final space.
                string wrogowie = w.wrogowie.Count() > 1 ? "więźniów " : "więźnia ";
                foreach (var wrog in w.wrogowie)
                {
                    wrogowie += wrog.pietro + "" + wrog.blok + "0" + wrog.numer + " ";
                }
                wrogowie = wrogowie.Trim();
                akta.opis.text = "Podczas pobytu w więzieniu, strażnicy niejednokrotnie odnotowywali agresywne zachowania więźnia " + w.pietro + "" + w.blok + "0" + w.numer + " w stosunku do " + wrogowie + ".";
            }
            else
            {
                akta.opis.text = "BRAK WROGÓW";
            }

            // The suspicion text is added only after podejrzenieZnane is true for this prisoner.
            if (w.podejrzenieZnane)
            {
                akta.opis.text += "\n\r" + "\n\r" + "Podczas rozmowy więzień zdradził swoje podejrzenie." + "\n\r" + "Treść podejrzenia:\"" + w.podejrzenie + "\"" ;
            }

            akta.PortertWieznia.texture = w.portret2D;

            akta.alibi.text = "Potwierdzone przynajmniej jedno alibi: " + (w.alibiSprawdzone ? "TAK" : "NIE");
        }

        /// <summary>
        /// Unlike the accusation list, this one includes every prisoner, dead or cleared, in floor,
        /// block and number order.
        /// </summary>
        private void budujAkta()
        {
            float offset = 0f;
            foreach (var wiezien in listaWiezniow.OrderBy(x => x.pietro).ThenBy(x => x.blok).ThenBy(x => x.numer))
            {
                GameObject instance = Instantiate(akta.listItem.gameObject, akta.listItem.GetComponent<RectTransform>().localPosition,
                                      akta.listItem.rectTransform.rotation, akta.listItem.rectTransform.parent);

                instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(akta.listItem.GetComponent<RectTransform>().anchoredPosition.x, akta.listItem.GetComponent<RectTransform>().anchoredPosition.y + offset);



                instance.GetComponent<TextMeshProUGUI>().text = wiezien.pietro + "" + wiezien.blok + "0" + wiezien.numer;
                instance.name = "AKTA_" + wiezien.pietro + "" + wiezien.blok + "0" + wiezien.numer;

                offset -= akta.listItem.fontSize * 1.5f;
                
                instance.GetComponent<AKTAwiezien>().wiezien = wiezien;

                wiezien.akta  = instance.GetComponent<TextMeshProUGUI>();
            }

            Canvas.ForceUpdateCanvases();
            CanvasAkta.GetComponentInChildren<VerticalLayoutGroup>().CalculateLayoutInputVertical();
            CanvasAkta.GetComponentInChildren<ContentSizeFitter>().SetLayoutVertical();
            CanvasAkta.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 0f;
            // Shows the first prisoner of the same ordering, so the panel is never empty when
            // opened.
            wyswietlaAktaDlaWieznia(listaWiezniow.OrderBy(x => x.pietro).ThenBy(x => x.blok).ThenBy(x => x.numer).First());
            akta.listItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes the final score, shows the end screen and locks the player now and again 0.25 s
        /// later.
        /// </summary>
        public void otworzEkranKoncowy()
        {
            CanvasDefault.SetActive(false);
            punktyText.text = punkty.ToString();
            ekrankoncowy.SetActive(true);
            Invoke("zablokujRuch", 0.25f);
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            Cursor.visible = true;
        }

        /// <summary>
        /// Runs when the Dialogue System sends its conversation-end message to this object; it
        /// restores movement but leaves the cursor as it was.
        /// </summary>
        private void OnConversationEnd(Transform actor)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
        }

        /// <summary>
        /// Shows the cursor for dialogue choices without locking movement.
        /// </summary>
        private void OnConversationStart(Transform actor)
        {
            Cursor.visible = true;
        }

        /// <summary>
        /// The pause flag only stops updateTimer; time scale is not changed.
        /// </summary>
        public void OpenPauseMenu()
        {
            pauseMenuIsOpen = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = false;
            PauseMenu.SetActive(true);
        }

        public void ClosePauseMenu()
        {
            pauseMenuIsOpen = false;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().enableCameraMovement = true;
            GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonAIO>().playerCanMove = true;
            PauseMenu.SetActive(false);
        }

        /// <summary>
        /// Every Blok in the scene numbers its own prisoners; this must run before the setup steps
        /// and labels that read pietro, blok and numer.
        /// </summary>
        void BlokOznaczajWiezniow()
        {
            Blok[] bloki = FindObjectsOfType<Blok>();
            foreach(var blok in bloki)
            {
                blok.oznaczajWiezniow();
            }
        }
    }
}
