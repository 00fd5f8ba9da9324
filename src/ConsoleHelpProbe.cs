/*
 * Watches whether the mouse cursor lies inside this object's BoxCollider2D and tells its
 * ConsoleHelpAction host on each change, calling MouseEnter on entry and MouseExit on exit.
 * SetHost must run before activation, because it supplies the host, collider and camera that
 * Update uses.
 */
using UnityEngine;

/*
 * 画面の格好を変えるボタンに乗せるスクリプト
 * マウス・カーソルが上に乗った時にコールバックを行う
 */
public class ConsoleHelpProbe : MonoBehaviour
{
    // この探針のコライダー
    private BoxCollider2D itsCollider;
    // コールバック先の参照
    private ConsoleHelpAction itsHost;

    // 探針を動かすモード時にtrue
    private bool itsActiveFlag = false;
    // オーバーラップの判定結果
    private bool itsOverlapFlag = false;
    // カメラの参照
    private Camera itsCamera;

    /// 探針を動かすモード
    private void Update()
    {
        if (itsActiveFlag)
        {
            // 全てのオブジェクトとのオーバーラップを判定する
            Vector2 thePoint = itsCamera.ScreenToWorldPoint(Input.mousePosition);
            // Every collider under the cursor's world point is returned, so this object is found
            // even when others overlap it.
            Collider2D[] theColliders = Physics2D.OverlapPointAll(thePoint);
            bool theOverlap = false;

            foreach (Collider2D theTarget in theColliders)
            {
                // 自身とオーバーラップしていることを検出したら抜ける
                if (theTarget == itsCollider)
                {
                    theOverlap = true;
                    break;
                }
            }

            // もし、判定結果が変わったらコールバックを行う
            if (theOverlap != itsOverlapFlag)
            {
                // Callbacks fire only on transitions, not on every frame of hovering.
                itsOverlapFlag = theOverlap;
                if (itsOverlapFlag)
                {
                    itsHost.MouseEnter();
                }
                else
                {
                    itsHost.MouseExit();
                }
            }
        }
    }

    // スクリプトの開始時の処理
    public void SetHost(ConsoleHelpAction theHost)
    {
        itsHost = theHost;
        itsCollider = GetComponent<BoxCollider2D>();
        // Camera.main is cached once, so the camera used is whichever one is main at this call.
        itsCamera = Camera.main;
    }

    /// 探針を動かすモードにする
    public void SetActive(bool theValue)
    {
        if (theValue != itsActiveFlag)
        {
            itsActiveFlag = theValue;

            // When switching off while hovered, MouseExit is sent so the host is not left showing
            // help.
            if (!itsActiveFlag && itsOverlapFlag)
            {
                itsOverlapFlag = false;
                itsHost.MouseExit();
            }
        }
    }
}
