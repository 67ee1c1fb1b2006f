// Stand-in for MeshBaker's MB3_MeshBaker component: nothing is combined or drawn.
using UnityEngine;

public class MB3_MeshBaker : MonoBehaviour
{
    public void ShowHide(GameObject[] showObjs, GameObject[] hideObjs)
    {
    }

    public void ApplyShowHide()
    {
    }
}
