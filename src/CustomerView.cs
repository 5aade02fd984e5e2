/*
 * Shows the customer. It loads the customer's sprite by image name, then moves the view between
 * the entry, waiting and exit points with coroutines that wait for the configured durations. The
 * sprite goes on customerRenderer, while movement acts on the base view's renderer object. Stop
 * halts any move and puts the customer back at the entry point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

// 客人

public class CustomerView : BaseView<CustomerView>
{
    public Transform customerInPos;
    public Transform customerHoldPos;
    public Transform customerOutPos;

    public SpriteRenderer customerRenderer;

    public void Stop()
    {
        iTween.Stop(this.viewRenderer.gameObject);
        this.viewRenderer.transform.position = customerInPos.position;
    }

    public IEnumerator SetCustomerCo(RefCustomer customer)
    {
        var op = Addressables.LoadAssetAsync<Sprite>(string.Format("CustomerSprite/{0}.png", customer.customerImg));
        yield return op;
        customerRenderer.sprite = op.Result;
    }

    /// <summary>
    /// Each move first snaps to its start point, so it begins from the same place even after Stop.
    /// </summary>
    public IEnumerator PlayCustomerInAnimationCo()
    {
        viewRenderer.transform.position = customerInPos.position;
        iTween.MoveTo(viewRenderer.gameObject, customerHoldPos.position, Config.CUSTOMER_IN_DURATION);
        yield return new WaitForSeconds(Config.CUSTOMER_IN_DURATION);
    }

    public IEnumerator PlayCustomerLeaveAnimationCo()
    {
        viewRenderer.transform.position = customerHoldPos.position;
        iTween.MoveTo(viewRenderer.gameObject, customerOutPos.position, Config.CUSTOMER_OUT_DURATION);
        yield return new WaitForSeconds(Config.CUSTOMER_OUT_DURATION);
    }
}
