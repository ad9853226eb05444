// The host's part, which the engine plays in the game: builds the scene in code, as the game's scene
// would hold it, runs frames, and takes the player's actions as typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Runs the game scripts without an engine. Main builds the scene once and prints it, then runs a
/// command and prints again for each line read from standard input, stopping when input ends.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds of game time per frame; "wait 1" gives 1 / 0.1 = 10 frames, plus the frame that Run
    /// adds after every command.
    /// </summary>
    const float Step = 0.1f;

    public static void Main()
    {
        Build();
        Print();
        string command;
        // ReadLine gives null at the end of input, which ends the loop; every line, even an
        // unknown command, is followed by a frame and a print.
        while ((command = Console.ReadLine()) != null)
        {
            Run(command);
            Print();
        }
    }

    /// <summary>
    /// A fresh scene with the dialogue database of src/, and its first frame.
    /// </summary>
    public static void Build()
    {
        // Setting the database also drops any conversation and makes a new Lua state with no
        // variables, so Build can be run again for a fresh game. IncludeFields is needed because
        // the database classes keep their data in public fields, which the serializer skips by
        // default.
        Host.Reset();
        DialogueManager.database = JsonSerializer.Deserialize<DialogueDatabase>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dialogi.json")),
            new JsonSerializerOptions { IncludeFields = true });

        // Fabula and Akta sit on the same object, so both are fetched from it.
        GameObject fabulaObject = Make("Fabula", null, typeof(Fabula), typeof(Akta));
        Fabula fabula = fabulaObject.GetComponent<Fabula>();
        Akta akta = fabulaObject.GetComponent<Akta>();
        fabula.database = DialogueManager.database;
        // Each pair gives the text first and its odmiana second; surnames follow the same layout.
        foreach (string[] imie in new[] { new[] { "Jan", "Jana" }, new[] { "Piotr", "Piotra" }, new[] { "Adam", "Adama" }, new[] { "Marek", "Marka" } })
            fabula.imiona.Add(new Fabula.tekstIOdmiana { text = imie[0], odmiana = imie[1] });
        foreach (string[] nazwisko in new[] { new[] { "Kowalski", "Kowalskiego" }, new[] { "Nowak", "Nowaka" }, new[] { "Wójcik", "Wójcika" }, new[] { "Zieliński", "Zielińskiego" } })
            fabula.nazwiska.Add(new Fabula.tekstIOdmiana { text = nazwisko[0], odmiana = nazwisko[1] });
        // The alibi pool holds three entries with pewnosc 0 and three with 0.7, 0.9 and 1.
        foreach ((string text, float pewnosc) in new[] { ("Spałem w celi.", 0f), ("Byłem sam w pralni.", 0f), ("Nie pamiętam, chyba czytałem.", 0f),
            ("Grałem w karty z sąsiadem z celi.", 0.7f), ("Byłem w ambulatorium, lekarz to potwierdzi.", 0.9f), ("Siedziałem w izolatce pod okiem strażnika.", 1f) })
            fabula.WszystkieAlibi.Add(new AlibiText { text = text, pewnosc = pewnosc });

        GameObject player = Make("Player", null, typeof(FirstPersonAIO), typeof(Inventory), typeof(Collider));
        // The tag lets FindGameObjectWithTag("Player") find this object.
        player.tag = "Player";
        fabula.mieszkanieExit = Make("WyjscieMieszkanie", null);
        fabula.WiezienieExit = Make("WyjscieWiezienie", null);
        // The prison exit is placed at x 100; the flat exit keeps the default origin position.
        fabula.WiezienieExit.transform.position = new Vector3(100, 0, 0);
        fabula.fadeAnimator = Make("Fade", null, typeof(Animator)).GetComponent<Animator>();

        fabula.CanvasDefault = Make("CanvasDefault", null);
        // Five images, Zabojstwo1 to Zabojstwo5, go into HUDKills in that order.
        for (int i = 1; i <= 5; i++)
            fabula.HUDKills.Add(Make("Zabojstwo" + i, fabula.CanvasDefault.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        fabula.TimerText = Text("Czas", fabula.CanvasDefault);
        fabula.CanvasAkta = Make("CanvasAkta", null);
        akta.PortertWieznia = Make("Portret", fabula.CanvasAkta.transform, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
        akta.imieINazwisko = Text("ImieINazwisko", fabula.CanvasAkta);
        akta.oznaczenie = Text("Oznaczenie", fabula.CanvasAkta);
        akta.opis = Text("Opis", fabula.CanvasAkta);
        akta.alibi = Text("Alibi", fabula.CanvasAkta);
        fabula.TimerTextAkta = Text("CzasAkta", fabula.CanvasAkta);
        akta.listItem = Row(fabula.CanvasAkta, fabula);
        fabula.CanvasOskarzenia = Make("CanvasOskarzenia", null);
        fabula.prefarbDoOskarzania = Row(fabula.CanvasOskarzenia, fabula);
        // An inactive canvas hides its children from Find and FindObjectsOfType, so Print skips
        // its texts until it is switched on.
        fabula.CanvasOskarzenia.SetActive(false);
        fabula.ekrankoncowy = Make("EkranKoncowy", null);
        fabula.punktyText = Make("Punkty", fabula.ekrankoncowy.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        fabula.ekrankoncowy.SetActive(false);
        fabula.PauseMenu = Make("PauseMenu", null);
        fabula.PauseMenu.SetActive(false);

        // Use returns the Usable, so it can start disabled; "use Lozko" does nothing until some
        // script enables it.
        fabula.lozko = Use(Make("Lozko", null), fabula.nextDay);
        fabula.lozko.enabled = false;
        fabula.drzwiMieszkania = Make("DrzwiMieszkania", null);
        Use(fabula.drzwiMieszkania, fabula.fadeInWiezienie);
        Use(Make("WyjscieZWiezienia", null), fabula.fadeInMieszkanie);
        Use(Make("Biurko", null), fabula.przegladajAkta);
        fabula.telefonGameObject = Make("Telefon", null, typeof(Telefon), typeof(AudioSource));
        Telefon telefon = fabula.telefonGameObject.GetComponent<Telefon>();
        // When the phone's callback fires, the flat door's Usable is enabled.
        telefon.callback.AddListener(() => fabula.drzwiMieszkania.GetComponent<Usable>().enabled = true);
        telefon.GetComponent<AudioSource>().enabled = false;
        // The phone starts silent and unusable; "use Telefon" does nothing until its Usable is
        // enabled.
        Use(telefon.gameObject, telefon.Odbierz).enabled = false;
        GameObject naczelnik = Make("Naczelnik", null, typeof(Naczelnik), typeof(Rozmowca));
        naczelnik.GetComponent<Naczelnik>().fabula = fabula;
        naczelnik.GetComponent<Naczelnik>().firstPersonAIO = player.GetComponent<FirstPersonAIO>();
        Use(naczelnik, () => DialogueManager.StartConversation("Naczelnik"));

        GameObject prefaby = Make("Prefaby", null);
        // Objects under the inactive Prefaby get no Start or Update and are not found by name, yet
        // the model can still be handed to inmates through listOfModels.
        prefaby.SetActive(false);
        GameObject model = Make("ModelWieznia", prefaby.transform, typeof(Animator));
        foreach ((int pietro, char litera) in new[] { (0, 'A'), (1, 'B') })
        {
            // Two blocks are built: floor 0 with letter A and floor 1 with letter B.
            Blok blok = Make("Blok" + litera, null, typeof(Blok)).GetComponent<Blok>();
            blok.pietro = pietro;
            blok.blok = litera;
            for (int numer = 1; numer <= 4; numer++)
            {
                // The name joins floor, letter, "0" and number; for example, floor 1, letter 'B'
                // and number 3 give "1B03", so there are eight inmates, 0A01 to 1B04.
                Wiezien wiezien = Make(pietro + "" + litera + "0" + numer, blok.transform, typeof(Wiezien)).GetComponent<Wiezien>();
                // Each inmate is used by his name, for example "use 0A01".
                Use(wiezien.gameObject, wiezien.Rozmawiaj);
                wiezien.listOfModels.Add(model);
                Make("Model", wiezien.transform, typeof(Animator));
                Make("Kamera", wiezien.transform, typeof(Camera));
            }
        }

        // Straznik stands while its path is null. Once walking at speed 2 with 0.1-second frames,
        // it covers 0.2 per frame, so reaching (4,0,0) from the origin takes about 20 frames.
        GameObject straznik = Make("Straznik", null, typeof(Straznik), typeof(Collider));
        straznik.tag = "Straznik";
        GameObject obchod = Make("Obchod", null);
        // The patrol points are visited in child order: (4,0,0) first, then (4,0,3).
        Make("Punkt1", obchod.transform).transform.position = new Vector3(4, 0, 0);
        Make("Punkt2", obchod.transform).transform.position = new Vector3(4, 0, 3);
        Rozmowca klawisz = Make("Klawisz", null, typeof(Rozmowca)).GetComponent<Rozmowca>();
        klawisz.zmiennaWSystemieDialogow = "obchod";
        klawisz.stranznikDoAktywacji = straznik.GetComponent<Straznik>();
        klawisz.path = obchod;
        Use(klawisz.gameObject, () => DialogueManager.StartConversation("Klawisz"));

        GameObject krata = Make("Krata", null, typeof(AiDoor));
        foreach (string nazwa in new[] { "Krata1", "Krata2", "Cela" })
        {
            // Krata1 and Krata2 hang under the Krata object that carries AiDoor, while Cela stands
            // at the root; each door's Usable calls its OpenDoor.
            door drzwi = Make(nazwa, nazwa == "Cela" ? null : krata.transform, typeof(door), typeof(Animator)).GetComponent<door>();
            Use(drzwi.gameObject, drzwi.OpenDoor);
        }
        // The entrance door gets no Usable.
        Make("DrzwiWejsciowe", null, typeof(Doors), typeof(Animator));
        // The first frame runs Start, then Update, on each enabled script of each active object.
        Host.Frame(Step);
    }

    /// <summary>
    /// Carries out one command, then runs one frame.
    /// </summary>
    public static void Run(string command)
    {
        // Runs of spaces are dropped, so an empty line matches no case and only runs a frame.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // The seconds are parsed with the invariant culture, so "0.5" reads the same in
                // any locale; "wait 0.05" gives 0.5, so the loop runs once.
                for (int i = 0; i < float.Parse(words[1], CultureInfo.InvariantCulture) / Step; i++)
                    Host.Frame(Step);
                break;
            case "use":
                // Find returns only active objects whose name matches exactly, and onUse runs only
                // while the Usable is enabled.
                Usable usable = GameObject.Find(words[1]).GetComponent<Usable>();
                if (usable.enabled)
                    usable.onUse.Invoke();
                break;
            case "call":
                // "call Object Method [Other]" sends Method to every script on Object, passing
                // Other's Collider, or null when no third name is given.
                GameObject.Find(words[1]).SendMessage(words[2], words.Length > 3 ? GameObject.Find(words[3]).GetComponent<Collider>() : null);
                break;
            case "key":
                // The key name must match a KeyCode member; the frame at the end of Run is the one
                // in which GetKeyUp reports it.
                Input.Release(Enum.Parse<KeyCode>(words[1]));
                break;
            case "say":
                // "say" alone passes 0, which Continue uses only to move past a shown line; "say
                // 2" picks the second listed response.
                DialogueManager.Continue(words.Length > 1 ? int.Parse(words[1]) : 0);
                break;
        }
        // Every command ends with exactly one frame, so "wait 1" runs eleven frames in all.
        Host.Frame(Step);
    }

    /// <summary>
    /// The line of the conversation or its numbered responses, then each active text element.
    /// </summary>
    public static void Print()
    {
        Console.WriteLine("----");
        if (DialogueManager.line != null)
            Console.WriteLine("> " + DialogueManager.line);
        // Responses are numbered from 1, the same numbers that "say" takes.
        for (int i = 0; i < DialogueManager.responses.Count; i++)
            Console.WriteLine("> " + (i + 1) + ". " + DialogueManager.responses[i].DialogueText);
        // Only texts on active objects are printed, in the order their objects were made,
        // TextMeshPro texts before UI Text.
        foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            Console.WriteLine(text.gameObject.name + ": " + text.text);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(text.gameObject.name + ": " + text.text);
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // When RectTransform is among the types, it takes the place of the plain Transform; a null
        // parent leaves the object at the root.
        GameObject made = new GameObject(name, components);
        made.transform.parent = parent;
        return made;
    }

    static Usable Use(GameObject used, UnityAction onUse)
    {
        Usable usable = used.AddComponent<Usable>();
        // The Usable is returned so that the caller can disable it.
        usable.onUse.AddListener(onUse);
        return usable;
    }

    static TextMeshProUGUI Text(string name, GameObject canvas)
    {
        return Make(name, canvas.transform, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// A list's row template, under the layout trio that Fabula looks for on its canvas.
    /// </summary>
    static TextMeshProUGUI Row(GameObject canvas, Fabula fabula)
    {
        // The template row stays in the scene, so while its canvas is active, Print lists it as
        // Wiersz.
        GameObject list = Make("Lista", canvas.transform, typeof(RectTransform), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ScrollRect));
        TextMeshProUGUI row = Text("Wiersz", list);
        row.fontSize = 24;
        row.gameObject.AddComponent<AKTAwiezien>().fabula = fabula;
        return row;
    }
}
