/*
 * Builds new RGBA32 textures whose alpha comes from the inverted red channel of a mask texture, so
 * black mask pixels become opaque and white ones transparent. MakeWhiteTexture pairs that alpha
 * with solid white, while ApplyAlpha keeps a base texture's colours; both write the result into a
 * freshly created texture.
 */
using UnityEngine;

public class AlphaTextureUtil
{
    public static Texture2D MakeWhiteTexture(Texture2D theAlphaTexture)
    // アルファチャンネルにブラックの反転を設定したテクスチャーを作成
    {
        Texture2D theCloneTexture = new Texture2D(theAlphaTexture.width, theAlphaTexture.height, TextureFormat.RGBA32, false);
        Color32[] theResultPixels = theAlphaTexture.GetPixels32();
        int theLength = theResultPixels.Length;
        Color32 thePixel = new Color32(255, 255, 255, 255);
        for (int i = 0; i < theLength; i++)
        {
            // Only red is read, so a grey mask is expected; r = 0 gives a = 255 (opaque), r = 200
            // gives a = 55.
            thePixel.a = (byte)(255 - theResultPixels[i].r);
            theResultPixels[i] = thePixel;
        }
        theCloneTexture.SetPixels32(theResultPixels);
        theCloneTexture.Apply();
        return (theCloneTexture);
    }

    public static Texture2D ApplyAlpha(Texture2D theBaseTexture, Texture2D theAlphaTexture)
    // アルファチャンネルにブラックの反転を設定したテクスチャーを作成（アルファチャンネルを使えないUIImage用）
    { // theBaseTextrueがその対象となる
        Texture2D theCloneTexture = new Texture2D(theBaseTexture.width, theBaseTexture.height, TextureFormat.RGBA32, false);

        // ピクセルデータの取得
        Color32[] theBasePixels = theBaseTexture.GetPixels32();
        Color32[] theAlphaPixels = theAlphaTexture.GetPixels32();

        int theLength = theBasePixels.Length;

        // Only total pixel counts are compared, so a 4x8 mask passes against an 8x4 base; on a
        // mismatch the caller gets null and has to check for it.
        if (theAlphaPixels.Length == theLength)
        {
            for (int i = 0; i < theLength; i++)
            {
                theBasePixels[i].a = (byte)(255 - theAlphaPixels[i].r);
            }

            theCloneTexture.SetPixels32(theBasePixels);
            theCloneTexture.Apply();
        }
        else
        {
            theCloneTexture = null;
        }

        return (theCloneTexture);
    }
}
