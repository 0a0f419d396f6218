/*
 * Marks a Harmony patch class for PlayerControllerB that declares no patch methods.
 */
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

namespace SCP_LethalOperation.Patches
{
    [HarmonyPatch(typeof(PlayerControllerB))]
    internal class PlayerControllerBPatch
    {

    }

}
