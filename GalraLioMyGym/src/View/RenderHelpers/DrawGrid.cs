/*
 * Draws a flat grid of lines on the local XZ plane through the required LineSetRenderer and tints
 * it through the renderer's material property block. Size setters rebuild the lines only when a
 * value actually changes. Colour can be set at once or tweened with LeanTween. The component's
 * enabled flag follows whether the final colour has visible alpha, and OnEnable/OnDisable copy
 * that flag onto the renderer.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.RenderHelpers
{
    [AddComponentMenu("Kingdom/View/Render Helpers/Draw Grid")]
    [RequireComponent(typeof(LineSetRenderer))]
    [DisallowMultipleComponent]
    public class DrawGrid : MonoBehaviour
    {
        public int sizeX = 0;
        public int sizeY = 0;
        public float cellSize = 1;
        public Color color = new Color();

        /// <summary>
        /// Fetched in Awake; the null checks below cover calls that arrive before Awake has run.
        /// </summary>
        private LineSetRenderer lineSetRenderer;
        
        private void Awake()
        {
            lineSetRenderer = GetComponent<LineSetRenderer>();
        }

        private void Start()
        {
            UpdateLines();
            UpdateColor();
        }

        private void OnEnable()
        {
            if (lineSetRenderer != null)
            {
                lineSetRenderer.enabled = true;
            }
        }
        
        private void OnDisable()
        {
            if (lineSetRenderer != null)
            {
                lineSetRenderer.enabled = false;
            }
        }

        public void SetSize(int sizeX, int sizeY)
        {
            if (this.sizeX != sizeX || this.sizeY != sizeY)
            {
                this.sizeX = sizeX;
                this.sizeY = sizeY;
                UpdateLines();
                UpdateColor();
            }
        }
        
        /// <summary>
        /// cellSize is compared exactly, so any float difference triggers a rebuild.
        /// </summary>
        public void SetSize(int sizeX, int sizeY, float cellSize)
        {
            if (this.sizeX != sizeX || this.sizeY != sizeY || cellSize != this.cellSize)
            {
                this.cellSize = cellSize;
                this.sizeX = sizeX;
                this.sizeY = sizeY;
                UpdateLines();
                UpdateColor();
            }
        }

        /// <summary>
        /// With a positive time, the grid is enabled and snapped to fromColor, and OnTweenComplete
        /// disables it if the end colour is transparent. Animate(opaque, clear, 0.5) therefore
        /// keeps the grid visible for the whole fade. A zero or negative time jumps straight to
        /// toColor.
        /// </summary>
        public void Animate(Color fromColor, Color toColor, float time)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            
            if (time > 0)
            {
                enabled = true;
                color = fromColor;
                // Cancels any running tween on this object so that two tweens do not write the
                // colour in turn.
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, fromColor, toColor, time).setOnUpdate(OnTweenUpdate)
                    .setOnComplete(OnTweenComplete);
            }
            else
            {
                color = toColor;
                enabled = color.a > Mathf.Epsilon;
            }

            UpdateColor();
        }

        public void SetColor(Color color)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            
            // Without this, a running Animate tween would overwrite the new colour on its next
            // update.
            LeanTween.cancel(gameObject);
            this.color = color;
            enabled = color.a > Mathf.Epsilon;
            UpdateColor();
        }

        private void OnTweenUpdate(Color color)
        {
            this.color = color;
            UpdateColor();
        }

        private void OnTweenComplete()
        {
            enabled = color.a > Mathf.Epsilon;
        }

        private void UpdateColor()
        {
            if (lineSetRenderer != null)
            {
                lineSetRenderer.materialPropertyBlock.SetColor("_Color", color);
            }
        }
        
        private void UpdateLines()
        {
            if (lineSetRenderer != null)
            {
                // A non-positive size or a near-zero cell size clears the renderer instead of
                // drawing.
                if (sizeX > 0 && sizeY > 0 && cellSize > Mathf.Epsilon)
                {
                    // The grid needs sizeX+1 lines along Z plus sizeY+1 along X; a 3x2 grid needs
                    // 4+3=7.
                    int linesCount = sizeX + sizeY + 2;
                    lineSetRenderer.Reset(linesCount);

                    // Each line runs along Z at x=i*cellSize; with sizeY=2 and cellSize=1.5 the
                    // lines are 3 units long.
                    for (int i = 0; i <= sizeX; i++)
                    {
                        lineSetRenderer.AddLine(
                            new Vector3(i * cellSize, 0, 0),
                            new Vector3(i * cellSize, 0, sizeY * cellSize),
                            0.0f);
                    }

                    for (int i = 0; i <= sizeY; i++)
                    {
                        lineSetRenderer.AddLine(
                            new Vector3(0, 0, i * cellSize),
                            new Vector3(sizeX * cellSize, 0, i * cellSize),
                            0.0f);
                    }

                    // Called once, after all AddLine calls for the current size.
                    lineSetRenderer.Finish();
                }
                else
                {
                    lineSetRenderer.Reset(0);
                }
            }
        }
    }
}
