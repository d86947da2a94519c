using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Show correct in-app purchase prices on the IAP screen in NEW CAR SELECT UI.
/// </summary>


public class ShowCorrectIAPPriceNewUI : MonoBehaviour
{

    public int IAPIndex = 0;
    public float androidIAPPrice;
    public float iOSIAPPrice;
    private string currency;

    private TextMeshProUGUI IAPText;

    public ShowCorrectIAPPriceNewUI()
    {
    }

    void Start()
    {
        IAPText = GetComponent<TextMeshProUGUI>();
        if (IAPText != null)
        {
            // IAPIndex must be a valid index into the purchasable items, or this throws when the
            // screen starts.
            IAPText.text = Unibiller.AllPurchasableItems[IAPIndex].localizedPriceString;
        }
    }

}
