/*
 * Splash screen with a loading bar, a version label and a rotating tip. Show and Hide move through
 * a four-value state. When the splashBG child has a tween, they pass through Showing or Hiding,
 * and the tween's completion calls DoShow or DoHide, which set the final state and run the
 * caller's callback. Without the tween, or with forceImmediate, that final step runs at once. A
 * coroutine, started in Start and on each Show, swaps the initial tip for a random localized one.
 */
using System;
using System.Collections;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
  public class SplashScreenView : UIGenericMonoBehaviour
  {
    private SplashScreenView.State state;

    /// <summary>
    /// Null hides the label. Empty shows the localized idLoadingBar text, and anything else is
    /// shown as given.
    /// </summary>
    public string progressText
    {
      set
      {
        if (value != null)
          this.genericView.SetText("txtProgress", value == string.Empty ? GalraLio.MyGym.Data.Loc.Get("idLoadingBar") : value);
        this.genericView.SetActive("txtProgress", value != null);
      }
    }

    /// <summary>
    /// Null keeps the current text and turns the label's LocalizationHelper on. Other text is set
    /// and the helper is switched off.
    /// </summary>
    public string tipText
    {
      set
      {
        if (value != null)
          this.genericView.SetText("txtTip", value);
        this.genericView.GetComponent<LocalizationHelper>("txtTip").enabled = value == null;
      }
    }

    public bool tipOn
    {
      set => this.genericView.SetActive("txtTip", value);
    }

    public string versionText
    {
      get
      {
        Text versionLabel = this.genericView.GetComponent<Text>("txtVersion");
        return versionLabel == null ? string.Empty : versionLabel.text;
      }
      set
      {
        if (value == null)
          return;
        this.genericView.SetText("txtVersion", value);
      }
    }

    public bool progressOn
    {
      set => this.genericView.SetActive("sliderProgress", value);
    }

    public float progressValue
    {
      set => this.genericView.SetSliderValue("sliderProgress", value);
    }

    /// <summary>
    /// Uses the label's own text as a format string, so a label reading "v{0}" becomes "v" followed
    /// by Application.version.
    /// </summary>
    private void Awake() => this.versionText = string.Format(this.versionText, Application.version);

    /// <summary>
    /// Before Start runs, the state holds its default value, Hidden.
    /// </summary>
    private void Start()
    {
      this.state = SplashScreenView.State.Shown;
      this.StartCoroutine(this.SetRandomSplashTipJob());
    }

    public void Show(Action onComplete = null, bool forceImmediate = false)
    {
      // Any state but Shown, including a show already in progress, starts a new show. When the
      // state is Shown, only the callback runs.
      if (this.state != SplashScreenView.State.Shown)
      {
        this.tipOn = false;
        this.gameObject.SetActive(true);
        this.transform.parent.gameObject.SetActive(true);
        this.StartCoroutine(this.SetRandomSplashTipJob());
        LeanTweenTransform splashTween = this.genericView.GetComponent<LeanTweenTransform>("splashBG");
        if (!forceImmediate && splashTween != null)
        {
          // Cancels tween 0, the one Hide runs, before running tween 1.
          splashTween.CancelTween(0);
          this.state = SplashScreenView.State.Showing;
          splashTween.RunTween(1, () => this.DoShow(onComplete));
        }
        else
          this.DoShow(onComplete);
      }
      else
      {
        if (onComplete != null)
          onComplete();
      }
    }

    public void Hide(Action onComplete = null, bool forceImmediate = false)
    {
      if (this.state != SplashScreenView.State.Hidden)
      {
        this.progressOn = false;
        this.tipOn = false;
        LeanTweenTransform splashTween = this.genericView.GetComponent<LeanTweenTransform>("splashBG");
        if (!forceImmediate && splashTween != null)
        {
          splashTween.CancelTween(1);
          this.state = SplashScreenView.State.Hiding;
          splashTween.RunTween(0, () => this.DoHide(onComplete));
        }
        else
          this.DoHide(onComplete);
      }
      else
      {
        if (onComplete != null)
          onComplete();
      }
    }

    private void DoShow(Action onComplete)
    {
      this.state = SplashScreenView.State.Shown;
      if (onComplete != null)
        onComplete();
    }

    /// <summary>
    /// The parent stays active, and Show activates it again along with this object.
    /// </summary>
    private void DoHide(Action onComplete)
    {
      this.gameObject.SetActive(false);
      this.state = SplashScreenView.State.Hidden;
      if (onComplete != null)
        onComplete();
    }

    private IEnumerator SetRandomSplashTipJob()
    {
      // A null tip turns the label's localization back on until the random tip arrives.
      this.tipText = null;
      this.tipOn = true;
      yield return null;
      if (this.splashScreenTipDelay > 0f)
        yield return new WaitForSeconds(this.splashScreenTipDelay);
      string tip = this.SelectRandomTip("LoadingTipFormat", "LoadingTipMessage");
      if (tip != null)
        this.tipText = tip;
    }

    /// <summary>
    /// Returns an empty string when no message key has the prefix.
    /// </summary>
    private string SelectRandomTip(string formatLocKey, string messageLocKeyPrefix)
    {
      int count = GalraLio.MyGym.Data.Loc.CountWithPrefix(messageLocKeyPrefix);
      // Picks one of count prefixed messages, index 0 to count-1, and inserts it into the format
      // string.
      return count <= 0 ? string.Empty : GalraLio.MyGym.Data.Loc.Get(formatLocKey, GalraLio.MyGym.Data.Loc.GetWithPrefix(messageLocKeyPrefix, UnityEngine.Random.Range(0, count)));
    }

    [Tooltip("Delay after which initial hint message is replaced with a random hint.")]
    [SerializeField]
    protected float splashScreenTipDelay = 1f;

    private enum State
    {
      Hidden,
      Showing,
      Hiding,
      Shown,
    }
  }
}
