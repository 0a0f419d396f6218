/*
 * Defines the plugin's identity constants and its BepInEx entry point. The entry point applies
 * every Harmony patch in the assembly and then loads the mod's sound and image asset bundles from
 * files next to the plugin DLL. Loaded assets go into public static fields, which the patch
 * classes read later when the game calls the patched methods. A bundle that fails to load leaves
 * its fields null and logs a warning, and most patches check for null before using them.
 */
using BepInEx;
using UnityEngine;
using BepInEx.Logging;
using HarmonyLib;
using System;
using BepInEx.Bootstrap;
using System.Linq;
using SCP_LethalOperation.Patches;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Additional.Utils;


namespace SCP_LethalOperation
{
    /// <summary>
    /// The BepInPlugin attribute and the Harmony instance both use these constants, so the GUID
    /// also serves as the Harmony id.
    /// </summary>
    public static class InternalInfo
    {
        public const string Plugin_Name = "SCP: Lethal Operation";
        public const string Plugin_Ver = "0.1.0";
        public const string Plugin_GUID = "beldavan.SCPLethalOperation";

    }

    [BepInPlugin(InternalInfo.Plugin_GUID, InternalInfo.Plugin_Name, InternalInfo.Plugin_Ver)]
    public class SCPBase : BaseUnityPlugin
    {
        /// <summary>
        /// Holds the first plugin instance; the Setup methods read its Info.Location, so it must be
        /// set before they run.
        /// </summary>
        public static SCPBase Instance;
        public static ManualLogSource mls;
        /// <summary>
        /// Main-menu logo texture, loaded as a persistent asset so that unused-asset cleanup keeps
        /// it.
        /// </summary>
        public static Texture2D Decals;
        public static AssetBundle DecalBundle;
        /// <summary>
        /// Each list holds every AudioClip in its bundle, in the bundle's load order; patches index
        /// into them, for example MenuMusic[0].
        /// </summary>
        public static List<AudioClip> MenuMusic;
        public static List<AudioClip> ShipBackgroundAudio;
        public static List<AudioClip> StepsSFX;
        public static List<AudioClip> MetalStepsSFX;
        public static List<AudioClip> GrassStepsSFX;
        public static List<AudioClip> SnowStepsSFX;
        public static List<AudioClip> ShipIntros;
        public static AudioClip ShipAlarm;
        public static AudioClip RadioMusic;
        public static AudioClip ShipFired;
        public static AudioClip LastDay;
        public static AudioClip LastDayAnnounce;
        readonly Harmony harmony = new(InternalInfo.Plugin_GUID);
        /// <summary>
        /// The logger and Instance are set first, because patches log through mls and the Setup
        /// methods dereference Instance. PatchAll runs before any loading, since patched code reads
        /// the asset fields only when the game later calls it.
        /// </summary>
        private void Awake()
        {
            mls = base.Logger;
            // Keeps only the first instance if Awake runs again.
            if (Instance == null)
            {
                Instance = this;
            }
            harmony.PatchAll();

            SetupMenuAudio();
            SetupMenuImage();
            SetupShipAudio();
            SetupFootStepsAudio();
        }

        public void SetupMenuAudio()
        {
            string PluginLocation = Instance.Info.Location;
            // TrimEnd strips every trailing character that appears in the given character set, and
            // each bundle file name is appended to what remains.
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            // AssetBundle.LoadFromFile returns null when the file cannot be loaded, and the check
            // below turns that into a warning.
            var MenuMusicBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_menumusic");
            if (MenuMusicBundle != null)
            {
                MenuMusic = MenuMusicBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Main Menu Theme failed to load...");
            }

        }

        /// <summary>
        /// Loads seven bundles: two are read whole into clip lists and five supply single clips
        /// looked up by asset name. Each bundle is checked on its own, so one missing file does not
        /// stop the rest.
        /// </summary>
        public void SetupShipAudio()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var ShipBackgroundBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_shipbg");
            var ShipIntrosBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_shipintros");
            var FiredBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_fired");
            var AlarmsBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_alarms");
            var RadioMusicBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_radiomusic");
            var LastDayDreadBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_lastdaydread");
            var FinalDayBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_finalday");
            if (ShipBackgroundBundle != null)
            {
                ShipBackgroundAudio = ShipBackgroundBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Ship audio failed to load...");
            }
            if (ShipIntrosBundle != null)
            {
                ShipIntros = ShipIntrosBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Ship Intros failed to load...");
            }
            if (FiredBundle != null)
            {
                // Single clips are loaded by exact asset name, and a bundle without that name
                // leaves the field null.
                ShipFired = FiredBundle.LoadAsset<AudioClip>("scpradio6.ogg");
            }
            else
            {
                mls.LogWarning("Ship Intros failed to load...");
            }
            if (AlarmsBundle != null)
            {
                ShipAlarm = AlarmsBundle.LoadAsset<AudioClip>("RadioAlarm.ogg");
            }
            else
            {
                mls.LogWarning("Ship alarm failed to load...");
            }
            if (RadioMusicBundle != null)
            {
                RadioMusic = RadioMusicBundle.LoadAsset<AudioClip>("scpradio0.ogg");
            }
            else
            {
                mls.LogWarning("Radio BG failed to load...");
            }
            if (LastDayDreadBundle != null)
            {
                LastDay = LastDayDreadBundle.LoadAsset<AudioClip>("GlacierDimension.ogg");
            }
            else
            {
                mls.LogWarning("Last Day Music failed to load...");
            }
            if (FinalDayBundle != null)
            {
                LastDayAnnounce = FinalDayBundle.LoadAsset<AudioClip>("FinalDay.ogg");
            }
            else
            {
                mls.LogWarning("Last Day Music failed to load...");
            }

        }

        /// <summary>
        /// Fills the four footstep lists; StartOfRoundPatch assigns them to surfaces only when all
        /// four are non-null.
        /// </summary>
        public void SetupFootStepsAudio()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var NormalStepsBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_normalsteps");
            var MetalStepsBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_metalsteps");
            var GrassStepsBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_grasssteps");
            var SnowStepsBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_snowsteps");
            if (NormalStepsBundle != null)
            {
                StepsSFX = NormalStepsBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Normal footstep audio failed to load...");
            }
            if (MetalStepsBundle != null)
            {
                MetalStepsSFX = MetalStepsBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Metal footstep audio failed to load...");
            }
            if (GrassStepsBundle != null)
            {
                GrassStepsSFX = GrassStepsBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Grass footstep audio failed to load...");
            }
            if (SnowStepsBundle != null)
            {
                SnowStepsSFX = SnowStepsBundle.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Snow footstep audio failed to load...");
            }
        }

        /// <summary>
        /// Uses LoadPersistentAsset from Additional.Utils so the texture is flagged against
        /// unloading; MainMenuPatch skips the logo swap while Decals is null.
        /// </summary>
        public void SetupMenuImage()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var ImagesBundle = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_images");
            if (ImagesBundle != null)
            {
                Decals = ImagesBundle.LoadPersistentAsset<Texture2D>("SCPLogoMain2.png");
            }
            else
            {
                mls.LogWarning("Main Menu Logo failed to load...");
            }
        }


    }
}
