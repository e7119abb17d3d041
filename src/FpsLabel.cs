/*
 * Measures the frame rate. Update adds each frame's instantaneous rate (timeScale divided by
 * deltaTime) and counts the frame. Every 0.1 seconds, the FPS coroutine averages these into
 * theFrameRate and a one-decimal sFPS string, then resets both totals.
 */
using System.Collections;

using UnityEngine;

public class FpsLabel : MonoBehaviour
{
    public tk2dTextMesh TextFps;
    public float theFrameRate;
    public string sFPS = "";
    private float frequency = 0.1f;
    private int nbDecimal = 1;
    private float accum;
    private int frames;

    private void Start()
    {
        StartCoroutine( FPS() );
    }

    private void Update()
    {
        // A frame with zero deltaTime adds 0 but is still counted, which lowers the average.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;
    }

    private IEnumerator FPS()
    {
        //Infinite loop executed every "frequency" secondes.
        while ( true )
        {
            //Get the framerate
            var frameRate = frames > 0 ? accum / frames : 0;
            theFrameRate = frameRate;
            sFPS = frameRate.ToString( "f" + Mathf.Clamp( nbDecimal, 0, 10 ) );

            //Reset the values.
            accum = 0;
            frames = 0;

            yield return new WaitForSeconds( frequency );
        }
    }
}
