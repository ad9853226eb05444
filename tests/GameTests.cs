/*
 * Game behaviour tests that drive a freshly built scene through text commands given to Program.Run
 * and then check the Fabula state, the inmates (Wiezien), the player controller and the dialogue
 * globals. Each test runs on a new instance, and its constructor rebuilds the scene. The
 * ThePhoneAnswersOnceWithTheEndingThatHolds test rebuilds once per case. The tests share static
 * state: DialogueManager.line, DialogueManager.responses, the DialogueLua variables and the
 * objects found through Object.Find. Parallel runs are switched off for the assembly, so no two
 * tests touch that state at once. Small helpers bundle the common command sequences and read the
 * derived state that many tests check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests of what the game does, each on a fresh scene that the example builds.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Re-read after every Build, so they always point at the current scene's objects rather than
    /// an earlier one.
    /// </summary>
    Fabula fabula;
    FirstPersonAIO player;

    /// <summary>
    /// xUnit creates a new GameTests for every test, so each test starts from its own freshly built
    /// scene.
    /// </summary>
    public GameTests()
    {
        Build();
    }

    void Build()
    {
        Program.Build();
        fabula = Object.FindObjectOfType<Fabula>();
        player = Object.FindObjectOfType<FirstPersonAIO>();
    }

    static void Run(params string[] commands)
    {
        // Commands run strictly in the given order, so a sequence such as start, "say", use door
        // reads like a script of player actions.
        foreach (string command in commands)
            Program.Run(command);
    }

    void EnterPrison()
    {
        // Start the game and dismiss its opening line with "say", then go through the apartment
        // door and back into the prison, where the day clock runs.
        Run("call Fabula startGame", "say", "use DrzwiMieszkania", "call Fabula wrocDoWiezienia");
    }

    /// <summary>
    /// Counts as held only when movement and camera are both off. A player who can still look
    /// around is not held.
    /// </summary>
    bool Held => !player.playerCanMove && !player.enableCameraMovement;
    /// <summary>
    /// The first active non-murderer in list order. First throws if every active inmate is the
    /// murderer.
    /// </summary>
    Wiezien Innocent => fabula.listaWiezniow.First(w => w.gameObject.activeSelf && !w.morderca);
    static bool Variable(string name) => DialogueLua.GetVariable(name).asBool;
    /// <summary>
    /// The empty string makes the rest of the expression string concatenation, so the parts are
    /// joined as text. Floor 1, block B, number 3 gives "1B03".
    /// </summary>
    static string Label(Wiezien w) => w.pietro + "" + w.blok + "0" + w.numer;

    [Fact]
    public void RoundSetupDrawsNamesLabelsMurdererVictimsAlibisAndSuspicions()
    {
        foreach (Wiezien w in fabula.listaWiezniow)
        {
            Assert.Contains(fabula.imiona, i => i.text == w.imie && i.odmiana == w.imieOdmienione);
            Assert.Contains(fabula.nazwiska, n => n.text == w.nazwisko && n.odmiana == w.nazwiskoOdmienione);
            Assert.Equal(w.gameObject.name, Label(w));
            // Every inmate holds alibis for crimes 1 to 5, in that order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, w.alibi.Select(a => a.numerZbrodni));
            if (w.morderca)
                Assert.All(w.alibi, a => Assert.Equal(0, a.pewnosc));
            else
                Assert.InRange(w.alibi.Count(a => a.pewnosc >= 0.7), 1, 3);
        }
        Assert.Single(fabula.listaWiezniow, w => w.morderca);
        Assert.Equal(5, fabula.listaOfiar.Distinct().Count());
        Assert.DoesNotContain(fabula.listaOfiar, w => w.morderca);
        Wiezien first = fabula.listaOfiar[0];
        // GameObject.Find returns only active objects, so the first victim is already gone before
        // the game starts.
        Assert.Null(GameObject.Find(first.gameObject.name));
        Run("call Fabula startGame");
        Assert.Contains(first.imie + " " + first.nazwisko, DialogueManager.line);

        Wiezien liar = fabula.listaWiezniow[0];
        // The enemy shares neither floor nor cell number with the murderer, so a suspicion that
        // points at him cannot be read as pointing at the murderer by those two traits.
        Wiezien enemy = fabula.listaWiezniow.First(w => w.pietro != fabula.morderca.pietro && w.numer != fabula.morderca.numer);
        liar.klamca = true;
        liar.wrogowie = new List<Wiezien> { enemy };
        fabula.losujPodejrzenie();
        // The suspicion may name the enemy's cell, floor or block. Floor 0 uses its own word
        // instead of a number.
        Assert.True(liar.podejrzenie.Contains("celi 0" + enemy.numer) || liar.podejrzenie.Contains(enemy.pietro == 0 ? "parteru" : enemy.pietro + " piętra")
            || liar.podejrzenie.Contains("bloku " + enemy.blok), liar.podejrzenie);
    }

    [Fact]
    public void GameStartHoldsThePlayerThenStartsTheDayClock()
    {
        Run("call Fabula startGame");
        Assert.True(Held);
        Assert.True(fabula.CanvasDefault.activeSelf);
        Run("say");
        Assert.False(Held);
        Assert.True(Variable("startGame"));
        Assert.True(fabula.lozko.enabled);
    }

    [Fact]
    public void TheClockRunsOnlyInThePrisonAndATiredPlayerMustSleep()
    {
        // The clock does not move before the player has entered the prison.
        Run("call Fabula startGame", "say", "wait 1");
        Assert.Equal(0, fabula.currentDayTime);
        Run("use DrzwiMieszkania", "call Fabula wrocDoWiezienia");
        Assert.Equal(fabula.WiezienieExit.transform.position, player.transform.position);
        Assert.True(fabula.currentDayTime > 0);
        Run("use WyjscieZWiezienia", "call Fabula wrocDoMieszkania");
        float time = fabula.currentDayTime;
        Run("wait 1");
        Assert.Equal(time, fabula.currentDayTime);
        Assert.False(fabula.TimerText.gameObject.activeSelf);
        Run("use DrzwiMieszkania", "call Fabula wrocDoWiezienia");
        // Setting the time to dayTime and waiting lets the day end. The apartment door then
        // refuses with the tired line until the player has slept.
        fabula.currentDayTime = fabula.dayTime;
        Run("wait 0.1", "call Fabula wrocDoMieszkania", "use DrzwiMieszkania");
        Assert.Equal("Jestem zbyt zmęczony. Muszę się przespać.", DialogueManager.line);
        Run("say", "use Lozko", "wait 2", "use DrzwiMieszkania");
        Assert.Null(DialogueManager.line);
    }

    [Fact]
    public void TheDayClockCountsDownCostsPointsAndEndsTheDay()
    {
        EnterPrison();
        // Right after entry the timer reads "09:59", and the case-file copy of the timer shows the
        // same text.
        Assert.Equal("09:59", fabula.TimerText.text);
        Assert.Equal(fabula.TimerText.text, fabula.TimerTextAkta.text);
        Run("wait 60");
        // A minute in the prison drops the score from 1000 to 995.
        Assert.Equal(995, fabula.punkty);
        Run("use " + Innocent.gameObject.name);
        Assert.NotNull(DialogueManager.line);
        // Pushing the clock 0.05 short of dayTime makes one second enough to end the day. That
        // closes the open conversation and leaves the timer at "00:00".
        fabula.currentDayTime = fabula.dayTime - 0.05f;
        Run("wait 1");
        Assert.Null(DialogueManager.line);
        Assert.Equal("00:00", fabula.TimerText.text);
    }

    [Fact]
    public void TheNightCostsPointsAndTheMurdererKillsAgain()
    {
        EnterPrison();
        Run("use WyjscieZWiezienia", "call Fabula wrocDoMieszkania", "use Lozko");
        Assert.Equal(2, fabula.dzien);
        // Sleeping through the first night moves to day 2 and leaves 960 points.
        Assert.Equal(960, fabula.punkty);
        Assert.False(fabula.lozko.enabled);
        Wiezien victim = fabula.listaOfiar[1];
        // The night's victim (listaOfiar[1]) is still present one second after sleeping and is
        // gone after two.
        Run("wait 1");
        Assert.True(victim.gameObject.activeSelf);
        Run("wait 1");
        Assert.False(victim.gameObject.activeSelf);
        Assert.Equal(Color.white, fabula.HUDKills[1].color);
        Assert.True(Variable("Morderstwo 2"));
        Assert.False(fabula.telefonGameObject.GetComponent<AudioSource>().enabled);
        Run("use DrzwiMieszkania");
        Assert.True(fabula.lozko.enabled);

        // Jumping to day 5 makes the next sleep reach the "Koniec 3" ending, which sets the phone
        // ringing and usable.
        fabula.dzien = 5;
        Run("use Lozko", "wait 2");
        Assert.True(Variable("Koniec 3"));
        Assert.True(fabula.telefonGameObject.GetComponent<AudioSource>().enabled);
        Assert.True(fabula.telefonGameObject.GetComponent<Usable>().enabled);
    }

    [Fact]
    public void AnInmateTellsHisAlibiAndSuspicion()
    {
        EnterPrison();
        Wiezien w = Innocent;
        // The alibi for crime 1 is at 0.7 and the one for crime 2 is at 0.9. The suspicion is held
        // back until day 2.
        w.alibi[0].pewnosc = 0.7f;
        w.alibi[1].pewnosc = 0.9f;
        w.podejrzenie = "Podejrzewam kogoś z bloku B.";
        w.podejrzenieDostepneOdDnia = 2;
        Run("use " + w.gameObject.name, "say");
        Assert.Equal(3, DialogueManager.responses.Count);
        Run("say 1");
        Assert.Equal(w.alibi[0].text, DialogueManager.line);
        Run("say", "say 2");
        Assert.Equal("Na razie nikogo nie podejrzewam.", DialogueManager.line);
        Run("say", "say 3");
        // After day 1 neither flag is set, even though the first alibi was told.
        Assert.False(w.alibiSprawdzone);
        Assert.False(w.podejrzenieZnane);

        // On day 2, with the second murder marked, the second alibi and the suspicion are given,
        // and both flags get set.
        fabula.dzien = 2;
        DialogueLua.SetVariable("Morderstwo 2", true);
        Run("use " + w.gameObject.name, "say", "say 2");
        Assert.Equal(w.alibi[1].text, DialogueManager.line);
        Assert.True(w.alibiSprawdzone);
        Run("say", "say 3");
        Assert.Equal(w.podejrzenie, DialogueManager.line);
        Assert.True(w.podejrzenieZnane);
    }

    [Fact]
    public void TalkingToOneInmateMarksNoOtherInmate()
    {
        EnterPrison();
        Wiezien[] two = fabula.listaWiezniow.Where(w => w.gameObject.activeSelf).Take(2).ToArray();
        foreach (Wiezien w in two)
        {
            w.alibi[0].pewnosc = 1f;
            w.podejrzenie = "Podejrzewam kogoś z bloku B.";
            w.podejrzenieDostepneOdDnia = 1;
        }
        // The first inmate's talk ends straight away with "say 3". Only the second inmate hears
        // both questions, so only his flags may change.
        Run("use " + two[0].gameObject.name, "say", "say 3", "use " + two[1].gameObject.name, "say", "say 1", "say", "say 2");
        Assert.True(two[1].alibiSprawdzone && two[1].podejrzenieZnane);
        Assert.False(two[0].alibiSprawdzone);
        Assert.False(two[0].podejrzenieZnane);
    }

    [Fact]
    public void CaseFilesListEveryInmateAndShowHisFile()
    {
        // List.Reverse works in place. The rows must still come out sorted by label, whatever
        // order the list is in.
        fabula.listaWiezniow.Reverse();
        Wiezien dead = fabula.listaOfiar[0];
        Wiezien w = Innocent;
        w.wrogowie = new List<Wiezien> { dead };
        w.podejrzenie = "Podejrzewam kogoś z bloku B.";
        w.podejrzenieZnane = true;
        Wiezien alone = fabula.listaWiezniow.First(x => x != w);
        alone.wrogowie.Clear();
        Run("use Biurko");
        Assert.True(Held);
        // One row for each of the eight inmates, ordered from 0A01 to 1B04, and the first row's
        // file opens by default.
        Assert.Equal(new[] { "0A01", "0A02", "0A03", "0A04", "1B01", "1B02", "1B03", "1B04" },
            Object.FindObjectsOfType<AKTAwiezien>().Select(r => r.GetComponent<TMPro.TextMeshProUGUI>().text));
        Akta akta = fabula.GetComponent<Akta>();
        Assert.Equal("0A01", akta.oznaczenie.text);

        w.alibiSprawdzone = true;
        Run("call AKTA_" + Label(w) + " setUpAkta");
        Assert.Equal(w.imie + " " + w.nazwisko, akta.imieINazwisko.text);
        Assert.Equal(Label(w), akta.oznaczenie.text);
        Assert.Contains("w stosunku do więźnia " + Label(dead) + ".", akta.opis.text);
        Assert.Contains(w.podejrzenie, akta.opis.text);
        Assert.Equal("Potwierdzone przynajmniej jedno alibi: TAK", akta.alibi.text);
        // Once his alibi is checked, the inmate's row is struck through. A dead inmate's row turns
        // red.
        Assert.Equal(TMPro.FontStyles.Strikethrough, w.akta.fontStyle);
        Assert.Equal(Color.red, dead.akta.color);
        Assert.NotEqual(Color.red, w.akta.color);

        Run("call AKTA_" + Label(alone) + " setUpAkta");
        // An inmate with no enemies gets a fixed text instead of the enemy list.
        Assert.Equal("BRAK WROGÓW", akta.opis.text);
        Assert.Equal("Potwierdzone przynajmniej jedno alibi: NIE", akta.alibi.text);
        Run("call Fabula WyjdzZAkt");
        Assert.False(fabula.CanvasAkta.activeSelf);
        Assert.False(Held);
    }

    [Fact]
    public void AnAccusationCostsPointsOrNamesTheMurdererAndEndsTheDay()
    {
        EnterPrison();
        Wiezien cleared = Innocent;
        cleared.alibiSprawdzone = true;
        Wiezien accused = fabula.listaWiezniow.First(w => w.gameObject.activeSelf && !w.morderca && w != cleared);
        // Talking to the warden and picking the first response opens the accusation screen after a
        // short wait.
        Run("use Naczelnik", "say", "say 1", "wait 0.3");
        Assert.True(fabula.CanvasOskarzenia.activeSelf);
        Assert.True(Held);
        string[] rows = Object.FindObjectsOfType<AKTAwiezien>().Select(r => r.gameObject.name).ToArray();
        // An inmate with a checked alibi gets no accusation row.
        Assert.DoesNotContain("OSKARZENIA_" + Label(cleared), rows);
        Assert.Contains("OSKARZENIA_" + Label(accused), rows);

        fabula.punkty = 50;
        Run("call OSKARZENIA_" + Label(accused) + " oskarz");
        // A wrong accusation before day 5 takes the score from 50 down to 0 without reaching an
        // ending. It also closes the screen and frees the player, and the day is over.
        Assert.Equal(0, fabula.punkty);
        Assert.False(Variable("Koniec 2"));
        Assert.False(fabula.CanvasOskarzenia.activeSelf);
        Assert.False(Held);
        Run("call Fabula wrocDoMieszkania", "use DrzwiMieszkania");
        Assert.NotNull(DialogueManager.line);
        Run("say", "use Lozko", "wait 2");
        Assert.True(fabula.telefonGameObject.GetComponent<AudioSource>().enabled);

        fabula.dzien = 5;
        // On day 5 any accusation ends the game with "Koniec 2". Only accusing the murderer also
        // sets MordercaWlasciwy.
        accused.oskarzenia.GetComponent<AKTAwiezien>().oskarz();
        Assert.True(Variable("Koniec 2"));
        Assert.False(Variable("MordercaWlasciwy"));
        fabula.morderca.oskarzenia.GetComponent<AKTAwiezien>().oskarz();
        Assert.True(Variable("MordercaWlasciwy"));
    }

    [Fact]
    public void ThePhoneAnswersOnceWithTheEndingThatHolds()
    {
        List<string> lines = new List<string>();
        // The empty entry sets no ending variable and stands for a call with no ending in force.
        foreach (string ending in new[] { "MordercaWlasciwy", "Koniec 2", "Koniec 3", "" })
        {
            // Rebuilt each round so that endings set in earlier rounds do not carry over.
            Build();
            fabula.ZadzwonTelefonem();
            Assert.False(fabula.drzwiMieszkania.GetComponent<Usable>().enabled);
            if (ending != "")
                DialogueLua.SetVariable(ending, true);
            fabula.punkty = 700;
            Run("use Telefon");
            lines.Add(DialogueManager.line);
            Run("say", "use Telefon", "wait 0.3");
            Assert.Null(DialogueManager.line);
            Assert.False(fabula.telefonGameObject.GetComponent<AudioSource>().enabled);
            Assert.True(fabula.drzwiMieszkania.GetComponent<Usable>().enabled);
            // The end screen shows, and the player is held, only when an ending variable was set.
            // In that case the end screen shows the score of 700.
            Assert.Equal(ending != "", fabula.ekrankoncowy.activeSelf);
            Assert.Equal(ending != "", Held);
            if (ending != "")
                Assert.Equal("700", fabula.punktyText.text);
        }
        // Each of the four cases gets a different phone line.
        Assert.Equal(4, lines.Distinct().Count());
    }

    [Fact]
    public void ThePauseMenuHoldsThePlayerAndTheClock()
    {
        EnterPrison();
        Run("key Escape");
        Assert.True(fabula.PauseMenu.activeSelf);
        Assert.True(Held);
        float time = fabula.currentDayTime;
        Run("wait 1");
        // The clock stays frozen while the pause menu is open and resumes after it closes.
        Assert.Equal(time, fabula.currentDayTime);
        Run("call Fabula ClosePauseMenu", "wait 1");
        Assert.False(fabula.PauseMenu.activeSelf);
        Assert.False(Held);
        Assert.True(fabula.currentDayTime > time);
    }

    [Fact]
    public void DoorsOpenWithAKeyOrForTheGuardAndShutAgain()
    {
        door cela = GameObject.Find("Cela").GetComponent<door>();
        Run("use Cela");
        // Without the key the cell stays shut and the player gets the locked-door line.
        Assert.Equal("Drzwi są zamknięte. Potrzebuję klucza.", DialogueManager.line);
        Assert.False(cela.is_open);
        player.GetComponent<Inventory>().hasKey = true;
        Run("say", "use Cela");
        Assert.True(cela.GetComponent<Animator>().GetBool("Open"));
        // An opened cell door closes again by itself within five seconds.
        Run("wait 5");
        Assert.False(cela.is_open);
        Assert.False(cela.GetComponent<Animator>().GetBool("Open"));

        Animator entrance = GameObject.Find("DrzwiWejsciowe").GetComponent<Animator>();
        Run("call DrzwiWejsciowe OnTriggerEnter Straznik");
        // The guard walking in does not open the entrance. The player does, with a single
        // "Door_open" play, and the trigger component then switches itself off.
        Assert.Empty(entrance.played);
        Run("call DrzwiWejsciowe OnTriggerEnter Player");
        Assert.Equal(new[] { "Door_open" }, entrance.played);
        Assert.False(entrance.GetComponent<Doors>().enabled);

        player.GetComponent<Inventory>().hasKey = false;
        door[] grate = GameObject.Find("Krata").transform.GetComponentsInChildren<door>();
        Run("call Krata OnTriggerStay Player");
        // The grate ignores a player without the key but opens every one of its doors for the
        // guard.
        Assert.DoesNotContain(grate, d => d.is_open);
        Run("call Krata OnTriggerStay Straznik");
        Assert.All(grate, d => Assert.True(d.GetComponent<Animator>().GetBool("Open")));
    }

    [Fact]
    public void TheInformantSendsTheGuardOnHisRound()
    {
        Straznik guard = Object.FindObjectOfType<Straznik>();
        // Picking the second response leaves the guard with no path and the player free.
        Run("use Klawisz", "say", "say 2", "wait 1");
        Assert.False(Held);
        Assert.Null(guard.path);
        Run("use Klawisz", "say");
        Assert.True(Held);
        Run("say 1");
        Assert.False(Held);
        Run("wait 5");
        // After the first response, five seconds take the guard to the second point of the round.
        Assert.Equal(GameObject.Find("Obchod").transform.GetChild(1).position, guard.transform.position);
    }

    [Fact]
    public void AnInmateGetsAModelFromTheListAPortraitAndHisLabelOnTheRows()
    {
        Wiezien w = Innocent;
        // An inmate has exactly one animated model, cloned from the model list. The model and the
        // inmate are both on the "wiezien" layer.
        Animator model = Assert.Single(w.GetComponentsInChildren<Animator>());
        Assert.Equal("ModelWieznia(Clone)", model.gameObject.name);
        Assert.Equal(LayerMask.NameToLayer("wiezien"), model.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("wiezien"), w.gameObject.layer);
        Assert.Equal((800, 800), (w.portret2D.width, w.portret2D.height));
        Run("use Biurko");
        // Clearing a row's text shows that the rows write their labels back within a tenth of a
        // second.
        w.akta.text = "";
        Run("wait 0.1");
        Assert.Equal(Label(w), w.akta.text);
    }

    [Fact]
    public void TheWardenOpensTheAccusationsAndTheEndScreen()
    {
        Run("call Naczelnik otworzOskarzania");
        Assert.True(Held);
        Assert.True(fabula.CanvasOskarzenia.activeSelf);
        Run("call Naczelnik koniecGRY");
        Assert.False(player.enabled);
        Assert.True(fabula.ekrankoncowy.activeSelf);
        // Ending the game from the warden shows the untouched starting score of 1000.
        Assert.Equal("1000", fabula.punktyText.text);
    }

    [Fact]
    public void TheLogNamesTheInmatesWithARealSuspicionDueByToday()
    {
        foreach (Wiezien w in fabula.listaWiezniow)
            w.podejrzenie = "Na razie nikogo nie podejrzewam.";
        Wiezien[] told = fabula.listaWiezniow.Take(2).ToArray();
        told[0].podejrzenie = told[1].podejrzenie = "Podejrzewam kogoś z bloku B.";
        // Only the first suspicion is due by day 1. The second is not due until day 2, so it stays
        // out of the log.
        told[0].podejrzenieDostepneOdDnia = 1;
        told[1].podejrzenieDostepneOdDnia = 2;
        TextWriter output = System.Console.Out;
        StringWriter log = new StringWriter();
        // Console.Out is swapped for a StringWriter to capture the log, then put back before the
        // check.
        System.Console.SetOut(log);
        fabula.listaWiezniowZPodejrzeniami();
        System.Console.SetOut(output);
        Assert.Equal(Label(told[0]) + System.Environment.NewLine, log.ToString());
    }
}
