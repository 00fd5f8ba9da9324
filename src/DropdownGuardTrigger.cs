/*
 * Registers itself with its host guard each time it is enabled.
 */
using UnityEngine;

// ドロップダウンへの貼付先
public class DropdownGuardTrigger : MonoBehaviour
{
    public DropdownGuardAction itsHost;

    private void OnEnable()
    {
        itsHost.ActiveGuard(this);
    }
}
