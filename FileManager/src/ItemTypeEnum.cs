namespace FileManager
{
    /// <summary>
    /// What a browser row stands for; the browsers decide how a double-click navigates from it.
    /// </summary>
    enum ItemTypeEnum
    {
        Drive,
        Folder,
        File,
        Parent,
        SpecialFolder
    }
}
