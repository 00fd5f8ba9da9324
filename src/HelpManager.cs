/*
 * Shows paged help text in a dialog. On its first run only, DialogInit sizes a string cache to the
 * number of help text assets, fills it with empty strings and opens page 0 through MovePage.
 * MovePage reads a page's text from its asset the first time that page is shown. It also scrolls
 * to the top and makes the current page's tab button non-interactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpManager :  DialogManager
{
    public TextAsset[]      itsHelpText;
    public ScrollRect       itsHelpScroll;
    public Text             itsHelpField;
    public UiButtonSwitcher[] itsPageButton;

    //------------------------------------------------------------------------------------

    private string[]    itsHelpString;
    private int         itsPageCount  = 4;
    /// <summary>
    /// Stays -1 until the first DialogInit, which is how setup is marked done; later DialogInit
    /// calls skip setup and keep the last page shown.
    /// </summary>
    private int         itsCurrentPage = -1;

    //------------------------------------------------------------------------------------

    public void         MovePage(int thePage)
    {
        // Out-of-range page numbers are ignored and the current page stays as it was.
        if (0 <= thePage && thePage <itsPageCount )
        {
            itsCurrentPage = thePage;

            // An empty string marks a page whose asset text has not been read yet.
            if (itsHelpString[itsCurrentPage].Length == 0)
            {
                itsHelpString[itsCurrentPage] =itsHelpText[itsCurrentPage].text;
            }
            itsHelpField.text              =itsHelpString[itsCurrentPage];
            // A normalized position of 1 is the top of the scroll content.
            itsHelpScroll.verticalNormalizedPosition 
                                            = 1;
            for (int i =0; i <itsPageCount; i ++)
            {
                // itsPageButton needs at least itsPageCount entries, since every index below the
                // page count is touched here.
                itsPageButton[i].SetInteractable(i !=itsCurrentPage);
            }
        }
    }

    //------------------------------------------------------------------------------------

    protected override void DialogInit( )
    {
        if (itsCurrentPage <0)
        {
            itsPageCount  = itsHelpText.Length;
            itsHelpString =new string[itsPageCount];

            for (int i =0; i <itsPageCount; i ++)
            {
                itsHelpString[i] ="";
            }
            MovePage(0);
        }
    }
}
