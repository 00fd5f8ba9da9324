/*
 * Shows the rule text for the current game type on every DialogInit, scrolled to the top. On the
 * first run, the string cache is sized to the number of rule assets and filled with empty strings.
 * Each entry is read from its asset the first time that game type is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuleHelpManager :  DialogManager
{
    public  TextAsset[]     itsRuleText;
    public  ScrollRect      itsRuleScroll;
    public  Text            itsRuleField;

    //------------------------------------------------------------------------------------

    private string[]        itsRuleString;
    private bool            itsInitialFlag = true;

    //------------------------------------------------------------------------------------

    protected override void DialogInit( )
    {
        // The game type is used directly as an index into both arrays, so it must be from 0 to
        // itsRuleText.Length - 1.
        int         myGameType =itsGameController.RefCurrentGameType();

        if (itsInitialFlag)
        {
            int     myTypeCount=itsRuleText.Length;
            itsRuleString =new string[myTypeCount];

            for (int i =0; i <myTypeCount; i ++)
            {
                itsRuleString[i] ="";
            }
            itsInitialFlag   =false;
        }

        // An empty cached string means the asset has not been read yet.
        if (itsRuleString[myGameType].Length ==0)
        {
            itsRuleString[myGameType] =itsRuleText[myGameType].text;
        }
        itsRuleField.text              =itsRuleString[myGameType];
        itsRuleScroll.verticalNormalizedPosition 
                                        =1;
    }
}
