using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the path from one point to another point
/// </summary>
[RequireComponent(typeof(LevelManager))]
public class NavManager : MonoBehaviour
{
    /// <summary>
    /// Reference to the Level Manager. Holds the level point system
    /// </summary>
    [HideInInspector]
    public LevelManager LevelManager;

    public static NavManager INSTANCE;

    /// <summary>
    /// Sets the Singleton and Level Manager
    /// </summary>
    void Start()
    {
        LevelManager = GetComponent<LevelManager>();
        LevelManager.LoadLevel();

        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Navigates to the target position provided.
    /// </summary>
    /// <param name="currentPosition">The current position of the agent</param>
    /// <param name="targetPosition">The target position to be traversed to</param>
    /// <param name="snap">Whether to snap the taret position to the nearest .5 decimal or not (should be false when call is being made from the function itself.)</param>
    /// <returns>The stack containing the Points that needs to be traversed to. DOESN'T contains itself.</returns>
    public Stack<GridPoint> NavigateToPoint(Vector3 currentPosition, Vector3 targetPosition, bool snap = true)
    {
        if (snap)
        {
            targetPosition = Helper.RoundToHalf(targetPosition);
        }

        Stack<GridPoint> path = new Stack<GridPoint>();

        if (LevelManager.LevelDictionary.ContainsKey(currentPosition) && LevelManager.LevelDictionary.ContainsKey(targetPosition))
        {
            //Start and End point

            GridPoint startGridPoint = LevelManager.LevelDictionary[currentPosition];

            GridPoint targetGridPoint = LevelManager.LevelDictionary[targetPosition];

            if (startGridPoint.Position == targetGridPoint.Position && targetGridPoint.PointType == GridPoint.PointTypeName.trigger)
            {
                path.Push(targetGridPoint);
                return path;
            }

            if (targetGridPoint.Enabled == false)
            {
                print("[Movement] Target Point is disabled");
                return path;
            }

            //A* Implementation Start
            List<GridPoint> closedList = new List<GridPoint>();
            List<GridPoint> openList = new List<GridPoint> { startGridPoint };

            GridPoint gp = startGridPoint;

            //Start does not have a parent point
            startGridPoint.ParentNode = null;

            //Start has no values
            startGridPoint.GScore = 0;
            startGridPoint.HScore = 0;

            //Max iteration of 250. After this it's safe to assume that it's in a loop
            int i = 0;
            for (; i < 250; i++)
            {
                //Pick the point with the lowest FScore.
                gp = openList.Where(item => item.FScore == openList.Min(block => block.FScore)).FirstOrDefault();

                openList.Remove(gp);
                closedList.Add(gp);

                if (gp == null || gp.NeighbourPosList == null)
                    return path;

                if (gp.Position == targetGridPoint.Position)
                    break;

                //Loops through the neighbours of the current point.
                foreach (GridPoint neighbour in gp.NeighbourList)
                {
                    //If already traversed once, skip this point
                    if (closedList.Contains(neighbour))
                        continue;

                    if (!openList.Contains(neighbour) && neighbour.Enabled)
                    {
                        GridPoint gridPoint = neighbour;

                        gridPoint.HScore = CalculateHScore(neighbour.Position, targetGridPoint.Position);
                        gridPoint.GScore = gp.GScore + Vector3.Distance(gp.Position, neighbour.Position);

                        gridPoint.ParentNode = gp;

                        gridPoint.PointType = neighbour.PointType;

                        openList.Add(gridPoint);
                    }
                    else if (openList.Contains(neighbour) && gp.GScore + Vector3.Distance(gp.Position, neighbour.Position) < neighbour.GScore)
                    {
                        // A shorter route to a point already in the open list takes its place.
                        neighbour.GScore = gp.GScore + Vector3.Distance(gp.Position, neighbour.Position);
                        neighbour.ParentNode = gp;
                    }
                }
            }

            if (i == 250)
            {
                Debug.LogWarning("[Movement] Didn't find a route ", this);
                return path;
            }

            //Add the target position and the rest of the points (except the start) to the stack
            while (gp.ParentNode != null)
            {
                path.Push(gp);
                gp = gp.ParentNode;
            }
        }
        else
        {
            //Check if point was added to the dictionary, if not, do a search based on world position(x,z only) and BM < diff < BM+0.5/-0.5
            if (!LevelManager.LevelDictionary.ContainsKey(currentPosition))
            {
                List<Vector3> checkPositions = LevelManager.LevelDictionary.Keys.Where(obj => obj.x == currentPosition.x && obj.z == currentPosition.z && Mathf.Abs(obj.y - currentPosition.y) < 0.5).ToList();

                if (checkPositions.Count == 1)
                {
                    return NavigateToPoint(checkPositions[0], targetPosition, false);
                }

                Debug.LogError("[Movement] Start doesn't exist", this);
                Debug.LogWarning("[Movement] Start : " + currentPosition.ToString(), this);
            }

            if (!LevelManager.LevelDictionary.ContainsKey(targetPosition))
            {
                List<Vector3> checkPositions = LevelManager.LevelDictionary.Keys.Where(obj => obj.x == targetPosition.x && obj.z == targetPosition.z && Mathf.Abs(obj.y - targetPosition.y) < 0.5).ToList();

                if (checkPositions.Count == 1)
                {
                    return NavigateToPoint(currentPosition, checkPositions[0], false);
                }

                Debug.LogWarning("[Movement] End doesn't exist", this);
                Debug.LogWarning("[Movement]   End : " + targetPosition.ToString(), this);
            }
        }

        return path;
    }

	public GridPoint GetLastPointInDirection(Vector3 position, Vector3 direction)
	{
		Vector3 prevPos = position;
		while (LevelManager.LevelDictionary.ContainsKey(prevPos + direction))
		{
			prevPos = LevelManager.LevelDictionary[prevPos + direction].Position;
			if (LevelManager.LevelDictionary[prevPos].PointType != GridPoint.PointTypeName.walkable &&
			    LevelManager.LevelDictionary[prevPos].PointType != GridPoint.PointTypeName.stairs &&
			    LevelManager.LevelDictionary[prevPos].PointType != GridPoint.PointTypeName.trigger)
			{
				break;
			}
		}

		return LevelManager.LevelDictionary[prevPos];
	}

    /// <summary>
    /// Gets a walkable grid point or stair close to the given point. 
    /// </summary>
    /// <param name="position">The position to find a neighbour</param>
    /// <param name="wordlPos">Should it send back the World position or the local position</param>
    /// <returns>Position of the gridpoint (either LP or WP depending on the bool)</returns>
    public Vector3 GetWalkableNeighbour(Vector3 position, bool wordlPos = false)
    {
        Vector3 positionBelow = new Vector3(position.x, position.y - 0.5f, position.z);
        List<Vector3> checkPositions = LevelManager.INSTANCE.LevelDictionary.Keys.Where(obj => obj.x == position.x && obj.z == position.z && Mathf.Abs(obj.y - position.y) < 0.5).ToList();

        if (!LevelManager.LevelDictionary.ContainsKey(position) && LevelManager.LevelDictionary.ContainsKey(positionBelow))
        {
            position = positionBelow;
        }
        else if (checkPositions.Count == 1 && LevelManager.LevelDictionary.ContainsKey(checkPositions[0]))
        {
            position = checkPositions[0];
        }

        foreach (GridPoint gridPoint in LevelManager.LevelDictionary.TryGetValue(position, out GridPoint point) ? point.NeighbourList : new List<GridPoint>())
        {
            if (gridPoint.PointType == GridPoint.PointTypeName.walkable || gridPoint.PointType == GridPoint.PointTypeName.stairs)
            {
                if (wordlPos)
                {
                    return gridPoint.Position + transform.position;
                }
                else
                {
                    return gridPoint.Position;
                }
            }
        }

        print("No gridpoint available");
        return wordlPos ? position + transform.position : position;
    }

    /// <summary>
    /// Gets the Position of a gridpoint relative to the world.
    /// </summary>
    /// <param name="gp">The gridpoint</param>
    /// <returns>World position of the gp position</returns>
    public Vector3 GetWorldGridPointPosition(GridPoint gp)
    {
        return gp.Position + transform.position;
    }

    /// <summary>
    /// Gets the Position of a gridpoint relative to the world.
    /// </summary>
    /// <param name="GPpos">The gridpoint Position</param>
    /// <returns>World position of the gp position</returns>
    public Vector3 GetWorldGridPointPosition(Vector3 GPpos)
    {
        return GPpos + transform.position;
    }

    /// <summary>
    /// Gets the Grid Point at that position.
    /// </summary>
    /// <param name="position">The position of the gridpoint</param>
    /// <returns>the gridpoint at that position or null if no gridpoint exists</returns>
    public GridPoint GetGridPoint(Vector3 position)
    {
        if (LevelManager.LevelDictionary.ContainsKey(position))
        {
            return LevelManager.LevelDictionary[position];
        }
        else
        {
            List<Vector3> checkPositions = LevelManager.LevelDictionary.Keys.Where(obj => obj.x == position.x && obj.z == position.z && Mathf.Abs(obj.y - position.y) < 0.5).ToList();

            if (checkPositions.Count == 1)
            {
                return LevelManager.LevelDictionary[checkPositions[0]];
            }

            Debug.LogWarning("[Movement] Search Failed for :" + position.ToString("F2"), this);
            return null;
        }
    }

    /// <summary>
    /// Function that calculates the HScore of gridpoint.
    /// </summary>
    /// <param name="currentPos">The current position</param>
    /// <param name="targetPos">The target position</param>
    /// <returns>The HScore</returns>
    private float CalculateHScore(Vector3 currentPos, Vector3 targetPos)
    {
        return Vector3.Distance(currentPos, targetPos);
    }
}
