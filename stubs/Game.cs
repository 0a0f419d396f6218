// Stand-in for Lethal Company's own classes (Assembly-CSharp), which can't be had here: the members the
// plugin reads, writes or patches, under the game's names and signatures, with plain bodies.
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public bool isInitScene;
    public AudioSource MenuAudio;
    public AudioClip menuMusic;

    public void Start()
    {
    }
}

public class TimeOfDay : NetworkBehaviour
{
    public static TimeOfDay Instance;
    public int daysUntilDeadline;

    private void Awake()
    {
        Instance = this;
    }
}

public class FootstepSurface
{
    public AudioClip[] clips;
}

public class SelectableLevel
{
    public int levelID;
    public float timeToArrive;
}

public class ShipLights : NetworkBehaviour
{
    public bool areLightsOn = true;

    public void SetShipLightsOnLocalClientOnly(bool setLightsOn)
    {
        areLightsOn = setLightsOn;
    }
}

public class StartOfRound : NetworkBehaviour
{
    public bool inShipPhase = true;
    public bool allPlayersDead;
    public bool firingPlayersCutsceneRunning;
    public bool travellingToNewLevel;
    public float companyBuyingRate = 0.3f;
    public FootstepSurface[] footstepSurfaces;
    public SelectableLevel[] levels;
    public SelectableLevel currentLevel;
    public AudioClip alarmSFX;
    public AudioClip firedVoiceSFX;
    public AudioClip zeroDaysLeftAlertSFX;
    public AudioClip shipIntroSpeechSFX;
    public AudioSource speakerAudioSource;
    public AudioSource shipDoorAudioSource;
    public GameObject shipAnimatorObject;
    public ShipLights shipRoomLights;

    private void Awake()
    {
    }

    public void Update()
    {
    }

    public IEnumerator firstDayAnimation()
    {
        yield return new WaitForSeconds(5.5f);
        speakerAudioSource.PlayOneShot(shipIntroSpeechSFX);
    }

    public void SetShipReadyToLand()
    {
        inShipPhase = true;
    }

    // The crew is fired: the cutscene runs and the fired voice plays.
    public void FirePlayersAfterDeadlineClientRpc(int[] endGameStats, bool abridgedVersion = false)
    {
        firingPlayersCutsceneRunning = true;
        speakerAudioSource.PlayOneShot(firedVoiceSFX);
    }

    public void AllPlayersHaveRevivedClientRpc()
    {
        allPlayersDead = false;
    }

    public void ChangeLevelClientRpc(int levelID, int newGroupCreditsAmount)
    {
        currentLevel = levels[levelID];
        Object.FindObjectOfType<Terminal>().groupCredits = newGroupCreditsAmount;
    }

    public IEnumerator EndOfGame(int bodiesInsured = 0, int connectedPlayersOnServer = 0, int scrapCollected = 0)
    {
        yield break;
    }
}

public class TerminalNode : ScriptableObject
{
    public string displayText;
    public string terminalEvent;
    public int buyRerouteToMoon = -1;
}

public class Terminal : NetworkBehaviour
{
    public int groupCredits;
    public TerminalNode currentNode;

    public void LoadNewNode(TerminalNode node)
    {
        currentNode = node;
    }

    public void LoadNewNodeIfAffordable(TerminalNode node)
    {
        // Loads the node with no credit check, unlike the game, which first checks the group's
        // credits against the purchase before loading it.
        LoadNewNode(node);
    }

    /// <summary>
    /// The body is empty here, so no terminal sound plays for any clip index, unlike the game,
    /// which plays the clip.
    /// </summary>
    public void PlayTerminalAudioServerRpc(int clipIndex)
    {
    }
}

public class Item
{
    public string itemName;
    public bool isScrap;
}

public class GrabbableObject : NetworkBehaviour
{
    public Item itemProperties;
    public int scrapValue;
}

// Sells the scrap on the counter for the group's credits, at its value; other items stay on it.
public class DepositItemsDesk : NetworkBehaviour
{
    public List<GrabbableObject> itemsOnCounter = new List<GrabbableObject>();

    public void SellItemsOnServer()
    {
        Terminal terminal = Object.FindObjectOfType<Terminal>();
        foreach (GrabbableObject item in itemsOnCounter.FindAll(item => item.itemProperties.isScrap))
        {
            // Adds the full scrap value and never reads companyBuyingRate, unlike the game, where
            // a sale pays the scrap value scaled by that rate.
            terminal.groupCredits += item.scrapValue;
            itemsOnCounter.Remove(item);
        }
    }
}

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance;
    public TextMeshProUGUI globalNotificationText;
    public Animator globalNotificationAnimator;
    public AudioSource UIAudio;
    public AudioClip radiationWarningAudio;

    private void Awake()
    {
        Instance = this;
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
    }
}
