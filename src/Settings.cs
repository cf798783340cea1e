/*
 * Shows the stored sound, vibration and notification settings as check or uncheck sprites on Image
 * toggles. Start paints each toggle from MyPref. Each set handler calls the matching MyPref setter
 * before reading the value back, so the sprite shows what is stored after that call. The second
 * notification toggle stores nothing and keeps its state only in its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    public Sprite check, uncheck;

    public Image sound, notification, notification2, vib;


    // Start is called before the first frame update
    void Start()
    {

        if (MyPref.getSound())
        {

            sound.sprite = check;
        }
        else
        {
            sound.sprite = uncheck;
        }

        if (MyPref.getVib())
        {


            vib.sprite = check;
        }
        else
        {

            vib.sprite = uncheck;

        }

        if (!MyPref.getNotification())
        {

            notification.sprite = uncheck;
        }
        else
        {

            notification.sprite = check;
        }
    }

    public void setSound()
    {

        MyPref.setSound();
        if (MyPref.getSound())
        {

            sound.sprite = check;
        }
        else
        {
            sound.sprite = uncheck;
        }
    }

    public void setVibr()
    {
        MyPref.setVib();
        if (MyPref.getVib())
        {


            vib.sprite = check;
        }
        else
        {

            vib.sprite = uncheck;

        }
    }

    public void setNotification()
    {

        MyPref.setNotification();
        if (!MyPref.getNotification())
        {

            notification.sprite = uncheck;
        }
        else
        {

            notification.sprite = check;
        }
    }

    public void setNotification2()
    {


        // The current sprite reference is this toggle's only state, so any sprite other than
        // check, including none, flips to check.
        if (notification2.sprite == check)
        {

            notification2.sprite = uncheck;
        }
        else
        {

            notification2.sprite = check;
        }
    }
}
