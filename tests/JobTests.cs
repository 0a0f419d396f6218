/*
 * Checks each of the plugin's jobs by driving the patched game methods through Host, against one
 * plugin and one ship built once in the static constructor. The tests read and change shared
 * static state: the lifeline flags on StartOfRoundPatch, TimeOfDay's days, the first Terminal's
 * credits and node, and the NetworkManager singleton's host and server flags. Parallelization is
 * off, so only one test runs at a time. Their order is not fixed, so a test sets the days, flags
 * or credits it depends on before acting, and puts back any network flag it changes.
 */
using System;
using System.IO;
using System.Linq;
using Additional.Utils;
using HarmonyLib;
using SCP_LethalOperation;
using SCP_LethalOperation.Patches;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plugin is started once per process, as the start does it, and every test plays the same ship.
public class JobTests
{
    static readonly SCPBase Plugin;
    static readonly StartOfRound Round;
    /// <summary>
    /// Looked up on each use: the earliest-created live Terminal, whose credits and node the tests
    /// share.
    /// </summary>
    static Terminal Terminal => Object.FindObjectOfType<Terminal>();

    static JobTests()
    {
        Plugin = Host.LoadPlugin();
        Round = Host.BuildShip();
    }

    static void ResetLifeline()
    {
        // Clears all three lifeline flags and the cutscene flag, with no days left, so the next
        // firing is a first deadline firing.
        StartOfRoundPatch.DidGiveLife = StartOfRoundPatch.RunningLife = StartOfRoundPatch.WentToCompany = false;
        Round.firingPlayersCutsceneRunning = false;
        TimeOfDay.Instance.daysUntilDeadline = 0;
    }

    [Fact]
    public void PluginLoadPatchesTheGameAndFillsItsFieldsFromTheBundles()
    {
        Assert.Equal(9, Harmony.GetAllPatchedMethods().Count());
        Assert.Equal(6, SCPBase.ShipIntros.Count);
        Assert.Equal(("scpradio6.ogg", "FinalDay.ogg"), (SCPBase.ShipFired.name, SCPBase.LastDayAnnounce.name));
        Assert.Equal((512, 256), (SCPBase.Decals.width, SCPBase.Decals.height));
    }

    [Fact]
    public void MissingBundleLogsItsWarningAndLeavesItsFieldEmpty()
    {
        // The menu-music bundle sits beside the plugin's assembly; moving it away makes its load
        // fail.
        string bundle = Path.Combine(Path.GetDirectoryName(Plugin.Info.Location), "scp_lo_menumusic");
        TextWriter console = Console.Out;
        var log = new StringWriter();
        File.Move(bundle, bundle + ".away");
        // The stub's logger writes to Console, so redirecting Console.Out captures the warning.
        Console.SetOut(log);
        // Cleared first, so staying null proves the failed load assigned nothing.
        SCPBase.MenuMusic = null;
        Plugin.SetupMenuAudio();
        Console.SetOut(console);
        File.Move(bundle + ".away", bundle);
        Assert.Contains("[Warning:SCP: Lethal Operation] Main Menu Theme failed to load...", log.ToString());
        Assert.Null(SCPBase.MenuMusic);
        // Reloads with the file back in place, since other tests read SCPBase.MenuMusic[0].
        Plugin.SetupMenuAudio();
    }

    [Fact]
    public void EmbeddedBundleLoadsAndItsAssetIsKeptLoaded()
    {
        AssetBundle bundle = BundleUtilities.LoadBundleFromInternalAssembly("scp_lo_images", typeof(JobTests).Assembly);
        Texture2D logo = bundle.LoadPersistentAsset<Texture2D>("SCPLogoMain2.png");
        Assert.Equal((HideFlags.DontUnloadUnusedAsset, 512), (logo.hideFlags, logo.width));
        // A name that is not in the bundle gives null rather than an asset.
        Assert.Null(bundle.LoadPersistentAsset<Texture2D>("absent.png"));
    }

    [Fact]
    public void MenuStartShowsTheLogoAndPlaysTheMenuMusic()
    {
        MenuManager menu = Host.BuildMenu(false);
        menu.Start();
        foreach (string path in new[] { "MenuContainer/MainButtons/HeaderImage", "MenuContainer/LoadingScreen/Image" })
        {
            Transform image = menu.transform.parent.Find(path);
            Sprite sprite = image.GetComponent<Image>().sprite;
            var rect = image.GetComponent<RectTransform>();
            // The sprite covers the whole 512 by 256 logo from its origin.
            Assert.Equal((SCPBase.Decals, new Rect(0f, 0f, 512f, 256f)), (sprite.texture, sprite.rect));
            Assert.Equal((new Vector2(0f, 0f), new Vector2(1f, 1f), Vector2.zero, Vector2.zero), (rect.anchorMin, rect.anchorMax, rect.offsetMin, rect.offsetMax));
            Assert.Equal(new Vector3(1.1f, 1.1f, 0f), rect.localScale);
        }
        Assert.Equal((SCPBase.MenuMusic[0], SCPBase.MenuMusic[0], true), (menu.menuMusic, menu.MenuAudio.clip, menu.MenuAudio.isPlaying));
    }

