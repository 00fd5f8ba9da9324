/*
 * On Start puts the PlaneSpriteProvider sprite onto this object's Image, then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneSpriteSetup : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Image>().sprite 
                                        =PlaneSpriteProvider.GetPlaneSprite();
        Destroy(this);
    }
}
