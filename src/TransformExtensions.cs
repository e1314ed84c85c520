/*
 * Adds Transform helpers: depth-limited recursive searches for descendants by name, recursive
 * layer assignment, and the angle between a transform's forward axis and another transform.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static Transform FindChildByName(this Transform _this, string name)
    {
        return FindChildByName(_this, name, -1, 0);
    }

    public static Transform FindChildByName(this Transform _this, string name, int maxLevel)
    {
        return FindChildByName(_this, name, maxLevel, 0);
    }

    /// <summary>
    /// A depth-first search in child order that returns the first match. Level 0 is the starting
    /// transform, which is never matched. A maxLevel of -1 never equals any level, so the search is
    /// unbounded, while maxLevel 1 checks only direct children.
    /// </summary>
    private static Transform FindChildByName(Transform _this, string name, int maxLevel, int level)
    {
        if (level != 0 && _this.name == name)
            return _this;

        if (level == maxLevel)
            return null;

        for (int i = 0; i < _this.childCount; i++)
        {
            Transform children = FindChildByName(_this.GetChild(i), name, maxLevel, level + 1);

            if (null != children)
                return children;
        }

        return null;
    }

    public static List<Transform> FindChildrenByName(this Transform _this, string name)
    {
        List<Transform> children = new List<Transform>();
        FindChildrenByName(children, _this, name, -1, 0);
        return children;
    }

    public static List<Transform> FindChildrenByName(this Transform _this, string name, int maxLevel)
    {
        List<Transform> children = new List<Transform>();
        FindChildrenByName(children, _this, name, maxLevel, 0);
        return children;
    }

    /// <summary>
    /// Uses the same traversal as FindChildByName but appends every match in depth-first order
    /// instead of stopping at the first one.
    /// </summary>
    private static void FindChildrenByName(List<Transform> children, Transform _this, string name, int maxLevel, int level)
    {
        if (level != 0 && _this.name == name)
            children.Add(_this);

        if (level == maxLevel)
            return;

        for (int i = 0; i < _this.childCount; i++)
            FindChildrenByName(children, _this.GetChild(i), name, maxLevel, level + 1);
    }

    /// <summary>
    /// Children are processed before the transform itself, and LayerMask.NameToLayer resolves the
    /// layer name again at every node.
    /// </summary>
    public static void SetLayerToAllChildren(this Transform target, string layer)
    {
        for (int i = 0; i < target.childCount; i++)
            SetLayerToAllChildren(target.GetChild(i), layer);

        target.gameObject.layer = LayerMask.NameToLayer(layer);
    }

    public static void SetLayerToAllChildrenWithName(this Transform target, string layer, string name)
    {
        for (int i = 0; i < target.childCount; i++)
            SetLayerToAllChildrenWithName(target.GetChild(i), layer, name);

        if(target.name == name)
        target.gameObject.layer = LayerMask.NameToLayer(layer);
    }
    /// <summary>
    /// Returns the angle between transform's forward vector and the target
    /// In 3D space
    /// </summary>
    public static float GetAngleForward(this Transform transform, Transform target)
    {
        // Vector3.Angle is unsigned, so the result lies between 0 and 180 degrees whichever side
        // the target is on.
        Vector3 targetDir = target.position - transform.position;
        return Vector3.Angle(targetDir, transform.forward);
    }
}
