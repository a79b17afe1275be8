/*
 * HelpStep holds one tutorial help step's data: its order, position, target and help IDs, and
 * state flags. HelpSteps keeps an ordered list of these steps in a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// The purpose of it is to store data in a scriptable object
/// and keep track of it between scenes
/// </summary>




[System.Serializable]
public class HelpStep
{
    public string Name; 
    public int Step;
    public Vector3 Position;
    public ActionableBehavior.ID Id;
    public bool Enabled;
    public bool SendHelp;
    public ActionableBehavior.ID HelpID;
    public bool Complete;
}

[System.Serializable]
public class HelpSteps : ScriptableObject
{
    public List<HelpStep> Steps;
}
