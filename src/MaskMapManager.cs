/*
 * Converts the world x and z positions of a car and an optional ghost into minimap coordinates,
 * using two world locators as the map's top-left and bottom-right corners. Start inserts a new
 * root RectTransform between the minimap and its parent. On each late update the map is shifted
 * under the car marker, and the root is rotated by the car's heading, so the map turns around that
 * point. The ghost gets only a marker moved to its computed offset; the map follows the car alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskMapManager : MonoBehaviour
{
    public RectTransform miniMap;
    GameObject miniMapRootGO;
    RectTransform miniMapRoot;
    [HideInInspector]
    public Transform carTransform;
    public Transform carPositionMarker;
    [HideInInspector]
    public Transform ghostTransform;
    public Transform ghostPositionMarker;
    public Transform trackLocatorTopLeft;
    public Transform trackLocatorBottomRight;

    float mapWidth;
    float mapHeight;
    float miniMapWidth;
    float miniMapHeight;

    void Start()
    {
        miniMapRootGO = new GameObject("miniMapRoot");
        miniMapRoot = miniMapRootGO.AddComponent<RectTransform>();
        miniMapRootGO.transform.SetParent(miniMap.parent, false);
        miniMap.SetParent(miniMapRootGO.transform, false);

        // The locators must differ in both x and z, because these spans divide the world offsets
        // below.
        mapWidth = Mathf.Abs(trackLocatorBottomRight.position.x - trackLocatorTopLeft.position.x);
        mapHeight = Mathf.Abs(trackLocatorBottomRight.position.z - trackLocatorTopLeft.position.z);
        miniMapWidth = miniMap.rect.width;
        miniMapHeight = miniMap.rect.height;
    }

    void LateUpdate()
    {        
        if(carTransform)
        {
            carPositionMarker.gameObject.SetActive(carTransform.gameObject.activeInHierarchy);
            UpdateMap();
        }
        if(ghostTransform)
        {           
            UpdatePositionMarker(ghostPositionMarker, ghostTransform);
        }
    }

    void UpdateMap()
    {
        // With a world width of 100, a minimap width of 200 and the car 25 units from the top-left
        // locator in x, 25 / 100 * 200 - 100 gives -50. The map then moves by +50, so that point
        // lands on the root's origin.
        float mapOffsetX = (((carTransform.position.x - trackLocatorTopLeft.position.x) / mapWidth) * miniMapWidth) - (miniMapWidth * 0.5f);
        float mapOffsetY = (((carTransform.position.z - trackLocatorTopLeft.position.z) / mapHeight) * miniMapHeight) + (miniMapHeight * 0.5f);
        Vector3 carOffset = new Vector3(mapOffsetX, mapOffsetY, 0);

        miniMap.localPosition = -carOffset;
        miniMapRoot.localPosition = carPositionMarker.localPosition;
        // The root is placed at the car marker's local position, and rotating it by the car's yaw
        // turns the whole map with the car.
        miniMapRoot.localEulerAngles = new Vector3(0, 0, carTransform.eulerAngles.y);
    }

    void UpdatePositionMarker(Transform marker, Transform car)
    {
        marker.gameObject.SetActive(car.gameObject.activeInHierarchy);

        float mapOffsetX = (((car.position.x - trackLocatorTopLeft.position.x) / mapWidth) * miniMapWidth) - (miniMapWidth * 0.5f);
        float mapOffsetY = (((car.position.z - trackLocatorTopLeft.position.z) / mapHeight) * miniMapHeight) + (miniMapHeight * 0.5f);
        Vector3 carOffset = new Vector3(mapOffsetX, mapOffsetY, 0);
        // Unlike the car's offset, this one is not negated, because the marker moves over the map
        // while the map stays put.
        marker.localPosition = carOffset;
    }
}
