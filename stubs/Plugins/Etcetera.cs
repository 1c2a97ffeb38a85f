// Stand-in for Prime31 Etcetera for Android (native alerts, toasts, mail and the photo gallery): an alert
// prints and answers at once with its first button; the photo gallery is a folder under the data folder.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroid
{
    /// <summary>The device's photo gallery: a folder under the data folder.</summary>
    public static string GalleryFolder
    {
        get
        {
            string tData = Application.persistentDataPath;
            return Path.Combine(tData.Substring(0, tData.IndexOf("Android")), "DCIM", "Gallery");
        }
    }

    public static void initTTS() { }
    public static void setAlertDialogTheme(int theme) { }

    public static void showAlert(string title, string message, string positiveButton) => showAlert(title, message, positiveButton, null);
    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid.showAlert: " + title + " | " + message + " | [" + positiveButton + "]" + (negativeButton != null ? " [" + negativeButton + "]" : ""));
        EtceteraAndroidManager.alertButtonClickedEvent?.Invoke(positiveButton);
    }

    public static void showToast(string text, bool useShortDuration) => Debug.Log("EtceteraAndroid.showToast: " + text);

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath) =>
        Debug.Log("EtceteraAndroid.showEmailComposer: " + toAddress + " | " + subject + " | " + attachmentFilePath);

    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        if (!File.Exists(pathToPhoto)) return false;
        Directory.CreateDirectory(GalleryFolder);
        File.Copy(pathToPhoto, Path.Combine(GalleryFolder, title + Path.GetExtension(pathToPhoto)), true);
        return true;
    }

    /// <summary>Picks the newest picture of the gallery, or cancels when it has none.</summary>
    public static void promptForPictureFromAlbum(string name)
    {
        string tPicked = Directory.Exists(GalleryFolder) ? Directory.GetFiles(GalleryFolder).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault() : null;
        if (tPicked != null) EtceteraAndroidManager.albumChooserSucceededEvent?.Invoke(tPicked);
        else EtceteraAndroidManager.albumChooserCancelledEvent?.Invoke();
    }
}

public static class EtceteraAndroidManager
{
    public static Action<string> alertButtonClickedEvent;
    public static Action alertCancelledEvent;
    public static Action<string> albumChooserSucceededEvent;
    public static Action albumChooserCancelledEvent;
}
