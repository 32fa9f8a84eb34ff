namespace MagicalFinder
{
    /// <summary>
    /// What IPlatformUniqueUtility.ShowPasswordDialog returns: whether OK was pressed, and the text typed.
    /// </summary>
    public struct PasswordDialogResult
    {
        public bool OK;
        public string Password;
    }
}
