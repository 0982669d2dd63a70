/*
 * Moves the player from the running level into a randomly chosen secret room and back, each as a
 * coroutine run on BCoroutine.Instance behind a screen fade. Entering stores the player's
 * position, parent and side, the camera position and the camera's creep and follow flags in static
 * fields. It then hides the level's render data, loads and places a room prefab at the map's
 * position and drops the player into it. Exiting reads those same fields to restore the level,
 * player and camera before destroying the room, so it depends on an earlier entry. InSecretRoom
 * blocks a second entry and gates exit; WorkingOnSecretRoom is set at the start of each transition
 * and cleared at its end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SecretRoomManager
{
    public enum SecretRoomType
    {
        Coins,
        Gear,
        Heal,
        Earn,
        Perk
    }

    /// <summary>
    /// InSecretRoom is set as soon as entry is requested and cleared only at the end of the exit
    /// coroutine. SeenGearThisRun limits gear rooms to one per run, and nothing in this class
    /// resets it.
    /// </summary>
    public static bool InSecretRoom = false, WorkingOnSecretRoom = false, SeenGearThisRun = false;

    // =================================================================================================================
    // references

    private static tk2dTileMap mapHandle;
    /// <summary>
    /// The instantiated room, destroyed on exit.
    /// </summary>
    private static GameObject secretRoomHandle;
    private static Transform playerParent;
    /// <summary>
    /// The positions, parent, side and camera flags stored here on entry are restored on exit.
    /// </summary>
    private static Vector3 playerPosition, cameraPosition;
    /// <summary>
    /// Holds +1 when the door was right of the camera and -1 otherwise; exit uses it to offset and
    /// turn the player.
    /// </summary>
    private static int facingDirection;
    private static bool oldDoCreep, oldDoFollow;

    // =================================================================================================================
    // const variables

    private const float fadeTime = 0.5f;

    /// <summary>
    /// Does nothing while already in a room or while the player is dead, so repeated triggers start
    /// only one transition.
    /// </summary>
    public static void EnterSecretRoom(Vector3 _playerPos, SecretRoomType? _override = null)
    {
        if (InSecretRoom || PlayerManager.PlayerHandle.IsDead)
        {
            return;
        }

        InSecretRoom = true;
        playerPosition = _playerPos;

        // The door's side is judged against the camera centre. For example, a door at x 12 with
        // the camera at x 8 gives true, so the room's rightmost column is opened and the player
        // starts at column 2.
        bool fromWorldRight = _playerPos.x > Camera.main.transform.position.x;

        BCoroutine.Instance.StartCoroutine(waitForEnterSecretRoomTransition(fromWorldRight, _override));
    }

    private static IEnumerator waitForEnterSecretRoomTransition(bool _fromWorldRight, SecretRoomType? _override)
    {
        WorkingOnSecretRoom = true;

        BCameraCreepAndFollow cam = Object.FindObjectOfType<BCameraCreepAndFollow>();
        BPlayerAgent player = Object.FindObjectOfType<BPlayerAgent>();
        BDirectionFace dirFacer = player.GetComponent<BDirectionFace>();

        mapHandle = Object.FindObjectOfType<tk2dTileMap>();
        cameraPosition = cam.transform.position;
        playerParent = player.transform.parent;
        // Toward the door, whichever way the player faces: the exit steps back from it.
        facingDirection = _fromWorldRight ? 1 : -1;
        // Stored so the exit transition can put the camera back as it was.
        oldDoCreep = cam.DoCreep;
        oldDoFollow = cam.DoFollow;

        // set up listener so we can free references no matter what
        SceneManager.activeSceneChanged += freeReferences;

        // The player is frozen and the land sound muted before waiting, so nothing plays or moves
        // during the swap.
        BCharacterMove.FreezeCharacterMove(true, true);
        BCharacterMove.SetCanPlayLandSound(false);

        cam.SetCreep(false);

        BGroundedState gnd = PlayerManager.PlayerHandle.GetComponent<BGroundedState>();
        // wait for player to be grounded
        while (!gnd.IsGround)
        {
            // Ends the transition early if the player is gone or dead while still airborne.
            if (PlayerManager.PlayerHandle == null || PlayerManager.PlayerHandle.IsDead)
            {
                yield break;
            }
            yield return null;
        }

        // start fade to black
        BScreenFade.StartFadeToBlack(fadeTime);
        yield return new WaitForSeconds(fadeTime);

        // Checked again because the player can die during the fade.
        if (PlayerManager.PlayerHandle == null || PlayerManager.PlayerHandle.IsDead)
        {
            yield break;
        }

        // set environment lines so that when they are turned back they are updated correctly
        BLevelGenerator.StoreLinesForSecret();
        BEnvironmentSwitcher.SwitchToSecretBG(true);

        // turn off generation data
        mapHandle.renderData.SetActive(false);

        // stop camera movement
        cam.FreezeCamMovement(false);
        cam.SetCreep(false);
        // The camera is disabled so it does not chase the teleported player; it is re-enabled only
        // after the player lands inside the room.
        cam.enabled = false;

        // choose type
        SecretRoomType type = SecretRoomType.Coins;
        // Once every gear is unlocked, the table without gear weights is used.
        Dictionary<SecretRoomType, float> source = PlayerManager.AllGearsUnlocked() ? 
        DesignValues.LevelGenerator.SecretRoomTypeNoGearWeight : DesignValues.LevelGenerator.SecretRoomTypeWeight;

        // A copy is made so the Remove calls below leave the design tables intact.
        var weights = new Dictionary<SecretRoomType, float>(source);

        // turn off some things that wont work at this time
        if (PlayerManager.GetNumberOfUnusedPerks(true) == 0)
        {
            // no avalible perks
            weights.Remove(SecretRoomType.Perk);
        }
        // A heal room is pointless at full health, just as a perk room is with no unused perks.
        if (PlayerManager.PlayerHandle.Health == PlayerManager.PlayerHandle.MaxHealth)
        {
            // disble heal room call if we are at max health
            weights.Remove(SecretRoomType.Heal);
        }

        type = Utilities.GetWeightedRandomItem(weights);
        // A second gear pick in the same run falls back to a coins room.
        if (type == SecretRoomType.Gear)
        {
            if (!SeenGearThisRun)
            {
                SeenGearThisRun = true;
            }
            else
            {
                type = SecretRoomType.Coins;
            }
        }

        string ext = type.ToString();

        // Station rooms need a connection. Without one they become coins rooms; with one, all
        // three load the shared "Station" prefab and get their kind set after instantiation.
        if (type == SecretRoomType.Earn ||
            type == SecretRoomType.Heal ||
            type == SecretRoomType.Perk)
        {
            // The load below uses whatever type and name the callback has set by the time this
            // check finishes.
            yield return BCoroutine.Instance.StartCoroutine(BInternetConnection.IsInternetAvailable((hasInteret) =>
            {
                if (!hasInteret)
                {
                    type = SecretRoomType.Coins;
                    ext = type.ToString();
                }
                else
                {
                    ext = "Station";
                }
            }));
        }

        if (type == SecretRoomType.Coins)
        {
            // Random.Range with integers excludes the top value, so this appends 1 to 3. For
            // example, "Coins2" loads "Prefabs/Chunks/Secret/secret_Coins2".
            ext += Random.Range(1, 4).ToString();
        }

        // load prefab
        ResourceRequest loadResource = Resources.LoadAsync(string.Format("{0}secret_{1}", "Prefabs/Chunks/Secret/", ext));
        yield return loadResource;

        GameObject prefab = (GameObject) loadResource.asset;

        // instantiate prefab
        Vector3 mapPosition = mapHandle.transform.position;
        int startPos = _fromWorldRight ? 2 : 14;
        // The room sits at the map's own position and replaces it visually, since the level's
        // render data was hidden above.
        secretRoomHandle = Object.Instantiate(prefab, mapPosition, Quaternion.identity);

        if (type == SecretRoomType.Earn ||
            type == SecretRoomType.Heal ||
            type == SecretRoomType.Perk)
        {
            // make station type this one
            BStation b = Object.FindObjectOfType<BStation>();
            // FindObjectOfType returns the first BStation in the scene, which here is taken as the
            // one in the new room.
            switch (type)
            {
                case SecretRoomType.Earn:
                    b.SetType(BStation.StationType.Earn);
                    break;
                case SecretRoomType.Heal:
                    b.SetType(BStation.StationType.Heal);
                    break;
                case SecretRoomType.Perk:
                    b.SetType(BStation.StationType.Perk);
                    break;
            }
        }

        // turn off boundary transporter wall
        tk2dTileMap secretTKMap = secretRoomHandle.GetComponent<tk2dTileMap>();
        // The opened column is the last one when entering from the right and column 0 otherwise;
        // for a room 17 tiles wide that is 16 or 0.
        int xToRemove = _fromWorldRight ? secretTKMap.width - 1 : 0;
        // Single throws unless exactly one transporter lies in that column.
        tk2dTileMap.TilemapPrefabInstance transporter = secretTKMap.TilePrefabsList.Single(item => item.x == xToRemove && item.instance.name.Contains("Transporter"));
        Object.Destroy(transporter.instance);
        // replace boundary tiles
        secretTKMap.SetTile(xToRemove, transporter.y - 1, Generator.MAIN_LAYER, 2);
        // The three tiles centred on the transporter's row get tile 2 on the main layer. The map
        // is then rebuilt before environment lines are generated from it.
        secretTKMap.SetTile(xToRemove, transporter.y, Generator.MAIN_LAYER, 2);
        secretTKMap.SetTile(xToRemove, transporter.y + 1, Generator.MAIN_LAYER, 2);
        secretTKMap.ForceBuild();
        BLevelGenerator.CreateEnvironmentLines(secretTKMap);

        // flip secret room transporter
        Generator.FlipSecretRoomTransporter(secretTKMap);

        // desable arrows
        BSecretRoomArrow[] arrows = Object.FindObjectsOfType<BSecretRoomArrow>();
        foreach (BSecretRoomArrow arrow in arrows)
        {
            arrow.gameObject.SetActive(false);
        }

        // move player into secret room
        player.transform.SetParent(null);
        // The player lands at column startPos, (height - 12) tiles up from the map origin. For
        // example, startPos 2, tile size 1 and height 20 give map position + (2, 8).
        player.transform.position = mapPosition + (Vector3.right * startPos * secretTKMap.data.tileSize.x) + Vector3.up * (secretTKMap.height - 12) * secretTKMap.data.tileSize.y;

        // face in the right direction
        if (_fromWorldRight)
        {
            dirFacer.SetFaceRight();
        }
        else
        {
            dirFacer.SetFaceLeft();
        }

        // wait until player leaves ground
        while (gnd.IsGround)
        {
            // Waits for the teleported player to leave the ground and then land, so the camera is
            // re-enabled only once they stand in the room.
            yield return null;
        }
        // wait for player to land again
        while (!gnd.IsGround)
        {
            yield return null;
        }

        cam.enabled = true;
        cam.KeepCameraDistanceFromPlayer(1);

        // turn off invulnerability
        if (!BPlayerAgent.InFinalBurn && !BComboMeter.InCombo)
        {
            // Invulnerability is kept while the final burn or a combo is active.
            PlayerManager.PlayerHandle.StopInvulnerable();
        }

        // clean up memory
        System.GC.Collect();

        BScreenFade.StartFadeToClear(fadeTime);
        yield return new WaitForSeconds(fadeTime);

        // play sound
        BAudioManager.Instance.CreateAndPlayAudio(BPartyDashAudio.Instance.SecretRoomSound);

        BCharacterMove.FreezeCharacterMove(false, false);
        BCharacterMove.SetCanPlayLandSound(true);
        // The entry transition is complete only after the fade has cleared and control has been
        // returned.
        WorkingOnSecretRoom = false;
    }

    /// <summary>
    /// Only starts if a room was entered; the exit coroutine relies on the fields stored during
    /// entry.
    /// </summary>
    public static void ExitSecretRoom()
    {
        if (!InSecretRoom)
        {
            return;
        }

        BCoroutine.Instance.StartCoroutine(waitForExitSecretRoomTransition());
    }

    private static IEnumerator waitForExitSecretRoomTransition()
    {
        WorkingOnSecretRoom = true;

        BCameraCreepAndFollow cam = Object.FindObjectOfType<BCameraCreepAndFollow>();

        BPlayerAgent player = Object.FindObjectOfType<BPlayerAgent>();
        BDirectionFace dirFacer = player.GetComponent<BDirectionFace>();

        BCharacterMove.FreezeCharacterMove(true, true);
        BCharacterMove.SetCanPlayLandSound(false);

        // start fade to black
        BScreenFade.StartFadeToBlack(fadeTime);

        // wait for fade to finish
        yield return new WaitForSeconds(fadeTime);

        // renable the environment lines
        BLevelGenerator.ResetLinesForSecret();
        BEnvironmentSwitcher.SwitchToSecretBG(false);

        // turn on generation data
        mapHandle.renderData.SetActive(true);

        // move player to original position
        player.transform.position = playerPosition + 1.5f * Vector3.left * facingDirection;
        // Passing true keeps the world position just set while reattaching the player to the
        // stored parent.
        player.transform.SetParent(playerParent, true);

        // move camera to original position
        cam.transform.position = cameraPosition;

        // face away from the door
        if (facingDirection == -1)
        {
            // The player is turned away from the door they came through.
            dirFacer.SetFaceRight();
        }
        else
        {
            dirFacer.SetFaceLeft();
        }

        // destroy the secret room
        Object.Destroy(secretRoomHandle);

        // The transporter nearest the restored player position is taken as the one used; First
        // throws if none exist.
        BSecretRoomTransporter transporter = Object.FindObjectsOfType<BSecretRoomTransporter>().OrderBy(t => Vector3.Distance(t.transform.position, player.transform.position)).First();
        transporter.OnExitSecretRoom();

        // clean up some memory
        System.GC.Collect();

        // fade back in
        BScreenFade.StartFadeToClear(fadeTime);

        // turn off invulnerability
        if (!BPlayerAgent.InFinalBurn && !BComboMeter.InCombo)
        {
            // As on entry, invulnerability is left alone during the final burn or a combo.
            PlayerManager.PlayerHandle.MakePlayerInvulnerableTimed(false);
        }

        yield return new WaitForSeconds(fadeTime);

        // make player be able to move

        BCharacterMove.FreezeCharacterMove(false, false);
        BCharacterMove.SetCanPlayLandSound(true);

        // unfreeze camera movement
        cam.FreezeCamMovement(!oldDoFollow);
        cam.SetCreep(oldDoCreep);

        // Cleared only after the restore, so a new entry cannot start midway through the exit.
        InSecretRoom = false;
        // no more need
        SceneManager.activeSceneChanged -= freeReferences;
        // The handler is removed before the references are cleared, since this exit no longer
        // needs the scene-change cleanup.
        freeReferences();
        WorkingOnSecretRoom = false;
    }

    /// <summary>
    /// Drops references to scene objects so a destroyed room, map or parent is not held.
    /// </summary>
    private static void freeReferences()
    {
        mapHandle = null;
        secretRoomHandle = null;
        playerParent = null;
    }

    /// <summary>
    /// Runs on an active scene change during or after a room visit; it clears the references and
    /// unsubscribes itself so it fires once per entry.
    /// </summary>
    private static void freeReferences(Scene _a, Scene _b)
    {
        freeReferences();
        SceneManager.activeSceneChanged -= freeReferences;
    }
}
