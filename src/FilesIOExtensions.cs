/*
 * Static file helpers for listing cached file names in a folder, saving a texture as PNG bytes,
 * loading bytes back into a texture or sprite, and creating folders on demand.
 */
using System;
using System.IO;
using UnityEngine;

public static class FilesIOExtensions
{
    public const string PNG_KEY = ".png";

    public const string RIGHT_SLASH = "/";

    public const char ASTERISK_SYMBOL = '*';

    public static string[] GetCachedFilesNames(string directory, string searchPattern)
    {
        // A missing directory yields an empty array instead of an exception; files "a.png" and
        // "b.png" come back as ["a", "b"].
        string[] files = (!Directory.Exists(directory)) ? new string[0] : Directory.GetFiles(directory, searchPattern);
        string[] array = new string[files.Length];
        // Names are returned without folder or extension, in the order Directory.GetFiles returns
        // them.
        for (int i = 0; i != files.Length; i++)
        {
            array[i] = Path.GetFileNameWithoutExtension(files[i]);
        }

        return array;
    }

    public static void WriteTexture2DToPng(string filename, Texture2D img)
    {
        byte[] bytes = img.EncodeToPNG();
        File.WriteAllBytes(filename, bytes);
    }

    public static Texture2D ReadTexture2D(string path, string imageID, int width, int height)
    {
        byte[] data = File.ReadAllBytes(path);
        Texture2D texture2D = new Texture2D(width, height);
        // LoadImage resizes the texture to the image's own dimensions, so the width and height
        // passed in only set the initial size.
        texture2D.LoadImage(data);
        return texture2D;
    }

    /// <summary>
    /// Any failure while reading or decoding is logged and turned into a false return with a null
    /// sprite; on success the sprite covers the whole texture with its pivot at the center.
    /// </summary>
    public static bool ReadSprite(string path, string imageID, int width, int height, out Sprite sprite)
    {
        try
        {
            Texture2D texture2D = ReadTexture2D(path, imageID, width, height);
            sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            return true;
        }
        catch (Exception ex)
        {
            Debug.Log("Failed to load sprite : " + ex);
            sprite = null;
            return false;
        }
    }

    public static void CreateDirectoryIfNotExists(string dirPath)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(dirPath);
        if (!directoryInfo.Exists)
        {
            directoryInfo.Create();
        }
    }
}
