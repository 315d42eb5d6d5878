// Stand-in for the game's hidden-string table, which is not part of this project. No key is decoded:
// each one comes back as a marker, "[" + id + "]", so every asset name is missing art (see
// PlaceholderContentManager) and every hidden text shows as its key.
public static class StringTable
{
    public static string GetString(int id)
    {
        return "[" + id + "]";
    }
}
