namespace CydeRio
{
    /// <summary>
    /// Callback type taking one flag, useTempAccountAnyway, and returning nothing.
    /// </summary>
    public delegate void LogInWithTempUser(bool useTempAccountAnyway);
}
