// Stand-in for MeshBaker's MB3_MeshBaker component: nothing is combined or drawn; it records the
// objects it is told to show and hide, and how often the change is applied.
using System.Collections.Generic;
using UnityEngine;

public class MB3_MeshBaker : MonoBehaviour
{
    /// <summary>The objects shown and hidden in the combined mesh after the last ApplyShowHide.</summary>
    [System.NonSerialized] public readonly List<GameObject> Shown = new List<GameObject>();
    [System.NonSerialized] public readonly List<GameObject> Hidden = new List<GameObject>();
    [System.NonSerialized] public int ApplyCount;

    private readonly List<GameObject> toShow = new List<GameObject>();
    private readonly List<GameObject> toHide = new List<GameObject>();

    public void ShowHide(GameObject[] showObjs, GameObject[] hideObjs)
    {
        if (showObjs != null)
        {
            toShow.AddRange(showObjs);
        }
        if (hideObjs != null)
        {
            toHide.AddRange(hideObjs);
        }
    }

    public void ApplyShowHide()
    {
        foreach (GameObject go in toShow)
        {
            Hidden.Remove(go);
            if (!Shown.Contains(go))
            {
                Shown.Add(go);
            }
        }
        foreach (GameObject go in toHide)
        {
            Shown.Remove(go);
            if (!Hidden.Contains(go))
            {
                Hidden.Add(go);
            }
        }
        toShow.Clear();
        toHide.Clear();
        ApplyCount++;
    }
}
