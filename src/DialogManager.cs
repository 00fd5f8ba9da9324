/*
 * Base class for dialogs that slide in from above and slide back out. Each OnEnable caches
 * references, finds the GameMasterController by tag once for all dialogs and runs OpenSequence.
 * OpenSequence calls the subclass's DialogInit, lowers the panel and then enables the close
 * button. CloseDialog runs CloseSequence, which disables the close button, raises the panel, calls
 * DialogClean and deactivates the object. A later enable starts the cycle again.
 */
using System.Collections;
using UnityEngine;

// すべてのダイアログで共通の抽象クラス
public abstract class DialogManager : MonoBehaviour
{
    // ゲーム全般の制御を行うスクリプト
    protected static GameMasterController itsGameController;

    // ダイアログの表示を担うゲームオブジェクト
    private GameObject itsPanel;
    // Transformコンポーネント
    private Transform itsTransform;
    // 閉じるボタンのスクリプト
    private UiButtonSwitcher itsCloseButton;

    // スクリプトの開始時にゲームオブジェクトやスクリプトの参照を取得する
    private void OnEnable()
    {
        // Component references are looked up only on the first enable and kept for later openings.
        if (!itsPanel)
        {
            itsPanel = this.gameObject;
            itsTransform = this.transform;
            itsCloseButton = itsTransform.Find("CloseButton").GetComponent<UiButtonSwitcher>();
        }

        if (!itsGameController)
        {
            // The field is static, so every dialog subclass shares the one controller found by the
            // "GameController" tag.
            itsGameController = GameObject.FindWithTag("GameController").GetComponent<GameMasterController>();
        }

        // Each enable starts a new open animation, including reopening after CloseSequence
        // deactivated the object.
        StartCoroutine("OpenSequence");
    }

    // ダイアログの初期化
    protected abstract void DialogInit();

    // ダイアログを開く処理
    IEnumerator OpenSequence()
    {
        // ダイアログの位置の初期化
        float theMovePosition = 600f;

        // ダイアログの配置を動かすためのベクトル
        Vector3 theDialogPosition = new Vector3(0f, 600f, 0f);

        // DialogInit runs one frame after enabling rather than inside OnEnable.
        yield return null;

        // ダイアログの初期化
        DialogInit();

        // ダイアログを下に降ろす処理
        while (0f < theMovePosition)
        {
            theDialogPosition.y = theMovePosition;
            itsTransform.localPosition = theDialogPosition;
            yield return null;
            // At 1200 units per second the 600-unit drop takes about 0.5 s. The loop can overshoot
            // below 0, so the position is snapped to 0 afterward.
            theMovePosition -= 1200f * Time.deltaTime;
        }

        theDialogPosition.y = 0f;
        itsTransform.localPosition = theDialogPosition;

        yield return new WaitForSeconds(0.1f);

        // The close button becomes usable only after the dialog has settled.
        itsCloseButton.SetInteractable(true);
    }

    // ダイアログを閉じる処理
    public void CloseDialog()
    {
        StartCoroutine("CloseSequence");
    }

    // ダイアログを閉じるシークエンス
    IEnumerator CloseSequence()
    {
        // 位置ベクトル
        float theMovePosition = 0f;

        // ダイアログを動かすためのベクトル
        Vector3 theDialogPosition = new Vector3(0f, 0f, 0f);

        // 「閉じる」ボタンを視認させてから押されたように見せかける
        yield return new WaitForSeconds(0.1f);

        // The button shows as disabled between the two 0.1 s waits, which gives a pressed look
        // before the dialog moves.
        itsCloseButton.SetInteractable(false);

        // 「閉じる」ボタンが押されたように見えるまで待つ
        yield return new WaitForSeconds(0.1f);

        // ダイアログを上に上げる
        while (theMovePosition < 600f)
        {
            theDialogPosition.y = theMovePosition;
            itsTransform.localPosition = theDialogPosition;
            yield return null;
            theMovePosition += 1200f * Time.deltaTime;
        }

        theDialogPosition.y = 600f;
        itsTransform.localPosition = theDialogPosition;

        // DialogClean runs once the dialog is off screen at y 600. The panel is deactivated one
        // frame later.
        DialogClean();
        yield return null;
        
        itsPanel.SetActive(false);
    }

    // ダイアログの終了処理
    protected virtual void DialogClean()
    {
    }
}
