/*
 * Fines the crew for selling scrap named as corpses, through a Harmony prefix on the deposit
 * desk's server-side sale. On the server it counts matching items on the counter, takes the charge
 * from the terminal's shared credits and shows a global alert. It then returns true so the
 * original sale still runs.
 */
using HarmonyLib;

namespace SCP_LethalOperation.Patches
{
    [HarmonyPatch(typeof(DepositItemsDesk))]
    internal class DepositPatch
    {
        [HarmonyPatch("SellItemsOnServer")]
        [HarmonyPrefix]
        public static bool CorpseTaxPatch(DepositItemsDesk __instance)
        {
            // Returning false on clients skips the original method there, so only the server
            // counts and charges.
            if (!__instance.IsServer)
            {
                return false;
            }
            else
            {
                int CorpseCount = 0;
                int TaxAmount = 0;
                for (int i = 0; i < __instance.itemsOnCounter.Count; i++)
                {
                    // An item counts if it is scrap and its upper-cased name contains either
                    // keyword anywhere, so letter case does not matter.
                    if ((__instance.itemsOnCounter[i].itemProperties.itemName.ToUpper().Contains("DEAD") || __instance.itemsOnCounter[i].itemProperties.itemName.ToUpper().Contains("CORPSE")) && __instance.itemsOnCounter[i].itemProperties.isScrap)
                    {
                        CorpseCount += 1;
                        TaxAmount += (int)((__instance.itemsOnCounter[i].scrapValue) * .35);
                    }
                }
                if (CorpseCount > 0)
                {
                    // Each corpse costs a flat 30 plus 35% of its value, truncated per item: two
                    // corpses worth 100 and 57 give 60 + 35 + 19 = 114.
                    int FinalCharge = (30 * CorpseCount) + TaxAmount;
                    HUDManager.Instance.globalNotificationText.text = "SCP: FOUNDATION ALERT\n" +
                        "FINED " + FinalCharge.ToString() + " CREDITS FOR CORPSES!";
                    HUDManager.Instance.globalNotificationAnimator.SetTrigger("TriggerNotif");
                    HUDManager.Instance.UIAudio.PlayOneShot(HUDManager.Instance.radiationWarningAudio, 1f);
                    Terminal terminal = UnityEngine.Object.FindObjectOfType<Terminal>();
                    terminal.groupCredits = terminal.groupCredits - FinalCharge;
                }
                return true;
            }
        }

    }
}
