/*
 * Modal dialog for entering a number. OpenDialog keeps the host and the start value, sets up
 * sprites on its first call and shows the panel. ValueChange keeps only values parsed in -1..32000
 * and enables Accept only while the value differs from the start. Accept, by button or the Submit
 * key, passes the value to the host's GameNumberInput, while Cancel drops it. Either way the panel
 * hides after 0.1 s.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NumberInputManager : MonoBehaviour
{
    [SerializeField]
    private InputField          itsInputField;
    [SerializeField]
    private UiButtonSwitcher    itsAcceptButton;
    [SerializeField]
    private UiButtonSwitcher    itsCancelButton;

    //------------------------------------------------------------------------------------

    private GameMasterController      itsHost;
    
    /// <summary>
    /// Last valid entry; the field text is reset to this when input is rejected.
    /// </summary>
    private int                 itsValue;
    private int                 itsOldValue;
    /// <summary>
    /// True from OpenDialog until accept or cancel; a second close request while false is ignored.
    /// </summary>
    private bool                itsOpenFlag;
    /// <summary>
    /// Cleared only after the delayed hide, so RefBusy stays true through the closing delay even
    /// though itsOpenFlag is already false.
    /// </summary>
    private bool                itsBusyFlag;

    private bool                itsInitFlag =true;

    //------------------------------------------------------------------------------------

    private void Update()
    {
        // Keyboard submit and cancel act only while the dialog is open.
        if (itsOpenFlag)
        {
            if (Input.GetButtonDown("Submit"))
            {
                CloseDialog();
            }
            else if (Input.GetButtonDown("Cancel"))
            {
                CancelDialog();
            }
        }
    }

    //------------------------------------------------------------------------------------

    public void OpenDialog(GameMasterController theHost, int theValue)
    {
        if (itsInitFlag)
        {
            Sprite[]    myDialogSprite =ConsoleSpriteProvider.GetDialog();

            UiSpriteUtil.SetupButtonSprites(itsAcceptButton.transform, myDialogSprite, 0);
            UiSpriteUtil.SetupButtonSprites(itsCancelButton.transform, myDialogSprite, 4);
            // The panel background uses dialog sprite index 8, so that array needs at least nine
            // entries.
            transform.Find("NumberInputPanel").GetComponent<Image>().sprite
                                              =myDialogSprite[8];
            itsInitFlag =false;
        }

        itsOpenFlag  =true;
        itsBusyFlag  =true;

        itsHost      =theHost;

        itsValue     =theValue;
        itsOldValue  =itsValue;
        itsInputField.text
                     =itsValue.ToString();
        // Accept starts disabled because the value still equals the start value.
        itsAcceptButton.SetInteractable(false);
        gameObject.SetActive(true);
    }

    //------------------------------------------------------------------------------------

    public void ValueChange(string theString)
    {
        if (0 <theString.Length)
        {
            int     myValue;

            // Example: start 10, typing 40000 parses but is out of range, so the text goes back to
            // 10 without raising this handler again; text that does not parse is handled the same
            // way.
            if (int.TryParse(theString, out myValue))
            {
                if (-1 <= myValue && myValue <= 32000)
                {
                    itsValue =myValue;
                }
                else
                {
                    itsInputField.SetTextWithoutNotify(itsValue.ToString());
                }
            }
            else
            {
                itsInputField.SetTextWithoutNotify(itsValue.ToString());
            }
        }
        else
        {
            // An emptied field counts as the original value, so Accept is disabled and the start
            // value is what CloseDialog would send.
            itsValue =itsOldValue;
        }
        itsAcceptButton.SetInteractable(itsValue !=itsOldValue);
    }

    //------------------------------------------------------------------------------------

    public void CloseDialog()
    {
        if (itsOpenFlag)
        {
            itsOpenFlag  =false;
            // The host receives the value at once, before the panel hides.
            itsHost.GameNumberInput(itsValue);
            StartCoroutine(CloseDialogSequence());
        }
    }

    //------------------------------------------------------------------------------------

    public void CancelDialog()
    {
        if (itsOpenFlag)
        {
            itsOpenFlag  =false;
            StartCoroutine(CloseDialogSequence());
        }
    }

    //------------------------------------------------------------------------------------

    private IEnumerator CloseDialogSequence()
    {
        // Short delay before the panel is hidden and busy is cleared.
        yield return new WaitForSeconds(0.1f);

        itsBusyFlag  =false;
        gameObject.SetActive(false);
    }

    //------------------------------------------------------------------------------------

    public bool RefBusy()
    {
        return itsBusyFlag;
    }
}
