/*
 * Counts frames over half-second windows of real time and draws the result as a label across the
 * top of the screen, showing milliseconds per frame and frames per second. Awake raises the global
 * target frame rate, Update accumulates and closes windows, and OnGUI formats the latest rate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;




namespace GalraLio.MyGym.View
{
	public class fps : MonoBehaviour
	{
		private const float fpsMeasurePeriod = 0.5f;
		private float currentFps = 0.0f;
		private float deltaTime = 0.0f;
		private int counter = 9;
		private int triangles = 0;
		private int fpsAccumulator = 0;
		private float fpsNextPeriod = 0f;


		void Awake()
		{
			Application.targetFrameRate = 300;
		}

        void Start()
        {
            fpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
		}

		void Update()
		{
			fpsAccumulator++;
			if (Time.realtimeSinceStartup > fpsNextPeriod) {
				// Example: 31 frames in a 0.5 s window gives 31 / 0.5 = 62 fps.
				currentFps = fpsAccumulator/fpsMeasurePeriod;
				fpsAccumulator = 0;
                // Advancing by one period keeps the windows aligned. After a long stall, several
                // following frames each close a window holding about one frame.
                fpsNextPeriod += fpsMeasurePeriod;

			}
			// Before the first window closes currentFps is 0, so deltaTime becomes Infinity and
			// the label shows Infinity ms and 0 fps.
			deltaTime = 1.0f / currentFps;


        }

		void OnGUI()
		{
			int w = Screen.width, h = Screen.height;
			GUIStyle style = new GUIStyle();
			// With integer math and h = 1080, the label height and font size are 2160 / 50 = 43
			// px.
			Rect rect = new Rect(0, 0, w, h * 2 / 50);
			style.alignment = TextAnchor.UpperLeft;
			style.fontSize = h * 2 / 50;
			style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);

			float msec = deltaTime * 1000.0f;
			float fps = 1.0f / deltaTime;
			string text = string.Format("{0:0.0} ms ({1:0.} fps) tris : {2}K  (Detail : {3})", msec, fps, triangles/1000, counter);
			GUI.Label(rect, text, style);

		}

		


	}

}
