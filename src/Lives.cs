using System.IO;
using UnityEngine;

/// <summary>
/// The lives file in Application.persistentDataPath, which keeps the player's lives between runs.
/// </summary>
public static class Lives
{
    public const int StartingLives = 3;

    private static string LivesFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "lives.dat"); }
    }

    public static bool DoesLivesFileExist()
    {
        return File.Exists(LivesFilePath);
    }

    public static int ReadLives()
    {
        return DoesLivesFileExist() ? int.Parse(File.ReadAllText(LivesFilePath)) : StartingLives;
    }

    public static void WriteLives(int lives)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(LivesFilePath, lives.ToString());
    }
}
