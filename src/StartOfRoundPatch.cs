/*
 * Replaces ship-phase audio and adds a one-time extra lifeline when the crew would be fired after
 * the deadline, all through Harmony patches on StartOfRound. An Update postfix keeps a looping
 * background source playing in orbit and pushes the loaded footstep, alarm, fired and final-day
 * clips onto the round every frame. The first firing RPC is intercepted: the host runs a coroutine
 * that revives the crew and flies to a random moon. A second interception sends the ship to level
 * 3 with a raised buying rate. Static flags track this progress across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Additional.Utils;
using GameNetcodeStuff;
using HarmonyLib;
using Object = UnityEngine.Object;
using UnityEngine;
using BepInEx.Bootstrap;
using Unity.Netcode;
using TMPro;

namespace SCP_LethalOperation.Patches
{
    /// <summary>
    /// ResetLife has no method-level target of its own, so it uses this class-level Awake target;
    /// the other methods name their own targets.
    /// </summary>
    [HarmonyPatch(typeof(StartOfRound), "Awake")]
    internal class StartOfRoundPatch
    {
        /// <summary>
        /// Holds the background audio object; the GameObject persists between phases, and only its
        /// AudioSource is removed and re-added.
        /// </summary>
        public static GameObject objToSpawn;
        /// <summary>
        /// DidGiveLife means the lifeline is used up and firing proceeds. RunningLife means the
        /// lifeline is in progress; TerminalPatch also reads it. WentToCompany marks that the
        /// company-bound stage finished.
        /// </summary>
        public static bool DidGiveLife = false;
        public static bool RunningLife = false;
        public static bool WentToCompany = false;
        [HarmonyPatch("Update")]
        [HarmonyPostfix]
        [ClientRpc]
        public static void MainSystem(StartOfRound __instance)
        {

            // This runs every frame after StartOfRound.Update, so each branch acts only when the
            // source is missing or present.
            if (__instance.inShipPhase)
            {
                if (objToSpawn == null)
                {
                    objToSpawn = new GameObject("BGAudio");
                    AudioSource source = objToSpawn.AddComponent<AudioSource>();
                    source.volume = .2f;

                    source.loop = true;

                    // && binds before ||, so this reads as (clip differs from LastDay and no days
                    // remain) or RunningLife. The source is new and its clip starts null, so the
                    // dread clip is picked when days have run out, if LastDay loaded.
                    if (source.clip != SCPBase.LastDay && TimeOfDay.Instance.daysUntilDeadline <= 0 || (RunningLife == true))
                    {
                        source.clip = SCPBase.LastDay;
                    }
                    else if (source.clip != SCPBase.ShipBackgroundAudio[0])
                    {
                        // Otherwise the first clip from the ship background bundle is used.
                        source.clip = SCPBase.ShipBackgroundAudio[0];
                    }
                    source.Play();

                }
                else
                {
                    // Reached when a ship phase begins after the component was destroyed below; a
                    // new source with the same settings is built.
                    if (!objToSpawn.GetComponent<AudioSource>())
                    {
                        AudioSource source = objToSpawn.AddComponent<AudioSource>();
                        source.volume = .2f;
                        source.loop = true;

                        if (source.clip != SCPBase.LastDay && TimeOfDay.Instance.daysUntilDeadline <= 0 || (RunningLife == true))
                        {
                            source.clip = SCPBase.LastDay;
                        }
                        else if (source.clip != SCPBase.ShipBackgroundAudio[0])
                        {
                            source.clip = SCPBase.ShipBackgroundAudio[0];
                        }

                        source.Play();
                    }
                }
            }
            else
            {
                // Outside the ship phase the source is stopped and removed but objToSpawn is kept,
                // so the re-add branch above handles the next orbit.
                if (objToSpawn != null)
                {
                    if (objToSpawn.GetComponent<AudioSource>())
                    {
                        AudioSource source = objToSpawn.GetComponent<AudioSource>();
                        source.Stop();
                        Object.Destroy(source);
                    }
                }
            }

            // Surfaces are remapped only when all four footstep lists loaded. Index 6 keeps the
            // game's clips, and each assignment builds a fresh array copy every frame.
            if (SCPBase.StepsSFX != null && SCPBase.MetalStepsSFX != null && SCPBase.GrassStepsSFX != null && SCPBase.SnowStepsSFX != null)
            {
                __instance.footstepSurfaces[0].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[1].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[2].clips = SCPBase.MetalStepsSFX.ToArray();
                __instance.footstepSurfaces[3].clips = SCPBase.MetalStepsSFX.ToArray();
                __instance.footstepSurfaces[4].clips = SCPBase.GrassStepsSFX.ToArray();
                __instance.footstepSurfaces[5].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[7].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[8].clips = SCPBase.SnowStepsSFX.ToArray();
                __instance.footstepSurfaces[9].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[10].clips = SCPBase.StepsSFX.ToArray();
                __instance.footstepSurfaces[11].clips = SCPBase.StepsSFX.ToArray();
            }

            // Each override is skipped when its clip failed to load, which leaves the game's own
            // sound.
            if (SCPBase.ShipAlarm != null)
            {
                __instance.alarmSFX = SCPBase.ShipAlarm;
            }
            if (SCPBase.ShipFired != null)
            {
                __instance.firedVoiceSFX = SCPBase.ShipFired;
            }
            if (SCPBase.LastDayAnnounce != null)
            {
                __instance.zeroDaysLeftAlertSFX = SCPBase.LastDayAnnounce;
            }
        }

        /// <summary>
        /// This prefix returns void, so the original firstDayAnimation always runs afterwards using
        /// the swapped intro clip.
        /// </summary>
        [HarmonyPatch("firstDayAnimation")]
        [HarmonyPrefix]
        [ServerRpc(RequireOwnership = false)]
        public static void ShipIntroPatch(StartOfRound __instance)
        {
            System.Random rng = new System.Random();
            __instance.speakerAudioSource.Stop();
            // Stop() just above makes isPlaying false, so in effect the check needs only loaded
            // intros and at least one day left.
            if (SCPBase.ShipIntros != null && __instance.speakerAudioSource.isPlaying == false && TimeOfDay.Instance.daysUntilDeadline > 0)
            {
                // Next(6) yields 0 to 5, so ShipIntros needs at least six clips.
                int rand = rng.Next(6);
                __instance.shipIntroSpeechSFX = SCPBase.ShipIntros[rand];
                __instance.speakerAudioSource.clip = SCPBase.ShipIntros[rand];

            }
        }

        /// <summary>
        /// After the ship is set ready to land, plays a random intro once with PlayOneShot if the
        /// speaker is idle and days remain.
        /// </summary>
        [HarmonyPatch("SetShipReadyToLand")]
        [HarmonyPostfix]
        [ServerRpc(RequireOwnership = false)]
        public static void ShipIntroResend(StartOfRound __instance)
        {
            System.Random rng = new System.Random();
            if (SCPBase.ShipIntros != null && __instance.speakerAudioSource.isPlaying == false && TimeOfDay.Instance.daysUntilDeadline > 0)
            {
                int rand = rng.Next(6);
                __instance.shipIntroSpeechSFX = SCPBase.ShipIntros[rand];
                __instance.speakerAudioSource.clip = SCPBase.ShipIntros[rand];
                __instance.speakerAudioSource.PlayOneShot(__instance.shipIntroSpeechSFX);
            }
        }

        [HarmonyPatch("FirePlayersAfterDeadlineClientRpc")]
        [HarmonyPrefix]
        [ClientRpc]
        public static bool AddExtraLifeline(StartOfRound __instance)
        {
            // While the lifeline is unused, every peer skips the original firing RPC by returning
            // false, and only the host starts the coroutine that drives the revival. Once
            // DidGiveLife is true, firing runs normally.
            if (DidGiveLife == false)
            {
                if (__instance.NetworkManager.IsHost)
                {
                    __instance.StartCoroutine(GiveLifeSystem(__instance));
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        [HarmonyPatch]
        [ServerRpc(RequireOwnership = false)]
        public static IEnumerator GiveLifeSystem(StartOfRound __instance)
        {
            // First interception, with nothing running yet: revive the crew and fly to a random
            // moon. A later interception takes the second branch.
            if (RunningLife == false && DidGiveLife == false)
            {
                RunningLife = true;
                yield return new WaitForSeconds(1f);
                __instance.shipAnimatorObject.GetComponent<Animator>().SetBool("AlarmRinging", true);
                __instance.shipRoomLights.SetShipLightsOnLocalClientOnly(false);
                __instance.shipDoorAudioSource.clip = __instance.alarmSFX;
                __instance.shipDoorAudioSource.loop = true;
                __instance.shipDoorAudioSource.Play();
                yield return new WaitForSeconds(4f);
                __instance.firingPlayersCutsceneRunning = false;
                // Forcing the ship phase and reviving everyone clears the firing-cutscene state
                // before the ship moves.
                __instance.inShipPhase = true;
                __instance.AllPlayersHaveRevivedClientRpc();
                // Restores one day so play continues past the missed deadline.
                if (TimeOfDay.Instance.daysUntilDeadline <= 0){
                    TimeOfDay.Instance.daysUntilDeadline = 1;
                }
                // Credits are zeroed first, so the ChangeLevelClientRpc calls below pass 0 as the
                // credit total.
                UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits = 0;
                System.Random rng = new System.Random();
                // Next(3) returns 0, 1 or 2, which picks level 6, 7 or 9.
                int Moonrand = rng.Next(3);
                __instance.travellingToNewLevel = true;

                if (Moonrand == 0){
                    __instance.ChangeLevelClientRpc(6, UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits);
                }else if (Moonrand == 1){
                    __instance.ChangeLevelClientRpc(7, UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits);
                }
                else if (Moonrand == 2){
                    __instance.ChangeLevelClientRpc(9, UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits);
                }
                else{
                    __instance.ChangeLevelClientRpc(12, UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits);
                }
                // Waits 3 seconds plus currentLevel's arrival time, then stops the alarm and turns
                // the lights back on.
                yield return new WaitForSeconds(3f + __instance.currentLevel.timeToArrive);
                __instance.shipAnimatorObject.GetComponent<Animator>().SetBool("AlarmRinging", false);
                __instance.shipRoomLights.SetShipLightsOnLocalClientOnly(true);
                __instance.shipDoorAudioSource.loop = false;
                __instance.shipDoorAudioSource.Stop();
            }
            else if (RunningLife == true && DidGiveLife == false)
            {
                // Second interception while the lifeline runs: the same alarm and revival, then a
                // move to level 3 with companyBuyingRate set to 1.1, and both stages are marked
                // done.
                __instance.shipAnimatorObject.GetComponent<Animator>().SetBool("AlarmRinging", true);
                __instance.shipRoomLights.SetShipLightsOnLocalClientOnly(false);
                __instance.shipDoorAudioSource.clip = __instance.alarmSFX;
                __instance.shipDoorAudioSource.loop = true;
                __instance.shipDoorAudioSource.Play();
                yield return new WaitForSeconds(4f);
                __instance.firingPlayersCutsceneRunning = false;
                __instance.inShipPhase = true;
                __instance.AllPlayersHaveRevivedClientRpc();
                if (TimeOfDay.Instance.daysUntilDeadline <= 0)
                {
                    TimeOfDay.Instance.daysUntilDeadline = 1;
                }
                __instance.travellingToNewLevel = true;
                __instance.ChangeLevelClientRpc(3, UnityEngine.Object.FindObjectOfType<Terminal>().groupCredits);
                __instance.companyBuyingRate = 1.1f;
                yield return new WaitForSeconds(3f + __instance.currentLevel.timeToArrive);
                __instance.shipAnimatorObject.GetComponent<Animator>().SetBool("AlarmRinging", false);
                __instance.shipRoomLights.SetShipLightsOnLocalClientOnly(true);
                __instance.shipDoorAudioSource.loop = false;
                __instance.shipDoorAudioSource.Stop();
                WentToCompany = true;
                // Now that DidGiveLife is set, the next firing RPC runs normally.
                DidGiveLife = true;
            }
        }

        [HarmonyPatch("EndOfGame")]
        [HarmonyPrefix]
        [ClientRpc]

        public static void CleanUp()
        {
            // Acts only after the company trip. It clears the running flags but keeps DidGiveLife
            // true so the lifeline is not offered again, and it raises a spent deadline back to
            // one day.
            if (RunningLife == true && WentToCompany == true)
            {
                SCPBase.mls.LogWarning($"CLEANING UP!!!");
                RunningLife = false;
                WentToCompany = false;
                DidGiveLife = true;
                if (TimeOfDay.Instance.daysUntilDeadline <= 0)
                {
                    TimeOfDay.Instance.daysUntilDeadline = 1;
                }
            }
        }

        /// <summary>
        /// Postfix on the class-level target StartOfRound.Awake, so each new round object starts
        /// with all three flags cleared.
        /// </summary>
        [HarmonyPostfix]
        public static void ResetLife()
        {
            DidGiveLife = false;
            RunningLife = false;
            WentToCompany = false;
        }
    }
}
