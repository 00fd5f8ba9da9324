using UnityEngine;

/// <summary>
/// Pointer images by type: 0 arrow, 1 over a target, 2 busy, 4 hourglass.
/// </summary>
public class MouseCursorManager : MonoBehaviour
{
    [SerializeField]
    private Texture2D[] itsCursorTextures;

    public void SetCursor(int theType)
    {
        Texture2D theTexture = null;

        // A type without an image falls back to the system pointer.
        if ((itsCursorTextures != null) && (0 <= theType) && (theType < itsCursorTextures.Length))
        {
            theTexture = itsCursorTextures[theType];
        }
        Cursor.SetCursor(theTexture, Vector2.zero, CursorMode.Auto);
    }
}
