namespace AIO_App.Helpers
{
    /// <summary>
    /// Has no members; MainPage imports it with "using static".
    /// </summary>
    public static class ThumbNailHelper
    {
    }
}
