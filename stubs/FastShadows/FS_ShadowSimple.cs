// Stand-in for the "Fast Shadows" blob shadow component (plain, not the vendor's code): holds its settings;
// no shadow is drawn.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour
{
    public float maxProjectionDistance = 10f;
    public float girth = 1f;
    public float xSize = 1f;
    public float zSize = 1f;
    public float shadowHoverHeight = 0.2f;
    public LayerMask layerMask;
    public Material shadowMaterial;
}
