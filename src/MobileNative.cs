using UnityEngine;

public class MobileNative
{
	public static bool m_Initialized = false;

    private static void Init()
    {
        // Init hands the current Unity activity to the native plugin before any sharing call, and
        // it runs only once per session.
        var _PlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var _Activity = _PlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        var _MainActivity = new AndroidJavaClass("com.valdemex.androidnative.MainActivity");
        _MainActivity.CallStatic("setCurrentActivity", _Activity);

        m_Initialized = true;
    }

    /// <summary>
    /// Open an intent to share and picture
    /// </summary>
    public static void ShareImageAndText(string title, string message, Texture2D image, string url = null) {
        
	    // Sharing needs the plugin to hold an activity, so initialise lazily on the first share.
	    if(m_Initialized == false) 
	    {
		    Init();
	    }
        // convert image to byte array
        byte[] bytes = image.EncodeToPNG();

		// The url argument is never passed to Java; only the title, the message and the PNG bytes
		// are sent.
		AndroidJavaClass _SharingClass = new AndroidJavaClass("com.valdemex.androidnative.Sharing");

        // call java method passing title message and byte array of the image
        _SharingClass.CallStatic("shareImageAndText", title, message, bytes);
        _SharingClass.Dispose();
    }

}
