/*
 * Purchaser variant holding a text target plus text placed before and after a price; its Awake
 * only runs the base Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using TMPro;

public class IAPPurchaserSimple : IAPPurchaser
{
    [SerializeField] TextMeshProUGUI m_Text;
    [SerializeField] string m_TextBeforePrice = string.Empty;
    [SerializeField] string m_TextAfterPrice = string.Empty;


    protected override void Awake ()
    {
        base.Awake();
    }
}
