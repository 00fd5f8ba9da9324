/*
 * Preferences dialog that stages changes and applies them at cleanup. DialogInit reads every
 * current setting into an Old field and shows it without firing change events. It also sets each
 * New field to -1, meaning untouched. The control callbacks write only New fields and the color
 * sample. DialogClean then applies each New value that is set and differs from its Old value.
 * Background color has presets 0-6 and custom entry 7, whose RGB channels are set by sliders in
 * steps of 17.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrefsManager :  DialogManager
{
    public  Dropdown             itsCardTextureDropdown;
    public  Dropdown             itsAnimationDropdown;
    public  Dropdown             itsColorSelectDropdown;
    public  Slider               itsColorSelectSliderR;
    public  Slider               itsColorSelectSliderG;
    public  Slider               itsColorSelectSliderB;
    public  Image                itsColorSelectSample;
    public  Dropdown             itsChallengeModeDropdown;
    public  Dropdown             itsAutoModeDropdown;
    public  Dropdown             itsConsoleHelpDropdown;

    public  CardSpriteProvider   itsCardSpriteProvider;
    public  CardFloatController  itsCardFloatController;
    public  BackColorManager     itsBackColorManager;
    public  ConsoleHelpAction    itsConsoleHelpAction;

    /// <summary>
    /// Fetched once in DialogInit; they lock or unlock the RGB sliders.
    /// </summary>
    private UiSliderSwitcher     itsColorSelectSliderSwitchR;
    private UiSliderSwitcher     itsColorSelectSliderSwitchG;
    private UiSliderSwitcher     itsColorSelectSliderSwitchB;

    /// <summary>
    /// Values read when the dialog opens, used for comparison in DialogClean and as fallbacks for
    /// untouched channels.
    /// </summary>
    private int                  itsCardTextureOld;
    private int                  itsAnimationOld;
    private int                  itsColorSelectOld;
    /// <summary>
    /// Color channels are 0-255, while the sliders run 0-15 and a channel equals its slider step
    /// times 17.
    /// </summary>
    private int                  itsColorValueOldR;
    private int                  itsColorValueOldG;
    private int                  itsColorValueOldB;
    private int                  itsChallengeModeOld;
    private int                  itsAutoModeOld;
    private int                  itsConsoleHelpOld;

    /// <summary>
    /// -1 until the matching control fires in this session; reset on every DialogInit.
    /// </summary>
    private int                  itsCardTextureNew;
    private int                  itsAnimationNew;
    private int                  itsColorSelectNew;
    private int                  itsColorValueNewR;
    private int                  itsColorValueNewG;
    private int                  itsColorValueNewB;
    private int                  itsChallengeModeNew;
    private int                  itsAutoModeNew;
    private int                  itsConsoleHelpNew;

    private bool                 itsPrefsInitFlag = true;

    //------------------------------------------------------------------------------------

    protected override void DialogInit()
    {
        // Component lookups happen once; everything after this block reruns on every open.
        if (itsPrefsInitFlag)
        {
            itsColorSelectSliderSwitchR
                     =itsColorSelectSliderR.GetComponent<UiSliderSwitcher>();
            itsColorSelectSliderSwitchG
                     =itsColorSelectSliderG.GetComponent<UiSliderSwitcher>();
            itsColorSelectSliderSwitchB
                     =itsColorSelectSliderB.GetComponent<UiSliderSwitcher>();

            itsPrefsInitFlag = false;
        }

        itsCardTextureNew   = -1;
        itsCardTextureOld   =itsCardSpriteProvider.RefTextureIndex();
        // Without notify, so setting the control does not call the Change methods and mark the
        // setting as touched.
        itsCardTextureDropdown.SetValueWithoutNotify(itsCardTextureOld);

        itsAnimationNew     = -1;
        itsAnimationOld     =itsCardFloatController.RefMoveTime();
        itsAnimationDropdown.SetValueWithoutNotify(itsAnimationOld);

        itsColorSelectNew   = -1;
        itsColorSelectOld   =itsBackColorManager.RefTargetColorIndex();
        // A negative target color index is shown as entry 7, the custom color.
        if (itsColorSelectOld <0)
        {
            itsColorSelectOld =7;
        }
        itsColorSelectDropdown.SetValueWithoutNotify(itsColorSelectOld);

        itsColorValueNewR   = -1;
        itsColorValueNewG   = -1;
        itsColorValueNewB   = -1;
        var myColorValue    =itsBackColorManager.RefTargetColorValue();
        itsColorValueOldR   =myColorValue.Item1;
        itsColorValueOldG   =myColorValue.Item2;
        itsColorValueOldB   =myColorValue.Item3;

        // Integer division maps 0-255 to a slider step: 200 / 17 = 11, and step 11 maps back to
        // 187, but a channel only changes if its slider is moved.
        itsColorSelectSliderR.SetValueWithoutNotify(itsColorValueOldR /17);
        itsColorSelectSliderG.SetValueWithoutNotify(itsColorValueOldG /17);
        itsColorSelectSliderB.SetValueWithoutNotify(itsColorValueOldB /17);
        itsColorSelectSample.color
                     =new Color(itsColorValueOldR /255f,
                                itsColorValueOldG /255f,
                                itsColorValueOldB /255f);

        // Presets lock the RGB sliders; only the custom entry lets them move.
        if (itsColorSelectOld <7)   //Preset
        {
            itsColorSelectSliderSwitchR.SetInteractable(false);
            itsColorSelectSliderSwitchG.SetInteractable(false);
            itsColorSelectSliderSwitchB.SetInteractable(false);
        }
        else
        {
            itsColorSelectSliderSwitchR.SetInteractable(true);
            itsColorSelectSliderSwitchG.SetInteractable(true);
            itsColorSelectSliderSwitchB.SetInteractable(true);
        }

        itsChallengeModeNew = -1;
        // Boolean settings show true as option 0 and false as option 1; DialogClean reverses this
        // with == 0.
        itsChallengeModeOld = itsGameController.RefChallengeMode() ?0 :1;
        itsChallengeModeDropdown.SetValueWithoutNotify(itsChallengeModeOld);

        itsAutoModeNew      = -1;
        itsAutoModeOld      = itsGameController.RefAutoMode() ?0 :1;
        itsAutoModeDropdown.SetValueWithoutNotify(itsAutoModeOld);

        itsConsoleHelpNew   = -1;
        itsConsoleHelpOld   = itsConsoleHelpAction.RefActive() ?0 :1;
        itsConsoleHelpDropdown.SetValueWithoutNotify(itsConsoleHelpOld);
    }

    //------------------------------------------------------------------------------------

    protected override void DialogClean()
    {
        //Card Texture
        if (0 <= itsCardTextureNew && itsCardTextureNew != itsCardTextureOld)
        {
            // Applied only when the control fired and chose a different value; picking the
            // original option again leaves the setting alone.
            itsCardSpriteProvider.SetTextureIndex(itsCardTextureNew);
        }

        //Animation
        if (0 <= itsAnimationNew && itsAnimationNew != itsAnimationOld)
        {
            itsCardFloatController.SetMoveTime(itsAnimationNew);
        }

        //Background Color
        if (0 <= itsColorSelectNew && itsColorSelectNew != itsColorSelectOld)
        {
            // A preset is applied by index. Custom sends RGB, using the Old channel wherever New
            // is -1. Example: old (34, 68, 102) with only G moved to step 10 sends (34, 170, 102).
            if (itsColorSelectNew <7)   //Preset
            {
                itsBackColorManager.SetBackColor(itsColorSelectNew);
            }
            else        //Custom
            {
                int     myValueR
                        =itsColorValueNewR <0 ?itsColorValueOldR :itsColorValueNewR;
                int     myValueG
                        =itsColorValueNewG <0 ?itsColorValueOldG :itsColorValueNewG;
                int     myValueB
                        =itsColorValueNewB <0 ?itsColorValueOldB :itsColorValueNewB;
                itsBackColorManager.SetBackColor(myValueR, myValueG, myValueB);
            }
        }
        else if (itsColorSelectOld ==7) //Custom: No Option Change
        {
            // With the selection left at custom, the RGB is resent only if some slider moved and
            // the New and Old triples are not identical; untouched channels again fall back to
            // Old.
            if (0 <= itsColorValueNewR || 0 <= itsColorValueNewG || 0 <= itsColorValueNewB)
            {
                if (itsColorValueNewR != itsColorValueOldR
                ||  itsColorValueNewG != itsColorValueOldG
                ||  itsColorValueNewB != itsColorValueOldB)
                {
                    int     myValueR
                            =itsColorValueNewR <0 ?itsColorValueOldR :itsColorValueNewR;
                    int     myValueG
                            =itsColorValueNewG <0 ?itsColorValueOldG :itsColorValueNewG;
                    int     myValueB
                            =itsColorValueNewB <0 ?itsColorValueOldB :itsColorValueNewB;
                    itsBackColorManager.SetBackColor(myValueR, myValueG, myValueB);
                }
            }
        }

        //Challenge Mode
        if (0 <= itsChallengeModeNew && itsChallengeModeNew != itsChallengeModeOld)
        {
            // Option 0 means on, matching the mapping in DialogInit.
            itsGameController.SetChallengeMode(itsChallengeModeNew ==0);
        }

        //AutoMode
        if (0 <= itsAutoModeNew && itsAutoModeNew != itsAutoModeOld)
        {
            itsGameController.SetAutoMode(itsAutoModeNew ==0);
        }

        //Console Help
        if (0 <= itsConsoleHelpNew && itsConsoleHelpNew != itsConsoleHelpOld)
        {
            itsConsoleHelpAction.SetActive(itsConsoleHelpNew ==0);
        }
    }

    //------------------------------------------------------------------------------------

    public void ChangeTexture(int theIndex)
    {
        // Dropdown callbacks only record the choice; nothing is applied until DialogClean.
        itsCardTextureNew  =theIndex;
    }

    //------------------------------------------------------------------------------------

    public void ChangeAnimation(int theIndex)
    {
        itsAnimationNew    =theIndex;
    }

    //------------------------------------------------------------------------------------

    public void ChangeColor(int theIndex)
    {
        // A preset copies its RGB into the New channels and moves the sliders without events, so a
        // later switch to custom in the same session starts from that preset's colors.
        itsColorSelectNew =theIndex;
        if (itsColorSelectNew <7)   //Preset
        {
            (int, int, int) myColorValue
                        =itsBackColorManager.RefPresetColor(itsColorSelectNew);

            itsColorValueNewR =myColorValue.Item1;
            itsColorValueNewG =myColorValue.Item2;
            itsColorValueNewB =myColorValue.Item3;

            itsColorSelectSliderR.SetValueWithoutNotify(itsColorValueNewR /17);
            itsColorSelectSliderG.SetValueWithoutNotify(itsColorValueNewG /17);
            itsColorSelectSliderB.SetValueWithoutNotify(itsColorValueNewB /17);
            itsColorSelectSample.color 
                         =new Color(itsColorValueNewR /255f,
                                    itsColorValueNewG /255f,
                                    itsColorValueNewB /255f);

            itsColorSelectSliderSwitchR.SetInteractable(false);
            itsColorSelectSliderSwitchG.SetInteractable(false);
            itsColorSelectSliderSwitchB.SetInteractable(false);
        }
        else
        {
            itsColorSelectSliderSwitchR.SetInteractable(true);
            itsColorSelectSliderSwitchG.SetInteractable(true);
            itsColorSelectSliderSwitchB.SetInteractable(true);
        }
    }

    //------------------------------------------------------------------------------------

    public void ChangeValueR(float theValue)
    {
        // Slider step to channel: step 15 gives 255 and step 8 gives 136.
        itsColorValueNewR  = Mathf.RoundToInt(theValue) *17;
        SetSampleColor();
    }

    //------------------------------------------------------------------------------------

    public void ChangeValueG(float theValue)
    {
        itsColorValueNewG  = Mathf.RoundToInt(theValue) *17;
        SetSampleColor();
    }

    //------------------------------------------------------------------------------------

    public void ChangeValueB(float theValue)
    {
        itsColorValueNewB  = Mathf.RoundToInt(theValue) *17;
        SetSampleColor();
    }

    //------------------------------------------------------------------------------------

    private void SetSampleColor()
    {
        // Untouched channels show their Old value, the same fallback DialogClean uses for custom
        // colors.
        float   myColorR
                =(itsColorValueNewR <0 ?itsColorValueOldR :itsColorValueNewR) /255f;
        float   myColorG
                =(itsColorValueNewG <0 ?itsColorValueOldG :itsColorValueNewG) /255f;
        float   myColorB
                =(itsColorValueNewB <0 ?itsColorValueOldB :itsColorValueNewB) /255f;

        itsColorSelectSample.color =new Color(myColorR, myColorG, myColorB, 1);
    }

    //------------------------------------------------------------------------------------

    public void ChangeChallengeMode(int theIndex)
    {
        // Index 0 turns the mode on when applied; any other index turns it off.
        itsChallengeModeNew =theIndex;
    }

    //------------------------------------------------------------------------------------

    public void ChangeAutoMode(int theIndex)
    {
        itsAutoModeNew =theIndex;
    }

    //------------------------------------------------------------------------------------

    public void ChangeConsoleHelp(int theValue)
    {
        itsConsoleHelpNew =theValue;
    }
}
