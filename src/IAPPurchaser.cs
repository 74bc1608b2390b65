/*
 * Starts a store purchase for one product and turns the store's paid flag into one of two
 * inspector events; Start disables the component.
 */
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

public class IAPPurchaser : MonoBehaviour, IUITransitionCondition
{
    public string m_ProductId;
    public UnityEvent m_EventPurchaseSucceed;
    public UnityEvent m_EventPurchaseFail;
    [SerializeField] string m_AnalyticsMessage = string.Empty;

    protected virtual void Awake ()
    {
    }

    public bool UITransitionCanShow()
    {
        return true;
    }

    protected virtual void Start ()
    {
        enabled = false;
    }



    void Update ()
    {
    }


    public void Purchase ()
    {
        // Either event may be null, and the null-conditional then skips the call.
        Billing.Store.Purchase(m_ProductId, bPaid => (bPaid ? m_EventPurchaseSucceed : m_EventPurchaseFail)?.Invoke());
    }
}
