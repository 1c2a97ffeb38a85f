// Stand-in for the studio's Android bridge (RenreRiaAndroid): the system language is English, and there is
// no share sheet, so whoever waits for a share result is told at once that it was cancelled.
using System;

public static class RenreRiaAndroid
{
    public static string GetCurrentLanguage() => "en_US";

    public static event Action shareContentSucceeded;
    static Action sCancelled;
    public static event Action shareContentCancelled
    {
        add { sCancelled += value; value(); }
        remove { sCancelled -= value; }
    }
    public static event Action<string> shareContentFailed;
}
