/*
 * Tracks the pointer over a map of numbered cells. Between MouseEnter and MouseExit, a coroutine
 * maps the pointer position each frame to a cell on a grid 100 cells wide and 320 high. It labels
 * that cell's number with a status chosen from the score manager's score for it. A button-1 click
 * stores the hovered number as a pending move and shows it. GetMoveNumber hands that number out
 * once and clears it, and MoveCancel clears it without returning it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapPointerTracker : MonoBehaviour
{
    public GameScoreManager   itsScoreManager;
    public  Transform   itsDetailTransform;
    public  Text        itsInfoText;
    public  GameObject  itsMoveNumberObject;
    public  Text        itsMoveNumberText;
    public  GameObject  itsMoveNumberHelp;

    /// <summary>
    /// -1 when the pointer is on no cell; otherwise a zero-based cell index, and the number shown
    /// is one higher.
    /// </summary>
    private int         itsMapPoint  =-1;
    private Camera      itsCamera;

    /// <summary>
    /// Pending move number, 0 when there is none.
    /// </summary>
    private int         itsMoveNumber;

    //------------------------------------------------------------------------------------

    private void OnEnable()
    {
        itsCamera  =Camera.main;
    }

    private void MouseEnter()
    {
        // Started by name so that MouseExit can stop it with the same string.
        StartCoroutine("MouseTrackSequence");
    }

    private void MouseExit()
    {
        StopCoroutine("MouseTrackSequence");

        // Clears the label only if a cell was shown, so repeated exits do no extra work.
        if (0 <= itsMapPoint)
        {
            itsMapPoint  =-1;
            itsInfoText.text
                     ="";
            itsMoveNumberHelp.SetActive(false);
        }
    }

    private IEnumerator MouseTrackSequence()
    {
        while (true)
        {
            Vector3 myWorldPoint
                    =itsCamera.ScreenToWorldPoint(Input.mousePosition);
            Vector2 myLocalPoint
                    =itsDetailTransform.InverseTransformPoint(myWorldPoint);

            // Local coordinates become half-units: x is shifted by 200 and doubled, y is negated
            // and doubled, so the grid covers local x from -200 to 200 and y from 0 down to -1280.
            int     myHalfX =Mathf.RoundToInt((myLocalPoint.x + 200)*2);
            int     myHalfY =Mathf.RoundToInt( myLocalPoint.y      *(-2));

            int     myMapPoint =-1;
            // Half-unit positions on a multiple of 8 are cell borders and give no cell. Example:
            // local (-190, -10) gives halfX 20 and halfY 20, so the cell is 2*100+2 = 202 and the
            // number shown is 203.
            if (0 <myHalfX && myHalfX <800 && 0 <myHalfY && myHalfY <2560 && 0 <myHalfX %8 &&0 <myHalfY %8)
            {
                myMapPoint =myHalfY/8*100 +myHalfX/8;
            }
            // The label is rewritten only when the hovered cell changes, not on every frame.
            if (myMapPoint  !=itsMapPoint)
            {
                itsMapPoint  =myMapPoint;

                if (itsMapPoint <0)
                {
                    itsInfoText.text
                         ="";
                    itsMoveNumberHelp.SetActive(false);
                }
                else
                {
                    int     myNumber =itsMapPoint +1;
                    // The score's sign picks the label: negative, zero and positive each give
                    // their own status text.
                    int     myScore  =itsScoreManager.RefScoreByNumber(myNumber);
                    if (myScore <0)
                    {
                        itsInfoText.text
                             =myNumber.ToString() + "　未挑戦";
                    }
                    else if (myScore ==0)
                    {
                        itsInfoText.text
                             =myNumber.ToString() + "　未クリア";
                    }
                    else
                    {
                        itsInfoText.text
                             =myNumber.ToString() + "　クリア済";
                    }
                    itsMoveNumberHelp.SetActive(true);
                }
            }

            yield return null;
        }
    }

    private void MouseClick(int theButton)
    {
        if (theButton ==1)
        {
            // With the pointer on no cell this gives 0, which hides the move number display.
            itsMoveNumber =itsMapPoint +1;
            if (0 <itsMoveNumber)
            {
                itsMoveNumberText.text =itsMoveNumber.ToString();
                itsMoveNumberObject.SetActive(true);
            }
            else
            {
                itsMoveNumberObject.SetActive(false);
                itsMoveNumberText.text ="";
            }
        }
    }

    public void MoveCancel()
    {
        itsMoveNumber =0;
        itsMoveNumberObject.SetActive(false);
        itsMoveNumberText.text ="";
    }

    /// <summary>
    /// The number is returned once; the stored value and its display are reset before returning.
    /// </summary>
    public int GetMoveNumber()
    {
        int     myNumber =itsMoveNumber;

        itsMoveNumber =0;
        itsMoveNumberObject.SetActive(false);
        itsMoveNumberText.text ="";

        return myNumber;
    }
}
