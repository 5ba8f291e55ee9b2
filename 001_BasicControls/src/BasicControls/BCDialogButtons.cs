namespace BasicControls
{
    /// <summary>
    /// Names of the BCDialog button sets.
    /// </summary>
    public static class BCDialogButtonType
    {
        public const int OK = BCDialog.OK;
    }

    /// <summary>
    /// Names of the BCDialog button sets, as message boxes name them.
    /// </summary>
    public static class BCMessageBoxButtons
    {
        public const int OK = BCDialog.OK;
    }
}
