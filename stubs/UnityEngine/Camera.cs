// Stand-in for Unity's Camera and Light (plain, not Unity's code): state holders; nothing is rendered.
// Camera.main is the first enabled Camera on an active GameObject tagged "MainCamera".
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return cubemap != null; }
    }

    public enum LightShadows { None = 0, Soft = 2 }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.None;
    }
}
