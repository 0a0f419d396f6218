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
    public static class InternalInfo
    {
        public const string Plugin_Name = "SCP: Lethal Operation";
        public const string Plugin_Ver = "0.1.0";
        public const string Plugin_UI = "beldavan.SCPLethalOperation";

    }

    [BepInPlugin(InternalInfo.Plugin_UI, InternalInfo.Plugin_Name, InternalInfo.Plugin_Ver)]
    public class SCPBase : BaseUnityPlugin
    {
        public static SCPBase Instance;
        public static ManualLogSource mls;
        public static Texture2D Decals;
        public static AssetBundle DecalBundle;
        public static List<AudioClip> SoundFX;
        public static List<AudioClip> SoundFX2;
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
        readonly Harmony harmony = new(InternalInfo.Plugin_UI);
        private void Awake()
        {
            mls = base.Logger;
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
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var MenuFolder = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_menumusic");
            if (MenuFolder != null)
            {
                SoundFX = MenuFolder.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Main Menu Theme failed to load...");
            }

        }

        public void SetupShipAudio()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var MenuFolder = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_shipbg");
            var MenuFolder2 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_shipintros");
            var MenuFolder3 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_fired");
            var MenuFolder4 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_alarms");
            var MenuFolder5 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_radiomusic");
            var MenuFolder6 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_lastdaydread");
            var MenuFolder7 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_finalday");
            if (MenuFolder != null)
            {
                SoundFX2 = MenuFolder.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Ship audio failed to load...");
            }
            if (MenuFolder2 != null)
            {
                ShipIntros = MenuFolder2.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Ship Intros failed to load...");
            }
            if (MenuFolder3 != null)
            {
                ShipFired = MenuFolder3.LoadAsset<AudioClip>("scpradio6.ogg");
            }
            else
            {
                mls.LogWarning("Ship Intros failed to load...");
            }
            if (MenuFolder4 != null)
            {
                ShipAlarm = MenuFolder4.LoadAsset<AudioClip>("RadioAlarm.ogg");
            }
            else
            {
                mls.LogWarning("Ship alarm failed to load...");
            }
            if (MenuFolder5 != null)
            {
                RadioMusic = MenuFolder5.LoadAsset<AudioClip>("scpradio0.ogg");
            }
            else
            {
                mls.LogWarning("Radio BG failed to load...");
            }
            if (MenuFolder6 != null)
            {
                LastDay = MenuFolder6.LoadAsset<AudioClip>("GlacierDimension.ogg");
            }
            else
            {
                mls.LogWarning("Last Day Music failed to load...");
            }
            if (MenuFolder7 != null)
            {
                LastDayAnnounce = MenuFolder7.LoadAsset<AudioClip>("FinalDay.ogg");
            }
            else
            {
                mls.LogWarning("Last Day Music failed to load...");
            }

        }

        public void SetupFootStepsAudio()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var MenuFolder = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_normalsteps");
            var MenuFolder2 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_metalsteps");
            var MenuFolder3 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_grasssteps");
            var MenuFolder4 = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_snowsteps");
            if (MenuFolder != null)
            {
                StepsSFX = MenuFolder.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Normal footstep audio failed to load...");
            }
            if (MenuFolder2 != null)
            {
                MetalStepsSFX = MenuFolder2.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Metal footstep audio failed to load...");
            }
            if (MenuFolder3 != null)
            {
                GrassStepsSFX = MenuFolder3.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Grass footstep audio failed to load...");
            }
            if (MenuFolder4 != null)
            {
                SnowStepsSFX = MenuFolder4.LoadAllAssets<AudioClip>().ToList();
            }
            else
            {
                mls.LogWarning("Snow footstep audio failed to load...");
            }
        }

        public void SetupMenuImage()
        {
            string PluginLocation = Instance.Info.Location;
            PluginLocation = PluginLocation.TrimEnd("SCP_LethalOperation.dll".ToCharArray());
            var MenuFolder = AssetBundle.LoadFromFile(PluginLocation + "scp_lo_images");
            if (MenuFolder != null)
            {
                Decals = MenuFolder.LoadPersistentAsset<Texture2D>("SCPLogoMain2.png");
            }
            else
            {
                mls.LogWarning("Main Menu Logo failed to load...");
            }
        }


    }
}
