namespace WelbeVel.IO
{
    /// <summary>
    /// What a BinarySave is doing, or waiting to do.
    /// </summary>
    public enum IOState
    {
        None,
        Loading,
        Saving
    }
}
