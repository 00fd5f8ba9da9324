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
        Cursor.SetCursor(itsCursorTextures[theType], Vector2.zero, CursorMode.Auto);
    }
}
