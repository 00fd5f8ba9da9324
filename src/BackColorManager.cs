/*
 * Fades a SpriteRenderer's colour toward a background colour taken from seven presets or given as
 * custom RGB, and stores the choice in PlayerPrefs. Each setter updates the target, stops any
 * running fade and restarts ColorChangeSequence from the current colour, so quick changes blend
 * smoothly. During a fade, the master object's hierarchy receives a BackColorChanged message about
 * eight times a second and once more at the end. BlackOut fades to black without saving and
 * switches later fades to half-second speed.
 */
using System.Collections;
using UnityEngine;

public class BackColorManager : MonoBehaviour
{
    [SerializeField]
    private GameObject itsMasterObject;
    private SpriteRenderer itsRenderer;
    private int itsColorIndex;
    private byte itsColorR, itsColorG, itsColorB;
    private Color itsTargetColor;
    /// <summary>
    /// Starts black, so the first fade after launch rises from black to the stored colour.
    /// </summary>
    private Color itsCurrentColor = new Color(0f, 0f, 0f, 1f);

    /// <summary>
    /// Once set by BlackOut it is not cleared in this class, so every later fade lasts 0.5 s
    /// instead of 1 s.
    /// </summary>
    private bool itsAccelState;
    private bool itsBusyFlag;

    /// <summary>
    /// Array order is what PlayerPrefs stores, so reordering entries changes which colour a saved
    /// index restores.
    /// </summary>
    private readonly (int R, int G, int B)[] itsPresetColor = new[]
    {
        (0, 85, 0),     // Back1
        (0, 102, 0),    // Back2
        (0, 51, 153),   // Back3
        (102, 51, 0),   // Back4
        (102, 0, 51),   // Back5
        (187, 204, 102),// Back6
        (204, 187, 102),// Back7
    };

    private const string itsPrefsKeyI = "UserPrefs_BackColorIndex";
    private const string itsPrefsKeyR = "UserPrefs_BackColorRed";
    private const string itsPrefsKeyG = "UserPrefs_BackColorGreen";
    private const string itsPrefsKeyB = "UserPrefs_BackColorBlue";

    private const SendMessageOptions itsMessageOption = SendMessageOptions.DontRequireReceiver;

