/*
 * Blocks terminal purchases while the extra lifeline runs, through a prefix on
 * Terminal.LoadNewNodeIfAffordable. Moon reroutes show an error screen, and all other nodes are
 * refused without a message.
 */
using GameNetcodeStuff;
using HarmonyLib;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using Unity.Netcode;

namespace SCP_LethalOperation.Patches
{
    [HarmonyPatch(typeof(Terminal))]
    internal class TerminalPatch
    {
        [HarmonyPatch("LoadNewNodeIfAffordable")]
        [HarmonyPrefix]
        [ClientRpc]

        public static bool IsRunningLife(Terminal __instance, TerminalNode node)
        {
            // Both inner branches return false, so the original is skipped for every node while
            // RunningLife is set.
            if (StartOfRoundPatch.RunningLife == true)
            {
                if (node.buyRerouteToMoon > -1)
                {
                    // A clone is edited, so the shared node asset keeps its original text and
                    // event.
                    node = UnityEngine.Object.Instantiate(node);
                    node.displayText = "SHIP NAVIGATION ERROR\n\n" +
                        "SCP: FOUNDATION HAS DISABLED THIS FUNCTION!\n\n";
                    node.terminalEvent = "ERROR";
                    __instance.PlayTerminalAudioServerRpc(3);
                    __instance.LoadNewNode(node);
                    return false;
                }
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

    }

}
