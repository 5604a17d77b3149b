using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Allows to take screenshots at a fixed set of resolutions.
/// </summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
public class Paparazzi : MonoBehaviour
{
    public string resolutionDefPath = "resolutions.csv";

    private int[,] _resolutions;

    private void Awake()
    {
        // Read at startup from a path relative to the working directory; each line is
        // width,height.
        var lines = File.ReadAllLines(resolutionDefPath);
        _resolutions = new int[lines.Length, 2];

        for (int i = 0; i < lines.Length; i++)
        {
            var cells = lines[i].Split(',');

            int res;
            // A line that fails to parse leaves zeros in its row, and zero rows are skipped when
            // capturing.
            if (!int.TryParse(cells[0], out res)) continue;
            _resolutions[i, 0] = res;
            if (cells.Length < 2 || !int.TryParse(cells[1], out res)) continue;
            _resolutions[i, 1] = res;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            StartCoroutine(TakeScreenshot());
        }
    }

    private IEnumerator TakeScreenshot()
    {
        float timeScale = Time.timeScale;
        // Freezes gameplay so every capture shows the same moment; the previous scale is restored
        // afterwards.
        Time.timeScale = 0;

        for (var i = 0; i < _resolutions.GetLength(0); i++)
        {
            var width = _resolutions[i, 0];
            var height = _resolutions[i, 1];

            if (width == 0 || height == 0) continue;

            // set the desired resolution
            Screen.SetResolution(width, height, false);
            // The new size applies from the next frame, so the capture waits for it.
            yield return null;

            // Files are named by resolution, so a later capture at the same size overwrites the
            // earlier one.
            Application.CaptureScreenshot(string.Format("{0}x{1}.png", width, height));
            // The capture is taken at the end of this frame, before the next size is set.
            yield return null;
        }

        Time.timeScale = timeScale;
    }
}
