/*
 * Shop-button variant of the purchaser that shows its owned marker on wake and caches the
 * localization component's main translation when it changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using TMPro;
using I2.Loc;
using UnityEngine.Events;

public class IAPPurchaserBtnShop : IAPPurchaser
{
    [SerializeField] GameObject m_VisibleWhenOwned;
    [SerializeField] TextMeshProUGUI m_Text;
    string m_TextCache = string.Empty;


    protected override void Awake ()
    {
        base.Awake();      

        if (m_VisibleWhenOwned)
            m_VisibleWhenOwned.SetActive(true);

        // This only detaches Purchase from the button's click; no listener is added here.
        GetComponent <Button>().onClick.RemoveListener(Purchase);
    }

    public void OnModifyLocalization()
    {
        // An empty translation leaves the previously cached text in place.
        if (String.IsNullOrEmpty(Localize.MainTranslation))
            return;
        m_TextCache = Localize.MainTranslation;
    }
}
