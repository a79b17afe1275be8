/*
 * Parses a level's XML text into a flat list of grid points with their neighbour coordinates.
 * LoadCustom walks one node per point and reads its point type, position and enabled flag. It then
 * picks the GridPoint subclass named on the node and fills that subclass's extra fields from the
 * third child node. Neighbours come from the third child, or from the fourth for movement points,
 * and are attached to the point just added. Loading actionables is not supported and throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("Level")]
public class LevelContainerRuntime
{
    private const int SpecialPropertyIndex = 2; // Index du point trigger/teleport/movement/... dans le XML

    public List<ActionableBehavior> Actionables;

    public LevelContainerRuntime() { }

    /// <summary>
    /// ScriptableObject instances must come from CreateInstance rather than new; every point starts
    /// enabled, and callers overwrite Enabled where the XML says otherwise.
    /// </summary>
    private static T CreateGridPoint<T>(GridPoint.PointTypeName pointType, Vector3 position) where T : GridPoint, new()
    {
        T gp = ScriptableObject.CreateInstance<T>();
        gp.Position = position;
        gp.PointType = pointType;
        gp.Enabled = true;
        return gp;
    }

    public List<GridPoint> LoadCustom(string str, bool loadNeighbours = true)
    {
        Debug.Log("[Main-RUNTIME] ~~~~ LOAD ");

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(str);

        // Takes the children of the root's first child as the point list; each point node needs at
        // least a type child and a position child.
        XmlNodeList gridNodeList = doc.ChildNodes[0].ChildNodes[0].ChildNodes;

        List<GridPoint> gridList = new List<GridPoint>();

        int gridNodeListCount = gridNodeList.Count;
        for (int i = 0; i < gridNodeListCount; ++i)
        {
            XmlNodeList vList = gridNodeList[i].ChildNodes;

            GridPoint.PointTypeName pointType;
            // The first attribute of the first child is the point type name; an empty value falls
            // back to walkable, while an unknown name makes Enum.Parse throw.
            if (vList[0].Attributes[0].Value.Length > 0)
            {
                pointType = (GridPoint.PointTypeName)Enum.Parse(typeof(GridPoint.PointTypeName), vList[0].Attributes[0].Value);
            }
            else
            {
                pointType = GridPoint.PointTypeName.walkable;
            }

            // Position is read from the second child's first three attributes as x, y and z, so
            // attributes 1, 0 and 2 give (1, 0, 2).
            Vector3 position = new Vector3(float.Parse(vList[1].Attributes[0].Value.ToString(), CultureInfo.InvariantCulture),
                                           float.Parse(vList[1].Attributes[1].Value.ToString(), CultureInfo.InvariantCulture),
                                           float.Parse(vList[1].Attributes[2].Value.ToString(), CultureInfo.InvariantCulture));
            bool enabled;
            // When the type node has no second attribute, the special child is tried, and anything
            // that is not a boolean there, such as a trigger ID or a coordinate, or no special child
            // at all, leaves the point enabled.
            if (vList[0].Attributes.Count > 1)
            {
                //Assume that if the enabled attributes exist it will be at the right Flag position.
                enabled = bool.Parse(vList[0].Attributes[1].Value);
            }
            else if(vList.Count <= SpecialPropertyIndex || !bool.TryParse(vList[SpecialPropertyIndex].Attributes[0].Value, out enabled))
            {
                //If the index special is something else the gridpoint was created before an update so it's enable by default.
                enabled = true;
            }

            string gridPointTypeString = "GridPoint"; //Assume it's a simple gridpoint without special properties.
            // The point node's own first attribute names the subclass; a node without attributes
            // is a plain GridPoint.
            if (gridNodeList[i].Attributes.Count > 0)
            {
                //It's a derivated class from GridPoint.
                gridPointTypeString = gridNodeList[i].Attributes[0].Value;
            }

            if(gridPointTypeString == "GridLever")      //backward compatibility for when GridTrigger was GridLever
            {
                gridPointTypeString = "GridTrigger";
            }

            switch (gridPointTypeString)
            {
                case "GridPoint":
                    {
                        // A plain GridPoint keeps Enabled true from CreateGridPoint.
                        GridPoint gp = CreateGridPoint<GridPoint>(pointType, position);
                        gp.NeighbourPosList = new List<Vector3>();
                        gridList.Add(gp);
                        break;
                    }
                case "GridWalkable":
                    {
                        GridWalkable gw = CreateGridPoint<GridWalkable>(pointType, position);
                        gw.NeighbourPosList = new List<Vector3>();
                        gw.Enabled = enabled;
                        gridList.Add(gw);
                        break;
                    }
                case "GridTrigger":
                    {
                        // With three or more attributes on the type node, the mask is read from its
                        // third attribute, otherwise from the special child; Enum.Parse accepts a
                        // name, comma-joined names or a number, so "ID_1, ID_3" gives bits 1 and
                        // 3, value 10.
                        GridTrigger trigger = CreateGridPoint<GridTrigger>(pointType, position);

                        // Get ID mask
                        if (vList[0].Attributes.Count >= 3)
                        {
                            trigger.IdMask = (ActionableBehavior.ID)Enum.Parse(typeof(ActionableBehavior.ID), vList[0].Attributes[2].Value);
                        }
                        else
                        {
                            trigger.IdMask = (ActionableBehavior.ID)Enum.Parse(typeof(ActionableBehavior.ID), vList[SpecialPropertyIndex].Attributes[0].Value);
                        }
                        trigger.NeighbourPosList = new List<Vector3>();
                        trigger.Enabled = enabled;

                        gridList.Add(trigger);

                        break;
                    }
                case "GridMovement":
                    {
                        GridMovement gm = CreateGridPoint<GridMovement>(pointType, position);
                        // A movement point uses the special child for its linked position's three
                        // coordinates, which is why its neighbours sit in the fourth child.
                        Vector3 linkedPosition = new Vector3(float.Parse(vList[SpecialPropertyIndex].Attributes[0].Value.ToString(), CultureInfo.InvariantCulture),
                                                             float.Parse(vList[SpecialPropertyIndex].Attributes[1].Value.ToString(), CultureInfo.InvariantCulture),
                                                             float.Parse(vList[SpecialPropertyIndex].Attributes[2].Value.ToString(), CultureInfo.InvariantCulture));
                        gm.LinkedGridPoint = linkedPosition;
                        gm.NeighbourPosList = new List<Vector3>();
                        gm.Enabled = enabled;
                        gridList.Add(gm);
                        break;
                    }
            }

            // Each neighbour node carries x, y and z as its first three attributes and is appended
            // to the point added in this iteration.
            if (loadNeighbours)
            {
                XmlNodeList nList = null;
                // Dans certains cas, le "subobject" contient les neighbours
                if (gridPointTypeString == "GridMovement" && vList.Count >= 4)
                {
                    nList = vList[3].ChildNodes;
                }
                else if (vList.Count >= 3)
                {
                    // For every other type, the third child is read as the neighbour list, and
                    // each of its child nodes is one neighbour.
                    nList = vList[2].ChildNodes;
                }
                
                if (nList != null)
                {
                    int neighbourListCount = nList.Count;
                    for (int j = 0; j < neighbourListCount; ++j)
                    {
                        Vector3 neighbour = new Vector3(float.Parse(nList[j].Attributes[0].Value.ToString(), CultureInfo.InvariantCulture),
                                                        float.Parse(nList[j].Attributes[1].Value.ToString(), CultureInfo.InvariantCulture),
                                                        float.Parse(nList[j].Attributes[2].Value.ToString(), CultureInfo.InvariantCulture));

                        gridList.Last().NeighbourPosList.Add(neighbour);
                    }
                }
            }
        }

        return gridList;
    }

    public enum LoadingMode { fromText, fromPath };

    /// <summary>
    /// Always throws, and neither argument is read.
    /// </summary>
    public List<ActionableBehavior> LoadActionables(string str, LoadingMode mode)
    {
        throw new Exception("Deprecated");
    }

}