    [Fact]
    public void InitSceneMenuIsLeftAsItWas()
    {
        MenuManager menu = Host.BuildMenu(true);
        AudioClip music = menu.MenuAudio.clip;
        menu.Start();
        Assert.Null(menu.transform.parent.Find("MenuContainer/MainButtons/HeaderImage").GetComponent<Image>().sprite);
        Assert.Same(music, menu.MenuAudio.clip);
    }

    [Fact]
    public void ShipAmbienceLoopsInTheShipIsRemovedOutsideAndTurnsToDreadAtTheDeadline()
    {
        ResetLifeline();
        TimeOfDay.Instance.daysUntilDeadline = 3;
        // A frame outside first, so the source checked is the one this entry into the ship
        // creates.
        Host.Frame(Round, false, "on the moon");
        AudioSource source = Host.Frame(Round, true, "in the ship");
        Assert.Equal((SCPBase.ShipBackgroundAudio[0], true, 0.2f, true), (source.clip, source.loop, source.volume, source.isPlaying));
        Assert.Null(Host.Frame(Round, false, "on the moon"));
        Assert.False(source.isPlaying);
        // Leaving the ship destroys the source, which then compares equal to null through
        // UnityEngine.Object's operator while the reference still exists.
        Assert.True(source == null);
        TimeOfDay.Instance.daysUntilDeadline = 0;
        Assert.Same(SCPBase.LastDay, Host.Frame(Round, true, "back in the ship").clip);
    }

    [Fact]
    public void UpdateReplacesFootstepsButSurfaceSixAndTheShipSounds()
    {
        Host.Frame(Round, true, "in the ship");
        // Clip names with "Step1.ogg" removed; only surface 6 keeps the host's own clip.
        string[] steps = { "Normal", "Normal", "Metal", "Metal", "Grass", "Normal", "game step 6", "Normal", "Snow", "Normal", "Normal", "Normal" };
        Assert.Equal(steps, Round.footstepSurfaces.Select(surface => surface.clips[0].name.Replace("Step1.ogg", "")));
        Assert.Equal(("RadioAlarm.ogg", "scpradio6.ogg", "FinalDay.ogg"), (Round.alarmSFX.name, Round.firedVoiceSFX.name, Round.zeroDaysLeftAlertSFX.name));
    }

    [Fact]
    public void FirstDayAnimationSpeaksAnIntroOnlyWhileDaysRemain()
    {
        // Cleared first, so staying null shows nothing is spoken with no days left.
        Round.shipIntroSpeechSFX = null;
        TimeOfDay.Instance.daysUntilDeadline = 0;
        Round.StartCoroutine(Round.firstDayAnimation());
        Assert.Null(Round.shipIntroSpeechSFX);
        TimeOfDay.Instance.daysUntilDeadline = 3;
        Round.StartCoroutine(Round.firstDayAnimation());
        Assert.Contains(Round.shipIntroSpeechSFX, SCPBase.ShipIntros);
        Assert.Same(Round.shipIntroSpeechSFX, Round.speakerAudioSource.clip);
    }

    [Fact]
    public void ShipReadyToLandPlaysAnIntroOnlyOnASilentSpeaker()
    {
        TimeOfDay.Instance.daysUntilDeadline = 3;
        Round.speakerAudioSource.clip = null;
        // Playing with a null clip: if the clip stays null, the intro was skipped because the
        // speaker was busy.
        Round.speakerAudioSource.Play();
        Round.SetShipReadyToLand();
        Assert.Null(Round.speakerAudioSource.clip);
        Round.speakerAudioSource.Stop();
        Round.SetShipReadyToLand();
        Assert.Contains(Round.speakerAudioSource.clip, SCPBase.ShipIntros);
        Assert.True(Round.speakerAudioSource.isPlaying);
    }

