/*
 * Plays the game's sound effects through four AudioSources and does nothing while
 * MyPref.getSound() is false. The ladder, snake and dice sources are checked with isPlaying first,
 * so a repeated call while one is playing does not restart it. Their stop methods skip the sound
 * setting, so they still silence a source after sound is turned off. The short clips all share one
 * source through PlayOneShot.
 */
using UnityEngine;

public class SoundMGR : MonoBehaviour
{
    public AudioSource music,source,snake,ladder;
    public AudioClip click, win,puck,marnewali, inSound;


    public void playLadder() {         if (MyPref.getSound())
        {
            if (!ladder.isPlaying)
            {
                ladder.Play();

            }         } }
    public void stopLadder() {
    }


    public void playSnake()
    {
        if (MyPref.getSound())
        {

            if (!snake.isPlaying)
            {
                snake.Play();

            }
        }
    }
    public void stopSnake()
    {
        if (snake.isPlaying)
        {
            snake.Stop();
        }
    }

    public void playDices()
    {
        if (MyPref.getSound())
        {

            if (!music.isPlaying)
            {

                music.Play();
            }
        }
    }
    public void stopDices()
    {
        if (music.isPlaying)
        {

            music.Stop();
        }
    }
    public void playWin()
    {
        if (MyPref.getSound())
        {

            source.PlayOneShot(win);
        }
    }
    public void playIN()
    {
        if (MyPref.getSound())
        {

            source.PlayOneShot(inSound);
        }
    }
    public void playClick()
    {
        if (MyPref.getSound())
        {
            source.PlayOneShot(click);
        }
    }
    /// <summary>
    /// Stopping the shared source first cuts off any clip already playing on it, such as one from
    /// playWin or playClick, so this clip is heard alone.
    /// </summary>
    public void playPuck()
    {
        if (source.isPlaying)
        {

            source.Stop();
        }

        if (MyPref.getSound())
        {
            source.PlayOneShot(puck);
        }
    }
    public void playMarneWali()
    {
        if (source.isPlaying)
        {

            source.Stop();
        }
        if (MyPref.getSound())
        {
            source.PlayOneShot(marnewali);
        }
    }
}
