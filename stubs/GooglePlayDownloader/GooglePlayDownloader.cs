// Stand-in for Google's Play OBB Downloader plugin (global GooglePlayDownloader): expansion files
// exist only on Android devices, so this build has no external storage for them and nothing to
// download (the game's OBB check runs on Android only).
using System;

public static class GooglePlayDownloader
{
    /// <summary>The expansion file directory, or null when there is no external storage (as here).</summary>
    public static string GetExpansionFilePath() { return null; }

    public static string GetMainOBBPath(string expansionFilePath) { return null; }

    public static string GetPatchOBBPath(string expansionFilePath) { return null; }

    public static void FetchOBB()
    {
        Console.WriteLine("[GooglePlayDownloader] no expansion file download service in this build");
    }
}
