// The host's part, and no more: starts the plugin as BepInEx's chainloader does, builds the game objects
// its patches reach, calls the patched game methods as the game would, and prints what each job changed.
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using SCP_LethalOperation;
using SCP_LethalOperation.Patches;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    // As the chainloader does: a GameObject, and AddComponent, which runs the plugin's Awake.
    public static SCPBase LoadPlugin()
    {
        return new GameObject("BepInEx_Manager").AddComponent<SCPBase>();
    }

    // The main menu as the game has it: the MenuManager's object under the menu root, its music playing.
    public static MenuManager BuildMenu(bool isInitScene)
    {
        // Every node carries a RectTransform as its transform, so ShowImage and the tests can
        // fetch it with GetComponent<RectTransform>.
        var root = new GameObject("Canvas", typeof(RectTransform));
        // The MenuManager lives on a child of the root, so menu.transform.parent is the root from
        // which the MenuContainer paths are found.
        MenuManager menu = Child("MenuManager", root).AddComponent<MenuManager>();
        GameObject container = Child("MenuContainer", root);
        // These are the two paths read back after Start, each with an Image whose sprite starts
        // unset.
        Child("HeaderImage", Child("MainButtons", container)).AddComponent<Image>();
        Child("Image", Child("LoadingScreen", container)).AddComponent<Image>();
        menu.isInitScene = isInitScene;
        menu.MenuAudio = menu.gameObject.AddComponent<AudioSource>();
        // Clip and menuMusic start as the same named placeholder, so a different name afterwards
        // shows the music was replaced.
        menu.MenuAudio.clip = menu.menuMusic = Clip("game menu music");
        menu.MenuAudio.Play();
        return menu;
    }

    // The ship on the host, with the game's own sounds, three days left, the terminal and the HUD.
    public static StartOfRound BuildShip()
    {
        // Created first, because its Awake sets NetworkManager.Singleton, which
        // NetworkBehaviour.IsServer reads; the tests turn IsHost or IsServer off to act as a
        // client.
        NetworkManager network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        network.IsHost = network.IsServer = true;
        var systems = new GameObject("Systems");
        // With days left, a frame in the ship plays the ordinary ambience and firstDayAnimation
        // speaks an intro; Main and the tests drop this to 0 to reach the deadline.
        systems.AddComponent<TimeOfDay>().daysUntilDeadline = 3;
        systems.AddComponent<Terminal>().groupCredits = 100;
        // The corpse fine's notification text and warning sound are read back from this HUD after
        // a sale.
        HUDManager hud = systems.AddComponent<HUDManager>();
        hud.globalNotificationText = systems.AddComponent<TextMeshProUGUI>();
        hud.globalNotificationAnimator = systems.AddComponent<Animator>();
        hud.UIAudio = systems.AddComponent<AudioSource>();
        hud.radiationWarningAudio = Clip("RadiationWarning");
        // Added last, since AddComponent runs Awake at once; Main's final section relies on this
        // to begin a new save with a second ship.
        StartOfRound round = systems.AddComponent<StartOfRound>();
        // Twelve surfaces with one clip each, named by index so the output shows which ones Update
        // replaced; the tests expect surface 6 to keep its clip.
        round.footstepSurfaces = Enumerable.Range(0, 12).Select(i => new FootstepSurface { clips = new[] { Clip("game step " + i) } }).ToArray();
        // levelID equals the index; the tests expect a first deadline firing to move currentLevel
        // to 6, 7 or 9 and a second one to 3.
        round.levels = Enumerable.Range(0, 13).Select(i => new SelectableLevel { levelID = i, timeToArrive = 1f }).ToArray();
        round.currentLevel = round.levels[0];
        round.alarmSFX = Clip("game alarm");
        round.firedVoiceSFX = Clip("game fired voice");
        round.zeroDaysLeftAlertSFX = Clip("game zero days alert");
        round.speakerAudioSource = systems.AddComponent<AudioSource>();
        round.shipDoorAudioSource = systems.AddComponent<AudioSource>();
        round.shipAnimatorObject = new GameObject("ShipAnimator");
        round.shipAnimatorObject.AddComponent<Animator>();
        round.shipRoomLights = systems.AddComponent<ShipLights>();
        return round;
    }

    // The company desk with a dead body and a ship part to sell, and a corpse that is no scrap.
    public static DepositItemsDesk BuildDesk()
    {
        DepositItemsDesk desk = new GameObject("DepositCounter").AddComponent<DepositItemsDesk>();
        // Two scrap items worth 60 and 50 and a non-scrap corpse worth 40; the tests expect a
        // server sale to add 110 credits and subtract a fine.
        foreach (var (itemName, value, isScrap) in new[] { ("Dead body", 60, true), ("Large axle", 50, true), ("Corpse", 40, false) })
        {
            GrabbableObject item = new GameObject(itemName).AddComponent<GrabbableObject>();
            item.itemProperties = new Item { itemName = itemName, isScrap = isScrap };
            item.scrapValue = value;
            desk.itemsOnCounter.Add(item);
        }
        return desk;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name, typeof(RectTransform));
        child.transform.parent = parent.transform;
        return child;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// The list arm comes first so a List&lt;AudioClip&gt; prints its clip names; anything else,
    /// null included, prints "missing".
    /// </summary>
    static string Show(object asset)
    {
        return asset switch
        {
            IEnumerable<AudioClip> clips => string.Join(", ", clips.Select(clip => clip.name)),
            Texture2D texture => $"{texture.name} {texture.width}x{texture.height}",
            AudioClip clip => clip.name,
            _ => "missing",
        };
    }

    static void ShowImage(string what, Transform image)
    {
        // Expects Start to have set a sprite; on a menu it left alone the sprite is null and this
        // throws.
        Sprite sprite = image.GetComponent<Image>().sprite;
        var rect = image.GetComponent<RectTransform>();
        Console.WriteLine($"  {what}: sprite of {sprite.texture.name} {sprite.rect}; anchors {rect.anchorMin}-{rect.anchorMax}, offsets {rect.offsetMin}-{rect.offsetMax}, scale {rect.localScale}");
    }

    // A frame in or out of the ship phase; returns the ship's background audio source, if it has one.
    public static AudioSource Frame(StartOfRound round, bool inShipPhase, string where)
    {
        round.inShipPhase = inShipPhase;
        round.Update();
        // The bool test on source prints the no-AudioSource line when objToSpawn is missing or
        // holds no live source.
        AudioSource source = StartOfRoundPatch.objToSpawn?.GetComponent<AudioSource>();
        Console.WriteLine(source ? $"  {where}: BGAudio plays {source.clip.name}, loop {source.loop}, volume {source.volume}, playing {source.isPlaying}" : $"  {where}: BGAudio has no AudioSource");
        return source;
    }

    static void Fire(StartOfRound round, string which)
    {
        // The lifeline flags printed next decide what the following firing does, so each call
        // shows them.
        round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        Console.WriteLine($"  {which} firing: crew fired {round.firingPlayersCutsceneRunning}, revived {!round.allPlayersDead}, level {round.currentLevel.levelID}, credits {Object.FindObjectOfType<Terminal>().groupCredits}, days left {TimeOfDay.Instance.daysUntilDeadline}, buying rate {round.companyBuyingRate}, alarm ringing {round.shipAnimatorObject.GetComponent<Animator>().GetBool("AlarmRinging")}, lights on {round.shipRoomLights.areLightsOn}");
        Console.WriteLine($"  lifeline: RunningLife {StartOfRoundPatch.RunningLife}, WentToCompany {StartOfRoundPatch.WentToCompany}, DidGiveLife {StartOfRoundPatch.DidGiveLife}");
    }

    static void Route(Terminal terminal, TerminalNode node, string what)
    {
        terminal.LoadNewNodeIfAffordable(node);
        // currentNode can stay null when a purchase is swallowed; blank-line pairs become slashes
        // to keep one line.
        Console.WriteLine($"  {what}: terminal shows \"{terminal.currentNode?.displayText.Trim().Replace("\n\n", " / ")}\"");
    }

    static void Main()
    {
        Console.WriteLine("== plugin load");
        LoadPlugin();
        Console.WriteLine("  patched: " + string.Join(", ", Harmony.GetAllPatchedMethods().Select(method => method.DeclaringType.Name + "." + method.Name)));
        // GetValue(null) reads static fields only, so this relies on every matching public field
        // being static.
        foreach (var field in typeof(SCPBase).GetFields().Where(field => field.FieldType == typeof(List<AudioClip>) || field.FieldType == typeof(AudioClip) || field.FieldType == typeof(Texture2D)))
        {
            Console.WriteLine($"  {field.Name}: {Show(field.GetValue(null))}");
        }

        Console.WriteLine("== main-menu reskin: MenuManager.Start");
        MenuManager menu = BuildMenu(false);
        menu.Start();
        ShowImage("header image", menu.transform.parent.Find("MenuContainer/MainButtons/HeaderImage"));
        ShowImage("loading screen", menu.transform.parent.Find("MenuContainer/LoadingScreen/Image"));
        Console.WriteLine($"  menu music: {menu.MenuAudio.clip.name}, playing {menu.MenuAudio.isPlaying}");

        Console.WriteLine("== ship ambience and sounds: StartOfRound.Update");
        StartOfRound round = BuildShip();
        Frame(round, true, "in the ship");
        Console.WriteLine("  footsteps: " + string.Join("; ", round.footstepSurfaces.Select((surface, i) => $"{i} {Show(surface.clips)}")));
        Console.WriteLine($"  alarm {round.alarmSFX.name}, fired voice {round.firedVoiceSFX.name}, zero days alert {round.zeroDaysLeftAlertSFX.name}");
        Frame(round, false, "on the moon");
        Frame(round, true, "back in the ship");
        Frame(round, false, "on the moon, last day");
        // Reaching the deadline before re-entering the ship is what turns the ambience to
        // SCPBase.LastDay in the tests.
        TimeOfDay.Instance.daysUntilDeadline = 0;
        Frame(round, true, "back in the ship, deadline reached");

        Console.WriteLine("== ship intro speech: StartOfRound.firstDayAnimation");
        // Back to three days, since an intro is spoken only while days remain.
        TimeOfDay.Instance.daysUntilDeadline = 3;
        // The coroutine runs to its end at once, so the next line sees its result.
        round.StartCoroutine(round.firstDayAnimation());
        Console.WriteLine($"  intro speech {round.shipIntroSpeechSFX.name}, speaker playing {round.speakerAudioSource.isPlaying}");

        Console.WriteLine("== intro on landing ready: StartOfRound.SetShipReadyToLand, speaker silent");
        // Silenced first: the landing intro plays only on a speaker that is not already playing.
        round.speakerAudioSource.Stop();
        round.SetShipReadyToLand();
        Console.WriteLine($"  speaker plays {round.speakerAudioSource.clip.name}: {round.speakerAudioSource.isPlaying}");

        Console.WriteLine("== extra lifeline: StartOfRound.FirePlayersAfterDeadlineClientRpc, as host, deadline reached");
        TimeOfDay.Instance.daysUntilDeadline = 0;
        // With no days left and every player dead, the tests expect this firing to revive the
        // crew, zero the credits, leave one day and start the lifeline.
        round.allPlayersDead = true;
        Fire(round, "first");

        Console.WriteLine("== terminal lock: Terminal.LoadNewNodeIfAffordable, while the lifeline runs");
        Terminal terminal = Object.FindObjectOfType<Terminal>();
        // Differs from the shovel node only by buyRerouteToMoon; while the lifeline runs, a route
        // is expected to show an error node and a purchase to change nothing.
        var rend = new TerminalNode { displayText = "Routing autopilot to 85 Rend.", buyRerouteToMoon = 5 };
        Route(terminal, rend, "route to a moon");
        Route(terminal, new TerminalNode { displayText = "Ordered 1 shovel." }, "buy a shovel");

        Console.WriteLine("== second firing");
        Fire(round, "second");

        Console.WriteLine("== end-of-game cleanup: StartOfRound.EndOfGame, deadline reached");
        // After the company trip, EndOfGame clears RunningLife and WentToCompany but keeps
        // DidGiveLife, so both nodes below load and the third firing fires the crew.
        TimeOfDay.Instance.daysUntilDeadline = 0;
        round.StartCoroutine(round.EndOfGame());
        Console.WriteLine($"  RunningLife {StartOfRoundPatch.RunningLife}, WentToCompany {StartOfRoundPatch.WentToCompany}, DidGiveLife {StartOfRoundPatch.DidGiveLife}, days left {TimeOfDay.Instance.daysUntilDeadline}");
        Route(terminal, new TerminalNode { displayText = "Ordered 1 shovel." }, "buy a shovel, no lifeline running");
        Route(terminal, rend, "route to a moon, no lifeline running");
        Fire(round, "third");

        Console.WriteLine("== corpse tax: DepositItemsDesk.SellItemsOnServer, on the server");
        DepositItemsDesk desk = BuildDesk();
        int before = terminal.groupCredits;
        desk.SellItemsOnServer();
        Console.WriteLine($"  notification: {HUDManager.Instance.globalNotificationText.text.Replace('\n', ' ')}");
        Console.WriteLine($"  warning sound playing {HUDManager.Instance.UIAudio.isPlaying}; credits {before} -> {terminal.groupCredits}; left on the counter: {string.Join(", ", desk.itemsOnCounter.Select(item => item.itemProperties.itemName))}");

        Console.WriteLine("== a new save in the same session: StartOfRound.Awake, then the deadline is reached");
        // The new StartOfRound's Awake begins a new save, after which the tests expect a deadline
        // firing not to fire the crew; Fire's Terminal lookup still returns the earliest-created
        // live Terminal.
        round = BuildShip();
        TimeOfDay.Instance.daysUntilDeadline = 0;
        Fire(round, "first");
    }
}
