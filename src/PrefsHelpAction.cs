/*
 * Shows a help text in a Text field on each button action, reading the asset text the first time
 * and reusing the cached string afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefsHelpAction : MonoBehaviour
{
    public  Text        itsText;
    public  TextAsset   itsHelpText;

    private string      itsHelpString;

    //------------------------------------------------------------------------------------

    public void ButtonAction()
    {
        if (itsHelpString ==null)
        {
            itsHelpString  =itsHelpText.text;
        }
        itsText.text    =itsHelpString;
    }
}
