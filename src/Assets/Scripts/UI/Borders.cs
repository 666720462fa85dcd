/*
 * Shows a top and a bottom border bar from one shared instance, which is loaded from the "Borders"
 * resource on first use, and slides the bars in or out, then calls a callback. Open and
 * OpenWithoutFade create or reactivate the instance, store the callback and place the bars. Close
 * slides the bars out and deactivates the object. All three calls share the static instance and
 * its single stored callback.
 */
using UnityEngine;
using System.Collections;

public class Borders : MonoBehaviour
{
    public delegate void BordersDone();

    public int borderHeight = 50;
    /// <summary>
    /// Shared by every static call and created lazily by the first Open.
    /// </summary>
    static Borders _instance;
    private GUITexture top, bottom;

    private BordersDone bordersDone;

    public Texture2D borderTexture;

    protected void Awake()
    {
        // SetInsets and Fade rely on both bars being found here by child name.
        foreach (Transform child in transform)
        {
            if (child.name == "Top")
                top = child.guiTexture;
            if (child.name == "Bottom")
                bottom = child.guiTexture;
        }
    }

    public static void Open(BordersDone callback)
    {
        if (_instance == null)
        {
            //Instantiate
            _instance = ((Borders)((GameObject)Instantiate(Resources.Load("Borders"), Vector3.zero, Quaternion.identity)).GetComponent(typeof(Borders)));
        }
        else
        {
            _instance.gameObject.SetActiveRecursively(true);
        }

        _instance.bordersDone = callback;

        _instance.SetInsets();

        // Stops an unfinished Close fade so it cannot deactivate the object after it reopens.
        _instance.StopAllCoroutines();
        _instance.StartCoroutine(_instance.Fade(true));
    }

    public static void OpenWithoutFade(BordersDone callback)
    {
        if (_instance == null)
        {
            //Instantiate
            _instance = ((Borders)((GameObject)Instantiate(Resources.Load("Borders"), Vector3.zero, Quaternion.identity)).GetComponent(typeof(Borders)));
        }
        else
        {
            _instance.gameObject.SetActiveRecursively(true);
        }

        _instance.bordersDone = callback;

        _instance.SetInsets();

        _instance.StopAllCoroutines();
        if (callback != null)
            callback();
    }

    public void SetInsets()
    {
        // On a 600-pixel-high screen with borderHeight 50, the top bar spans y 550 to 600.
        top.pixelInset = new Rect(0, Screen.height - borderHeight, Screen.width + 10, borderHeight);
        bottom.pixelInset = new Rect(0, 0, Screen.width + 10, borderHeight);
    }

    public static void Close(BordersDone callback)
    {
        // If the object was never opened or is already hidden, nothing happens and the callback is
        // not called.
        if(_instance != null && _instance.gameObject.active)
        {
            _instance.bordersDone = callback;
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.Fade(false));
        }
    }

    IEnumerator Fade(bool fadeIn)
    {
        //Ensure we are immediatley positioned properly
        if (fadeIn)
        {
            top.pixelInset = new Rect(0, Screen.height - borderHeight, Screen.width + 10, borderHeight);
            bottom.pixelInset = new Rect(0, -borderHeight, Screen.width, borderHeight);
        }

        // Each frame the offset grows by deltaTime times borderHeight, so a slide takes about one
        // second for any height.
        for (float i = 0; i < borderHeight; i += Time.deltaTime * borderHeight)
        {
            // Fading in moves the offset from 0 up to the height, and fading out reverses it.
            float adjust = (fadeIn) ? i : borderHeight - i;
            top.pixelInset = new Rect(0, Screen.height - adjust, Screen.width + 10, borderHeight);
            bottom.pixelInset = new Rect(0, -borderHeight + adjust, Screen.width + 10, borderHeight);

            yield return null;
        }

        //Ensure we are finished properly
        if (fadeIn)
        {
            top.pixelInset = new Rect(0, Screen.height - borderHeight, Screen.width + 10, borderHeight);
            bottom.pixelInset = new Rect(0, 0, Screen.width + 10, borderHeight);
        }

        if (bordersDone != null)
            bordersDone();

        // Deactivation comes after the callback, so the callback still runs on an active object.
        if (!fadeIn)
            gameObject.SetActiveRecursively(false);
    }
}
