/*
 * Rebrands the main menu once MenuManager has started. The loaded logo texture replaces both the
 * header image and the loading-screen background, and the first loaded menu-music clip replaces
 * the menu theme. Each part runs only when its asset loaded during the plugin's Awake. The UI
 * lookups skip any missing object or Image component.
 */
using System;
using System.IO;
using Additional.Utils;
using GameNetcodeStuff;
using HarmonyLib;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;
using BepInEx.Bootstrap;
using Unity.Netcode;
using TMPro;
using UnityEngine.Audio;
using BepInEx.Logging;

namespace SCP_LethalOperation.Patches
{
    /// <summary>
    /// On NewMusic, the method-level Start target overrides this class-level Awake target.
    /// </summary>
    [HarmonyPatch(typeof(MenuManager), "Awake")]
    internal class MainMenuPatch
    {
        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        public static void NewMusic(MenuManager __instance)
        {
            // The initial boot scene's MenuManager is left alone, and only the real menu instance
            // is changed.
            if (__instance.isInitScene)
            {
                return;
            }
            else
            {
                if (SCPBase.Decals != null)
                {
                    // One sprite covers the whole texture with a centred pivot and is shared by
                    // both images.
                    var newSprite = Sprite.Create(SCPBase.Decals, new Rect(0f, 0f, SCPBase.Decals.width, SCPBase.Decals.height), new Vector2(0.5f, 0.5f));
                    // The UI paths are looked up under the MenuManager's parent object, which
                    // holds the menu containers.
                    GameObject menu = __instance.transform.parent.gameObject;
                    Transform headerim = menu.transform.Find("MenuContainer/MainButtons/HeaderImage");

                    if (headerim != null)
                    {
                        Image img = headerim.gameObject.GetComponent<Image>();
                        if (img != null)
                        {
                            img.sprite = newSprite;
                            RectTransform rect = headerim.GetComponent<RectTransform>();
                            // Full anchors with zero offsets stretch the image to fill its parent,
                            // and the 1.1 scale then enlarges it 10% past the edges.
                            rect.anchorMin = new Vector2(0, 0);
                            rect.anchorMax = new Vector2(1, 1);
                            rect.offsetMin = Vector2.zero;
                            rect.offsetMax = Vector2.zero;
                            rect.localScale = new Vector2(1.1f, 1.1f);
                        }
                    }
                    var LoadScreen = menu.transform.Find("MenuContainer/LoadingScreen");
                    if (LoadScreen != null)
                    {
                        Transform background = LoadScreen.Find("Image");
                        if (background != null)
                        {
                            Image img = background.GetComponent<Image>();
                            if (img != null)
                            {
                                img.sprite = newSprite;
                                RectTransform rect = background.GetComponent<RectTransform>();

                                // Same stretch-and-enlarge layout as the header, so the loading
                                // background fills its parent the same way.
                                rect.anchorMin = new Vector2(0, 0);
                                rect.anchorMax = new Vector2(1, 1);
                                rect.offsetMin = Vector2.zero;
                                rect.offsetMax = Vector2.zero;
                                rect.localScale = new Vector2(1.1f, 1.1f);
                            }
                        }
                    }
                }

                if (SCPBase.MenuMusic != null)
                {
                    AudioSource source = __instance.MenuAudio;
                    source.Stop();
                    // Both the manager's menuMusic field and the source's clip get the first
                    // bundled clip, so the list must hold at least one clip.
                    __instance.menuMusic = SCPBase.MenuMusic[0];
                    source.clip = SCPBase.MenuMusic[0];


                    source.Play();
                }
            }
        }
    }
}