    private IEnumerator Start()
    {   // Awakeではdelegateが未設定となり、色変更時の音が鳴らなくなるのでStartでの処理に変更
        itsRenderer = GetComponent<SpriteRenderer>();
        // The half-second wait holds back the first fade after the scene starts.
        yield return new WaitForSeconds(0.5f);

        // Default index 1 selects the second preset; a negative stored index marks a custom colour
        // read from the RGB keys, whose defaults 0, 102, 0 match that preset.
        itsColorIndex = PlayerPrefs.GetInt(itsPrefsKeyI, 1);            // 背景色の番号を保存/取得して、設定する
        if (itsColorIndex < 0)
        {
            itsColorR = (byte)Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKeyR, 0), 0, 255);
            itsColorG = (byte)Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKeyG, 102), 0, 255);
            itsColorB = (byte)Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKeyB, 0), 0, 255);

            itsTargetColor = new Color32(itsColorR, itsColorG, itsColorB, 255);
        }
        else
        {
            ApplyPreset();
        }

        StartCoroutine("ColorChangeSequence");
    }

    private void ApplyPreset()  // itsColorIndexからプリセットを適用
    {
        // Out-of-range indices fall back to preset 1, and that corrected index is what
        // SetBackColor then saves.
        if (itsColorIndex < 0 || itsColorIndex >= itsPresetColor.Length)
        {
            itsColorIndex = 1;
        }
        itsColorR = (byte)itsPresetColor[itsColorIndex].R;
        itsColorG = (byte)itsPresetColor[itsColorIndex].G;
        itsColorB = (byte)itsPresetColor[itsColorIndex].B;
        itsTargetColor = new Color32(itsColorR, itsColorG, itsColorB, 255);
    }

    private IEnumerator ColorChangeSequence()
    {
        float theStartTime = Time.time;
        float theFadeTime = itsAccelState ? 0.5f : 1f;
        float theEndTime = theStartTime + theFadeTime;
        Color theStartColor = itsCurrentColor;
        int theOldPeriod = 0;
        itsBusyFlag = true;

        while (Time.time < theEndTime)
        {
            // The fraction runs from 0 toward 1 over the fade; Lerp clamps it, and the assignment
            // after the loop lands exactly on the target.
            itsCurrentColor = Color.Lerp(theStartColor, itsTargetColor, ((Time.time - theStartTime) / theFadeTime));
            itsRenderer.color = itsCurrentColor;

            // Elapsed time times 8, floored: 0.13 s gives period 1 and a broadcast, 0.25 s gives
            // period 2. Within a 1 s fade this sends at most seven messages, plus the final one.
            int theCurrentPeriod = Mathf.FloorToInt((Time.time - theStartTime) * 8f);
            if (theOldPeriod < theCurrentPeriod)
            {
                // DontRequireReceiver keeps objects without a BackColorChanged method from raising
                // errors.
                itsMasterObject.BroadcastMessage("BackColorChanged", itsMessageOption);
                theOldPeriod = theCurrentPeriod;
            }

            yield return null;
        }
        itsCurrentColor = itsTargetColor;
        itsRenderer.color = itsCurrentColor;
        itsMasterObject.BroadcastMessage("BackColorChanged", itsMessageOption);
        itsBusyFlag = false;
    }

    // SelectionPanelから設定
    public void SetBackColor(int theIndex)
    // プリセットから設定
    {
        // Stopping by name works because the fade is always started by name; the new fade then
        // begins from itsCurrentColor, wherever the old one left off.
        if (itsBusyFlag)
        {
            StopCoroutine("ColorChangeSequence");
        }
        itsColorIndex = theIndex;

        ApplyPreset();          // プリセットを適用

        // The saved index is the value after ApplyPreset, so an invalid index is stored as 1.
        PlayerPrefs.SetInt(itsPrefsKeyI, itsColorIndex);     // 背景色の番号を保存

        StartCoroutine("ColorChangeSequence");
    }

    // CustomColorPanelから設定
    public void SetBackColor(int theColorR, int theColorG, int theColorB)
    // カラー値指定で色設定
    {
        if (itsBusyFlag)
        {
            StopCoroutine("ColorChangeSequence");
        }
        // -1 tells Start to read the RGB keys on the next launch.
        itsColorIndex = -1;     // カスタム色
        itsColorR = (byte)Mathf.Clamp(theColorR, 0, 255);
        itsColorG = (byte)Mathf.Clamp(theColorG, 0, 255);
        itsColorB = (byte)Mathf.Clamp(theColorB, 0, 255);
        itsTargetColor = new Color32(itsColorR, itsColorG, itsColorB, 255);

        PlayerPrefs.SetInt(itsPrefsKeyI, itsColorIndex);
        PlayerPrefs.SetInt(itsPrefsKeyR, itsColorR);
        PlayerPrefs.SetInt(itsPrefsKeyG, itsColorG);
        PlayerPrefs.SetInt(itsPrefsKeyB, itsColorB);

        StartCoroutine("ColorChangeSequence");
    }

    public void BlackOut()
    // ブラックアウト色設定
    {
        if (itsBusyFlag)
        {
            StopCoroutine("ColorChangeSequence");
        }
        // Nothing is written to PlayerPrefs here, so the saved colour survives a blackout,
        // although the Ref methods now report -1 and 0, 0, 0.
        itsColorIndex = -1;     // カスタム色
        itsColorR = 0;
        itsColorG = 0;
        itsColorB = 0;
        itsTargetColor = new Color(0f, 0f, 0f, 1f);
        itsAccelState = true;

        StartCoroutine("ColorChangeSequence");
    }

    public int RefTargetColorIndex()
    // 背景色の番号を参照（カスタム時は-1）
    {
        // Returns -1 after a custom colour or BlackOut.
        return itsColorIndex;
    }

    public (int R, int G, int B) RefTargetColorValue()
    // 背景色のカラー値を参照
    {
        return (itsColorR, itsColorG, itsColorB);
    }

    public (int R, int G, int B) RefPresetColor(int theIndex)
    // theIndexのプリセットのカラー値を参照
    {
        // No range check: an index outside 0..6 throws IndexOutOfRangeException.
        return itsPresetColor[theIndex];
    }
}
