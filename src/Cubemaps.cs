/*
 * Gives the car's materials a live reflection: a hidden, disabled camera follows this object,
 * raised by YCameraPosition, and renders the scene into a cube render texture. That texture is
 * bound as _Cube on every non-null material of the mesh renderers. OnEnable builds and binds
 * camera and texture only when the reflections setting is on, and OnDisable destroys both and
 * unbinds the texture. canRenderCubemap gates Update so rendering never starts before setup.
 */
using UnityEngine;

public class Cubemaps : MonoBehaviour
{

    /// <summary>
    /// Edge length in pixels of each cube face, used for both texture dimensions and read only when
    /// the texture is first created.
    /// </summary>
    public int cubemapSize = 128;
    /// <summary>
    /// When true, one face is refreshed per frame, so a full update takes six frames.
    /// </summary>
    public bool oneFacePerFrame = false;
	public float YCameraPosition;

    public GameObject CarBody;

    public LayerMask layerMask;

    public Camera cam;
    public RenderTexture renderTexture;

    GameObject go;
    public Renderer[] carRenderers;

    public Material[] tempMaterials;
    public Material[] carMaterials;
    public Material[] reflectiveMaterials;
    public Material[] Cube_carMaterials;

    bool canRenderCubemap = false;


    void OnEnable()
    {
        // With reflections off nothing is created and canRenderCubemap stays false, so Update does
        // nothing.
        if(!PersistentData.Instance.reflections)
            return;

        // An empty Inspector list falls back to every active renderer under this object.
        if (carRenderers.Length == 0)
            carRenderers = GetComponentsInChildren<Renderer>();
        

            CreateResetCamTexture();
        
    }

    void OnDisable()
    {
        Debug.Log("OnDisable Cubemaps");
        Destroy(go);
        // Nulling the references lets CreateResetCamTexture build fresh ones on the next enable.
        cam = null;
        Destroy(renderTexture);
        renderTexture = null;
        Resources.UnloadUnusedAssets();
        canRenderCubemap = false;
        // Unbinds the texture from the same shared materials it was bound to, so they stop
        // sampling a destroyed texture.
        foreach (Renderer r in carRenderers)
        {
            if (r is MeshRenderer)
            {
                tempMaterials = r.sharedMaterials;
                foreach (Material tempMaterial in tempMaterials)
                {
                    if (tempMaterial != null)                    
                        tempMaterial.SetTexture("_Cube", null);
                }
            }
        }
    }

    void Update()
    {
        if (!canRenderCubemap)
            return;

        cam.transform.position = new Vector3(transform.position.x, transform.position.y+ YCameraPosition, transform.position.z);

        if (oneFacePerFrame)
        {
            int frame = Time.frameCount;
            // e.g. frame 8 gives face 2 and mask 1<<2 = 4; each face has one bit.
            int face = frame % 6;
            int faceToRender = 1 << face;
            cam.RenderToCubemap(renderTexture, faceToRender);
        }
        else {
            // 63 sets all six face bits.
            cam.RenderToCubemap(renderTexture, 63);
        }
    }


    void CreateResetCamTexture() {
        // An existing camera is reused across enables.
        if (!cam)
        {
            go = new GameObject("CubemapCamera");
            go.AddComponent(typeof(Camera));
            go.hideFlags = HideFlags.HideAndDontSave;
            go.transform.rotation = Quaternion.identity;

            cam = go.GetComponent<Camera>();
            cam.cullingMask = layerMask;
            cam.farClipPlane = 100f;
            // Disabled so it renders only through RenderToCubemap calls, never as a normal scene
            // camera.
            cam.enabled = false;
        }

        if (!renderTexture)
        {
            // Square faces with a 16-bit depth buffer.
            renderTexture = new RenderTexture(cubemapSize, cubemapSize, 16, RenderTextureFormat.ARGB32);
            renderTexture.isCubemap = true;
            renderTexture.useMipMap = true;
            renderTexture.isPowerOfTwo = true;
            renderTexture.hideFlags = HideFlags.HideAndDontSave;
        }
        foreach (Renderer r in carRenderers)
        {
            if (r is MeshRenderer)
            {
                // sharedMaterials are the material assets themselves, so every other renderer
                // using the same material also gets this texture.
                tempMaterials = r.sharedMaterials;
                foreach (Material tempMaterial in tempMaterials)
                {
                    if (tempMaterial != null)                    
                        tempMaterial.SetTexture("_Cube", renderTexture);
                }
            }
        }
        // Set last, so Update renders only once both camera and texture exist.
        canRenderCubemap = true;
    }
}
