/*
 * Swaps the dropdown's arrow image and its item checkmark for the two DialogSpriteProvider arrow
 * sprites, then removes this component so it runs only once.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * ドロップダウンの矢印のスプライトを差し替えるスクリプト
 * 開始時に一度だけ実行される
 */

public class DropdownArrowSetup : MonoBehaviour
{
    private void Awake()
    {
        Transform theTransform = this.transform;
        Sprite[] theArrow = DialogSpriteProvider.GetArrow();
        theTransform.Find("Arrow").GetComponent<Image>().sprite = theArrow[0];
        // This chain needs the standard Dropdown hierarchy of Template, Viewport, Content, Item
        // and Item Checkmark to exist.
        theTransform.Find("Template").Find("Viewport").Find("Content").Find("Item").Find("Item Checkmark").GetComponent<Image>().sprite = theArrow[1];
        // Only this script component is destroyed; the dropdown object stays.
        Destroy(this);
    }
}
