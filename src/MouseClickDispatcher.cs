//-----------------------------------------------------------------
//  Class:          MouseClickDispatcher
//  Description:    マウスポインタの対象を探してメッセージを送るクラス
//  Ver.No:         Unity2021.1.16f1
//-----------------------------------------------------------------

using System;
using UnityEngine;

/// <summary>
/// Finds the collider under the pointer nearest the camera and sends it MouseEnter, MouseExit and
/// MouseClick; a press over nothing goes to the game master.
/// </summary>
public class MouseClickDispatcher : MonoBehaviour
{
    private const float itsDoubleClickTime = 0.3f;

    private GameMasterController itsGameMaster;
    private Camera itsCamera;
    private Action<int> itsTypeChangeDelegate;

    private bool itsActiveFlag;
    private GameObject itsTarget;
    private int itsTargetType;              // 0:なし 1:対象あり

    private GameObject itsLastClickTarget;  // ダブルクリック判定用
    private float itsLastClickTime;

    //-------------------------------------------

    private void Awake()
    {
        itsGameMaster = GetComponent<GameMasterController>();
    }

    private void Update()
    {
        if (!itsActiveFlag) return;

        ChangeTarget(FindTarget());

        if (Input.GetMouseButtonDown(0))
        {
            Click(0);
        }
        if (Input.GetMouseButtonDown(1))
        {
            Click(1);
        }
    }

    // The smallest z is nearest the camera: a pile's top card comes before the cards under it
    // and before its holder.
    private GameObject FindTarget()
    {
        if (!itsCamera)
        {
            itsCamera = Camera.main;
            if (!itsCamera) return null;
        }

        Vector2 thePoint = itsCamera.ScreenToWorldPoint(Input.mousePosition);
        Collider2D[] theColliders = Physics2D.OverlapPointAll(thePoint);
        GameObject theTarget = null;
        float theDepth = float.MaxValue;

        foreach (Collider2D theCollider in theColliders)
        {
            float theZ = theCollider.transform.position.z;
            if (theZ < theDepth)
            {
                theDepth = theZ;
                theTarget = theCollider.gameObject;
            }
        }
        return theTarget;
    }

    private void ChangeTarget(GameObject theTarget)
    {
        // Compared by reference: a destroyed old target equals null but must still be let go.
        if (!object.ReferenceEquals(theTarget, itsTarget))
        {
            if (itsTarget)
            {
                itsTarget.SendMessage("MouseExit", SendMessageOptions.DontRequireReceiver);
            }
            itsTarget = theTarget;
            if (itsTarget)
            {
                itsTarget.SendMessage("MouseEnter", SendMessageOptions.DontRequireReceiver);
            }
        }

        int theType = (itsTarget) ? 1 : 0;
        if (theType != itsTargetType)
        {
            itsTargetType = theType;
            itsTypeChangeDelegate?.Invoke(itsTargetType);
        }
    }

    private void Click(int theButton)
    {
        if (!itsTarget)
        {
            itsLastClickTarget = null;
            itsGameMaster.MouseClick(theButton);
            return;
        }

        int theMessage = theButton;
        if (theButton == 0)
        {
            // A second left press on the same target in time is a double click (10); the third
            // press starts over.
            if (object.ReferenceEquals(itsTarget, itsLastClickTarget) && (Time.time - itsLastClickTime < itsDoubleClickTime))
            {
                theMessage = 10;
                itsLastClickTarget = null;
            }
            else
            {
                itsLastClickTarget = itsTarget;
                itsLastClickTime = Time.time;
            }
        }
        else
        {
            itsLastClickTarget = null;
        }

        itsTarget.SendMessage("MouseClick", theMessage, SendMessageOptions.DontRequireReceiver);
    }

    //-------------------------------------------

    public void SetTypeChangeDelegate(Action<int> theDelegate)
    {
        itsTypeChangeDelegate = theDelegate;
    }

    public void SetActive(bool theValue)
    {
        itsActiveFlag = theValue;
        itsLastClickTarget = null;

        if (!itsActiveFlag)
        {
            ChangeTarget(null);
        }
    }

    public int RefTargetType()
    {
        return itsTargetType;
    }
}
