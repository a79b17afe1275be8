/*
 * Pathfinding node holding a point type, a position, neighbour coordinates and neighbour objects,
 * plus search scores and a parent link that XML serialization skips. Subclasses override Action
 * and Passover, which do nothing here.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class GridPoint : ScriptableObject
{
    //Type of the point
    public PointTypeName PointType;
    public enum PointTypeName { walkable, stairs, trigger, teleporter, jump, boost }

    private Vector3 _postion;

    [XmlIgnore]
    public GridPoint ParentNode { get; set; }

    #region Neighbour
    /// <summary>
    /// Raw neighbour coordinates as loaded; NeighbourList is a separate list of point objects and
    /// is not filled from these here.
    /// </summary>
    public List<Vector3> NeighbourPosList;
    private List<GridPoint> _neighbourList;
    public Vector3 Position
    {
        get { return _postion; }
        set { _postion = value; }
    }
    #endregion

    public List<GridPoint> NeighbourList
    {
        get { return _neighbourList; }
        set { _neighbourList = value; }
    }

    #region 

    [XmlIgnore]
    public float GScore { get; set; } // Current travel cost

    [XmlIgnore]
    public float HScore { get; set; } // Travel estimated cost

    /// <summary>
    /// The setter is empty, so FScore always equals GScore + HScore; for example, G 3 and H 4 give
    /// 7.
    /// </summary>
    [XmlIgnore]
    public float FScore { get { return GScore + HScore; } protected set { } } // F = G+H

    #endregion

    [SerializeField]
    public bool Enabled { get; set; }

    /// <summary>
    /// Copies field by field; both neighbour lists are shared by reference rather than duplicated,
    /// and the FScore assignment has no effect.
    /// </summary>
    public void CopyGridPoint(GridPoint gp)
    {
        PointType = gp.PointType;

        GScore = gp.GScore;
        HScore = gp.HScore;
        FScore = gp.FScore;
        ParentNode = gp.ParentNode;
        Position = gp.Position;
        NeighbourPosList = gp.NeighbourPosList;
        NeighbourList = gp.NeighbourList;

        Enabled = gp.Enabled;
    }

    public virtual void Action()
    {
    }

    public virtual void Passover()
    {
    }



}
