// Stand-in for Prime31's Android plugins: GoogleCloudMessaging (push registration), Etcetera (native alert
// dialogs) and PlayGameServices (sign-in). This host is no device: there is no push service, so registration
// fails; an alert is written to the log and waits for EtceteraAndroidManager.alertButtonClicked (a test's call,
// as the device's answer); no one is ever signed in.
using System;
using UnityEngine;

public static class GoogleCloudMessaging
{
    /// <summary>Asks for a push registration id; without a push service this fails at once.</summary>
    public static void register(string senderId)
    {
        GoogleCloudMessagingManager.registrationFailed("SERVICE_NOT_AVAILABLE");
    }

    /// <summary>Delivers notifications that came while the app was closed: none come here.</summary>
    public static void checkForNotifications() { }
}

public static class GoogleCloudMessagingManager
{
    public static event Action<string> registrationSucceededEvent;
    public static event Action<string> registrationFailedEvent;

    /// <summary>The device's answer: a registration id.</summary>
    public static void registrationSucceeded(string registrationId)
    {
        if (registrationSucceededEvent != null) registrationSucceededEvent(registrationId);
    }

    /// <summary>The device's answer: an error.</summary>
    public static void registrationFailed(string error)
    {
        if (registrationFailedEvent != null) registrationFailedEvent(error);
    }
}

public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log("EtceteraAndroid alert: " + title + " / " + message + " [" + positiveButton + "]");
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid alert: " + title + " / " + message + " [" + positiveButton + "] [" + negativeButton + "]");
    }
}

public static class EtceteraAndroidManager
{
    /// <summary>Raised with the text of the button pressed on an alert.</summary>
    public static event Action<string> alertButtonClickedEvent;

    /// <summary>The device's answer: the user pressed the button with this text.</summary>
    public static void alertButtonClicked(string button)
    {
        if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
    }
}

public static class PlayGameServices
{
    public static bool isSignedIn() { return false; }
}
