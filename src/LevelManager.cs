/*
 * Loads the active scene's grid level from a text resource over a coroutine, indexes its points by
 * position, links each point to its neighbours and then raises OnDone. It also keeps a single
 * shared instance and files actionables under each ID bit set in their masks. EnableActionable
 * then uses both lookups, switching on or off the grid points an actionable owns depending on
 * whether it activates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity adds a NavManager automatically when this component is added to a GameObject.
/// </summary>
[RequireComponent(typeof(NavManager))]
public class LevelManager : MonoBehaviour {
    
    [HideInInspector]
    public string FileLoaded = string.Empty;
    
    [HideInInspector]
    public List<GridPoint> LevelPoints;

    [HideInInspector] 
    public Dictionary<Vector3, GridPoint> LevelDictionary { get; set; }
    /// <summary>
    /// Keyed by single-bit IDs; an actionable is listed under every bit its IdMask has set.
    /// </summary>
    public Dictionary<ActionableBehavior.ID, List<ActionableBehavior>> ActionableBehaviorDictionary;

    public Text DebugText;

    public static LevelManager INSTANCE;
    
    public delegate void LoadingDone();
    public static event LoadingDone OnDone;

    private bool _loadingLevel = false;
    
    private void Start() {
        if (ActionableBehaviorDictionary == null) {
            ActionableBehaviorDictionary = new Dictionary<ActionableBehavior.ID, List<ActionableBehavior>>();
        }

        // Only the duplicate component is destroyed, not its GameObject, so the first instance
        // stays in INSTANCE.
        if (INSTANCE != null) {
            Destroy(this);
        }
        else {
            INSTANCE = this;
        }
    }

    IEnumerator LoadLevelCR() {
        yield return new WaitForSeconds(0.5f);

        var path = "Levels/" +SceneManager.GetActiveScene().name;
        // Expects a TextAsset under a Resources "Levels" folder named exactly like the active
        // scene.
        var textAsset = (TextAsset)Resources.Load(path);
        LevelPoints = new LevelContainerRuntime().LoadCustom(textAsset.text);

        LevelDictionary = new Dictionary<Vector3, GridPoint>();
        float time = Time.time;

        foreach (var point in LevelPoints ) {
           
                // When two points share a position, the first one loaded is kept and later ones
                // are skipped.
                if (!LevelDictionary.ContainsKey(point.Position))
                {
                    LevelDictionary.Add(point.Position, point);
                }
                
                if (Time.time > time + 0.016f) {
                    yield return new WaitForEndOfFrame();
                }
        }
        
        // Runs only after the dictionary is complete, because neighbour positions are resolved
        // through it.
        BuildNeighbourLists();
        
        if (OnDone != null) OnDone();

    }

    /// <summary>
    /// The flag is never cleared here, so each component starts the load coroutine at most once.
    /// </summary>
    public void LoadLevel() {
        if (!_loadingLevel) {
            _loadingLevel = true;
            StartCoroutine(LoadLevelCR());
        }
    }
    
 
    void BuildNeighbourLists() {
        foreach (var gridpoint in LevelPoints) {
            gridpoint.NeighbourList = new List<GridPoint>();
            foreach (var neighbourPos in gridpoint.NeighbourPosList)
            {
                // Neighbour positions with no loaded point are dropped, so a point's NeighbourList
                // can be shorter than its NeighbourPosList.
                if (LevelDictionary.ContainsKey(neighbourPos)) {
                    gridpoint.NeighbourList.Add(LevelDictionary[neighbourPos]);
                }
            }
        }
    }
    
    public void AddActionableToDico(ActionableBehavior actionable) {

        // The null check keeps this usable whether or not Start has already run.
        if (ActionableBehaviorDictionary == null) {
            ActionableBehaviorDictionary = new Dictionary<ActionableBehavior.ID, List<ActionableBehavior>>();
        }

        List<ActionableBehavior> actionableList = new List<ActionableBehavior>();
        actionableList.Add(actionable);

        //Extract Masks from IDMAsk 
        ActionableBehavior.ID[] ids = (ActionableBehavior.ID[])Enum.GetValues(typeof(ActionableBehavior.ID));
        int idCount = ids.Length;

        // Takes the second-to-last enum value, subtracts one and shifts left; if that value is 8,
        // this gives 7, then 14, so the loop visits bits 1, 2, 4 and 8.
        int id = (int)ids[idCount - 2] - 1;

        //Nullterm ist nicht gefragt
        id = id << 1;

        for (int id2 = 1; id2 <= id; id2 <<= 1) {

            if (id2 == 0) {
                // Ist 0 nicht gefragt
                break;

            }

            //Prüfe ob Bit ID auf 1 ist 
            if (((int)actionable.IdMask & id2) > 0)
            {
                //Wenn Bit 1 ist, dann füge Dictionary an ID an

                if (!ActionableBehaviorDictionary.ContainsKey((ActionableBehavior.ID)id2))
                {
                    // The first actionable for an ID gets a fresh list copied from the one-element
                    // list.
                    ActionableBehaviorDictionary.Add((ActionableBehavior.ID)id2, new List<ActionableBehavior>(actionableList));
                }
                else
                {
                    ActionableBehaviorDictionary[(ActionableBehavior.ID)id2].Add(actionable);

                }


            }


        }





    }

    public void EnableActionable(ActionableBehavior.ID id, ActionableBehavior.ActionableType type) {

        // Indexing throws KeyNotFoundException if no actionable was registered under this ID bit.
        List<ActionableBehavior> actionableBehaviors =
            ActionableBehaviorDictionary[id].Where(obj => obj.Type == type).ToList();

        foreach (var actionable in actionableBehaviors)
        {
            //Check if any other Actionable with different DesiredStates needs to be further activated
            bool tryToActivate = actionable.TryToActivate();
            // The help steps are refreshed only when activation succeeds; grid points are updated
            // either way.
            if (tryToActivate) {
                GameController.INSTANCE.RefreshHelpSteps(id, tryToActivate);
            }
            
            
            Helper.Print(tryToActivate.ToString(), DebugTag.ACTIONABLE);
            Helper.Print(actionable.ChildGridpoints.Count.ToString(), DebugTag.ACTIONABLE);

            foreach (var pos in actionable.ChildGridpoints)
            {
                // The owned points follow the activation result, and every position must exist in
                // LevelDictionary.
                LevelDictionary[pos].Enabled = tryToActivate;
            }
        }
    }

 

}
