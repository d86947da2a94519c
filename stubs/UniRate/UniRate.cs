// Stand-in for the UniRate rate-this-app plug-in (plain, not the vendor's code): a singleton that creates its own
// object; the prompt and the "rate" answer only log (there is no store to open).
using UnityEngine;

public class UniRate : MonoBehaviour
{
    static UniRate _instance;

    public static UniRate Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("UniRate");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<UniRate>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null) _instance = this;
    }

    public void PromptIfNetworkAvailable()
    {
        Debug.Log("UniRate: rating prompt (no network in the stand-in, nothing shown)");
    }

    public void UniRateUserWantToRate()
    {
        Debug.Log("UniRate: user wants to rate (no store to open)");
    }
}