    [Fact]
    public void FirstFiringGivesALifeOnAMoonAndTheSecondSendsTheShipToTheCompany()
    {
        ResetLifeline();
        Terminal.groupCredits = 500;
        Round.allPlayersDead = true;
        Round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        // Credits go from 500 to 0, the crew is revived and one day is left.
        Assert.Equal((false, false, 0, 1), (Round.firingPlayersCutsceneRunning, Round.allPlayersDead, Terminal.groupCredits, TimeOfDay.Instance.daysUntilDeadline));
        Assert.Contains(Round.currentLevel.levelID, new[] { 6, 7, 9 });
        Assert.Same(Round.alarmSFX, Round.shipDoorAudioSource.clip);
        Assert.True(StartOfRoundPatch.RunningLife);
        Round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        // The second firing sends the ship to level 3 at a buying rate of 1.1 instead of firing
        // the crew.
        Assert.Equal((false, 3, 1.1f), (Round.firingPlayersCutsceneRunning, Round.currentLevel.levelID, Round.companyBuyingRate));
        Assert.True(StartOfRoundPatch.WentToCompany && StartOfRoundPatch.DidGiveLife);
    }

    [Fact]
    public void OnAClientTheLifelineDoesNotStartAndTheCrewIsNotFired()
    {
        ResetLifeline();
        NetworkManager.Singleton.IsHost = false;
        Round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        // Restored before asserting, so later tests run as host even if the assertion fails.
        NetworkManager.Singleton.IsHost = true;
        Assert.False(StartOfRoundPatch.RunningLife || Round.firingPlayersCutsceneRunning);
    }

    [Fact]
    public void EndOfGameAfterTheCompanyTripCleansUpAndTheNextFiringFiresTheCrewUntilANewSave()
    {
        ResetLifeline();
        StartOfRoundPatch.RunningLife = StartOfRoundPatch.WentToCompany = true;
        Round.StartCoroutine(Round.EndOfGame());
        Assert.Equal((false, false, true, 1), (StartOfRoundPatch.RunningLife, StartOfRoundPatch.WentToCompany, StartOfRoundPatch.DidGiveLife, TimeOfDay.Instance.daysUntilDeadline));
        Round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        Assert.True(Round.firingPlayersCutsceneRunning);
        // Only this StartOfRound's Awake matters, starting a new save; destroying it leaves Round
        // the ship in use.
        Object.Destroy(new GameObject("New save").AddComponent<StartOfRound>());
        // Cleared so the next assertion tests this firing alone.
        Round.firingPlayersCutsceneRunning = false;
        Round.FirePlayersAfterDeadlineClientRpc(new int[4]);
        Assert.False(Round.firingPlayersCutsceneRunning);
    }

    [Fact]
    public void WhileTheLifelineRunsRoutesShowAnErrorAndPurchasesDoNothing()
    {
        var shovel = new TerminalNode { displayText = "Ordered 1 shovel." };
        var route = new TerminalNode { displayText = "Routing autopilot to 85 Rend.", buyRerouteToMoon = 5 };
        StartOfRoundPatch.RunningLife = true;
        // With the node cleared, a purchase leaving it null shows the purchase did nothing.
        Terminal.currentNode = null;
        Terminal.LoadNewNodeIfAffordable(shovel);
        Assert.Null(Terminal.currentNode);
        Terminal.LoadNewNodeIfAffordable(route);
        Assert.Equal(("SHIP NAVIGATION ERROR\n\nSCP: FOUNDATION HAS DISABLED THIS FUNCTION!\n\n", "ERROR"), (Terminal.currentNode.displayText, Terminal.currentNode.terminalEvent));
        StartOfRoundPatch.RunningLife = false;
        Terminal.LoadNewNodeIfAffordable(shovel);
        Assert.Same(shovel, Terminal.currentNode);
        Terminal.LoadNewNodeIfAffordable(route);
        Assert.Equal(("Routing autopilot to 85 Rend.", null), (Terminal.currentNode.displayText, Terminal.currentNode.terminalEvent));
    }

    [Fact]
    public void SellingCorpsesOnTheServerIsFined()
    {
        DepositItemsDesk desk = Host.BuildDesk();
        Terminal.groupCredits = 200;
        desk.SellItemsOnServer();
        Assert.Equal("SCP: FOUNDATION ALERT\nFINED 51 CREDITS FOR CORPSES!", HUDManager.Instance.globalNotificationText.text);
        // 200 - 51 + 60 + 50 = 259: the two scrap items' values are added, the non-scrap corpse's
        // 40 is not, and the fine is subtracted.
        Assert.Equal(200 - 51 + 60 + 50, Terminal.groupCredits);
        Assert.True(HUDManager.Instance.UIAudio.isPlaying);
    }

    [Fact]
    public void AClientSkipsTheSale()
    {
        DepositItemsDesk desk = Host.BuildDesk();
        Terminal.groupCredits = 200;
        NetworkManager.Singleton.IsServer = false;
        desk.SellItemsOnServer();
        NetworkManager.Singleton.IsServer = true;
        // On a client, credits stay at 200 and all three items stay on the counter.
        Assert.Equal((200, 3), (Terminal.groupCredits, desk.itemsOnCounter.Count));
    }
}
