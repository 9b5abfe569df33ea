/*
 * Shows progress through the waves on a row of pips. AdvanceWave plays an X animation over the
 * next pip, then after one second hides that pip and either moves the marker image onto it or
 * hides the whole indicator. CurrentWave is incremented right after the animation starts, so when
 * OnAnimationComplete and its callback run, CurrentWave-1 is the pip just crossed.
 */
using UnityEngine.UI;
using UnityEngine;

public class WaveIndicator : MonoBehaviour
{
    public GameObject Contents;
    public float SpaceCatSpeed = 1.0f;
    public Animator XAnimation;
    public Image SpaceCatImage;
    public GameObject[] Pips;

    private delegate void OnAnimComplete();
    private OnAnimComplete AnimCompleteCallback;

    /// <summary>
    /// Starts at 1; ResetWaveCount sets it back.
    /// </summary>
    private int CurrentWave = 1;

    void Start()
    {
        if (Pips == null || Pips.Length != 4)
        {
            return;
        }
    }

    public void SetWaveImage(int a_wave, Sprite a_sprite)
    {
        if(a_sprite == null)
        {
            return;
        }
        if(a_wave < 0 || a_wave >= Pips.Length)
        {
            Platform.Logging.Logger.LogError("WaveIndicator", "Invalid wave requested. Requested: " + a_wave + "  total available wave pips: " + Pips.Length);
            return;
        }

        Image pipImage = Pips[a_wave].GetComponentInChildren<Image>();

        if(pipImage == null)
        {
            Platform.Logging.Logger.LogError("WaveIndicator", "Pip image is null! for pip in position " + a_wave);
            return;
        }

        pipImage.sprite = a_sprite;
    }

    public void Show()
    {
        Contents.SetActive(true);
    }

    /// <summary>
    /// Example: with CurrentWave 1 the X goes on Pips[1] and CurrentWave becomes 2; one second
    /// later Pips[1] is hidden and the marker moves there. The third call hides the indicator;
    /// later calls only increase the count.
    /// </summary>
    public void AdvanceWave()
    {
        switch(CurrentWave)
        {
            case 1:
                DoXAnimation(CurrentWave, MoveSpaceCat);
            break;

            case 2:
                DoXAnimation(CurrentWave, MoveSpaceCat);
            break;

            case 3:
            DoXAnimation(CurrentWave, Hide);
            break;
        }

        ++CurrentWave;
    }

    public void MoveSpaceCat()
    {
        if(Pips != null && CurrentWave-1 >= 0 && CurrentWave-1 < Pips.Length && Pips[CurrentWave-1] != null)
        {
            SpaceCatImage.gameObject.transform.position = Pips[CurrentWave-1].transform.position;
        }
    }
    
    void DoXAnimation(int a_wave, OnAnimComplete a_callback = null)
    {
        XAnimation.gameObject.SetActive(true);
        XAnimation.transform.SetParent(Pips[a_wave].transform, false);
        // Callbacks queued before the one-second Invoke fires all run once together, then the
        // delegate is cleared.
        if (a_callback != null) AnimCompleteCallback += a_callback;
        Invoke("OnAnimationComplete", 1f);
    }

    public void OnAnimationComplete()
    {
        XAnimation.gameObject.SetActive(false);
        // Index 0 is excluded, so the first pip stays visible after ResetWaveCount's animation.
        if (Pips != null && CurrentWave-1 > 0 && CurrentWave-1 < Pips.Length && Pips[CurrentWave-1] != null)
        {
            Pips[CurrentWave-1].SetActive(false);
        }

        if (AnimCompleteCallback != null)
        {
            AnimCompleteCallback();
            AnimCompleteCallback = null;
        }
    }

    public void Hide()
    {
        Contents.SetActive(false);
    }

    /// <summary>
    /// Reactivates all pips, places the marker on the first pip and plays the X there.
    /// </summary>
    public void ResetWaveCount()
    {
        CurrentWave = 1;
        foreach (GameObject pip in Pips) pip.SetActive(true);
        MoveSpaceCat();
        DoXAnimation(0, MoveSpaceCat);
    }
}
