/*
 * Looks up stored texture sizes from the "textureInfo" JSON asset in Resources, read once by the
 * static constructor. Entries sit under the "texture" object, keyed by lowercased resource path;
 * WidthOrg and HeightOrg return the size scaled so the longer side is at most 1024, keeping the
 * aspect ratio, and 0 when no entry exists.
 */
using UnityEngine;
using System;

public class Texture2DExt
{

    static string _textureInfoFile = "textureInfo";
    static JSONObject _jso;
    static JSONObject _jsoTexture;

    /// <summary>
    /// Without the asset, empty objects are used, so every lookup finds nothing.
    /// </summary>
    static Texture2DExt()
    {

        TextAsset jsonTextAsset = Resources.Load(_textureInfoFile) as TextAsset;
        if (jsonTextAsset != null)
        {

            string s = jsonTextAsset.text;
            _jso = new JSONObject(s);

            _jsoTexture = _jso.GetField("texture");
        }
        else
        {
            _jso = new JSONObject();
            _jsoTexture = new JSONObject();
        }
    }

    private static JSONObject _findText(string sResourcePath)
    {

        // Keys are matched exactly, so callers lowercase the path first.
        if (_jsoTexture.HasField(sResourcePath))
        {

            return _jsoTexture[sResourcePath];
        }

        return null;
    }

    public static int WidthOrg(string sResourcePath)
    {

        JSONObject text = _findText(sResourcePath.ToLower());
        if (text != null && text.HasField("width"))
        {

            int w = 0, h = 0;
            int oldW = (int)text["width"].n;
            int oldH = (int)text["height"].n;

            // E.g. a stored 2048x1024 becomes 1024x512.
            _fixXY(1024, oldW, oldH, ref w, ref h);

            return w;
        }
        return 0;
    }

    public static int HeightOrg(string sResourcePath)
    {

        JSONObject text = _findText(sResourcePath.ToLower());
        if (text != null && text.HasField("height"))
        {

            int w = 0, h = 0;
            int oldW = (int)text["width"].n;
            int oldH = (int)text["height"].n;

            _fixXY(1024, oldW, oldH, ref w, ref h);

            return h;
        }
        return 0;
    }

    /// <summary>
    /// Truncates the scaled side: 3000x1000 gives rate ≈0.3413, so 1024x341.
    /// </summary>
    private static void _fixXY(int imax, int w, int h, ref int fw, ref int fh)
    {

        // Strictly less than, so a side of exactly 1024 goes through scaling with rate 1 and stays
        // unchanged.
        if (w < imax && h < imax)
        {

            fw = w; fh = h;
            return;
        }

        // Square sizes take the else branch, e.g. 2048x2048 gives 1024x1024.
        if (w > h)
        {

            float rate = (float)imax / (float)w;
            fw = imax;
            fh = (int)(h * rate);
        }
        else
        {

            float rate = (float)imax / (float)h;
            fh = imax;
            fw = (int)(w * rate);
        }
    }
}
