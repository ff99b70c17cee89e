// Stand-in for the Kiip Unity plugin (global Kiip): the component that holds the session and the
// segmentation properties, and the static events the game listens to. There is no reward network
// here: a saved moment finishes with no reward unlocked, and a poptart is never shown.
using System;
using UnityEngine;

public class Kiip : MonoBehaviour
{
    public class Content
    {
        public Content(string momentId, int quantity, string transactionId, string signature)
        {
            this.momentId = momentId;
            this.quantity = quantity;
            this.transactionId = transactionId;
            this.signature = signature;
        }

        public string momentId;
        public int quantity;
        public string transactionId;
        public string signature;
    }

    public static Kiip instance { get; private set; }

    public static event Action sessionStartedEvent;
    public static event Action<string> sessionFailedToStartEvent;
    public static event Action<bool> onSaveMomentFinishedEvent;
    public static event Action<string> onSaveMomentFailedEvent;
    public static event Action<Content> onContentEvent;
    public static event Action onShowNotificationEvent;
    public static event Action onClickNotificationEvent;
    public static event Action onDismissNotificationEvent;
    public static event Action onShowModalEvent;
    public static event Action onDismissModalEvent;
    public static event Action onShowPoptartEvent;
    public static event Action onDismissPoptartEvent;
    public static event Action onVideoShowEvent;
    public static event Action onVideoDismissEvent;
    public static event Action onVideoFinishedEvent;

    public DateTime birthday { get; set; }
    public string userId { get; set; }
    public string email { get; set; }
    public string gender { get; set; }

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
        if (sessionStartedEvent != null) sessionStartedEvent();
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static void saveMoment(string momentId) { saveMoment(momentId, 0.0); }

    /// <summary>Records the moment; no reward network answers, so it finishes with nothing unlocked.</summary>
    public static void saveMoment(string momentId, double value)
    {
        Console.WriteLine("[Kiip] moment " + momentId + (value != 0.0 ? " value " + value : ""));
        if (onSaveMomentFinishedEvent != null) onSaveMomentFinishedEvent(false);
    }

    /// <summary>
    /// The reward network unlocking content for a saved moment, as the SDK calls back. There is no
    /// reward network here: only a test may call this.
    /// </summary>
    public static void TestContentUnlocked(Content content)
    {
        if (onContentEvent != null) onContentEvent(content);
    }

    /// <summary>There is never a poptart to show.</summary>
    public static void showPoptart()
    {
        Console.WriteLine("[Kiip] no poptart to show");
    }
}
