/*
 * Searches depth-first for a descendant by name: it checks the direct children with Find, then
 * recurses into each child in order and returns the first match, or null if none is found.
 */
using UnityEngine;

public static class TransformDeepChildExtension
{
    public static Transform FindDeepChild(this Transform aParent, string aName)
    {
        var result = aParent.Find(aName);
        if (result != null)
        {
            return result;
        }
        
        foreach (Transform child in aParent)
        {
            result = child.FindDeepChild(aName);
            if (result != null)
            {
                return result;
            }

        }

        return null;
    }

}
