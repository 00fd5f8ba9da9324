/*
 * Shows its own GameObject while a DropdownGuardTrigger exists and hides it again once the most
 * recently registered trigger has been destroyed. Calls that arrive while it is already active
 * only swap the watched trigger.
 */
using System.Collections;
using UnityEngine;

public class DropdownGuardAction : MonoBehaviour
{
    private DropdownGuardTrigger itsTrigger;
    private bool itsBusyFlag;

    public void ActiveGuard(DropdownGuardTrigger theTrigger)
    {
        if (!itsBusyFlag)
        {
            itsBusyFlag = true;
            itsTrigger = theTrigger;
            gameObject.SetActive(true);
            StartCoroutine("ActiveGuardSequence");
        }
        else
        {
            itsTrigger = theTrigger;
        }
    }

    private IEnumerator ActiveGuardSequence()
    {
        // A destroyed Unity object compares as false, so the wait ends when the current trigger is
        // destroyed; a merely disabled trigger keeps the guard up.
        yield return new WaitWhile(() => itsTrigger);   // Triggerが無くなるまで待機（FALSEになるとループを抜ける）
        gameObject.SetActive(false);
        itsBusyFlag = false;
    }
}
