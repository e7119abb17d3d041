// Stands in for the desktop's system file picker (the "open file" dialog a PC build shows for a picture): the player's
// choice is the file that the host's typed command `pick PATH` names. OpenFile hands it over once; with none chosen it
// answers as a cancelled dialog does, with an empty string.
public static class FilePicker
{
    private static string chosen = "";

    /// <summary>The host: the file the player picks in the dialog.</summary>
    public static void Choose(string path)
    {
        chosen = path ?? "";
    }

    /// <summary>The dialog: the chosen file's path, or "" when cancelled.</summary>
    public static string OpenFile()
    {
        string path = chosen;
        chosen = "";
        return path;
    }
}
