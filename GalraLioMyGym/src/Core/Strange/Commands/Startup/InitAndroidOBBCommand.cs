/*
 * Makes sure the game's Android expansion (OBB) resources can be loaded before startup continues.
 * Execute retains the command and loops. Each pass probes a bundled check resource, and when that
 * is missing it works out why: it downloads the main OBB, asks for storage permissions, or
 * launches a plugin activity and waits for the app to pause and resume, then probes again. Pause
 * state arrives through ApplicationPausedSignal into isPausedNow, which the waits poll. Success
 * releases the command. Each unrecoverable case shows a modal whose quit button fails the command
 * and quits, opening the store first when a reinstall is needed.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using GalraLio.MyGym.Core.PlatformSpecific;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.View.UI;
    using UnityEngine;
    using strange.extensions.command.impl;
    using Debug = GalraLio.Debug;

    public class InitAndroidOBBCommand : Command
    {
        /// <summary>
        /// Name of a TextAsset under Resources; finding it with non-null text counts as proof that
        /// resources are loadable.
        /// </summary>
        private static readonly string resNameToCheckAvailability = "res_check";
        /// <summary>
        /// Storage permissions checked, and requested if missing, on API level 23 and above when
        /// the OBB file cannot be opened.
        /// </summary>
        private static readonly string[] neededPermissions = { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };
        /// <summary>
        /// Java class whose static Launch method is called with the current Unity activity when the
        /// OBB file is readable but not mounted.
        /// </summary>
        private static readonly string dummyActivityClassName = "com.galralio.reloadobbplugin.DummyActivity";

        /// <summary>
        /// Set by OnApplicationPausedSignal and polled by the wait loops in Execute.
        /// </summary>
        private bool isPausedNow;

        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        [Inject]
        public IStoreOpener StoreOpener { get; set; }

        [Inject]   
        public QuitFromApp QuitFromApp { get; set; }

        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        public override async void Execute()
        {
            // Returning before Retain lets the command complete at once on other platforms.
            if (Application.platform != RuntimePlatform.Android)
            {
                return; // runs only on Android
            }

            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);

            // Read once; it is 0 when the JNI lookup fails, which makes the check against 23 below
            // skip the permission request.
            var androidAPILevel = GetAndroidSDKLevel();

            // Held until resources are found; the error branches never release, leaving completion
            // to Fail in the modal callback.
            Retain();

            while (true)
            {
                Debug.Log(string.Format("OS: {0} (API level: {1}). Current application data path: '{2}'.", SystemInfo.operatingSystem, androidAPILevel, Application.dataPath));

                // Checked first on every pass, so each continue and each finished wait retries
                // from here.
                if (IsResourcesAvailable)
                {
                    Debug.Log("Resources are seems to be available...");
                    Release();
                    break;
                }

                // A dataPath ending in .obb means Unity already runs from the mounted OBB, so a
                // missing check resource cannot be fixed by this loop and a reinstall is
                // requested.
                if (IsOBBFileMounted)
                {
                    Debug.LogError(string.Format("OBB file is mounted but resources are not available (cannot find mandatory resource named '{0}'). Application must be reinstalled.", resNameToCheckAvailability));
                    NotifyUserAboutError("CannotContinue", true);
                    break;
                }

                var obbDirectory = ObbDirectory;
                // A null directory means external storage is unavailable; the user can only quit,
                // with no store redirect.
                if (obbDirectory == null)
                {
                    Debug.LogError("Android external storage directory is not mounted. Cannot continue, it must be mounted first!");
                    NotifyUserAboutError("ExternalDirNotMounted", false);
                    break;
                }

                var obbFilePath = GetOBBFilePath(obbDirectory, OBBFileType.Main);
                if (obbFilePath != null)
                {
                    // Opening the file for reading decides between the mount attempt and the
                    // permission path.
                    if (IsOBBFileAccessible(obbFilePath))
                    {
                        // If the app is already paused, the command waits for resume in 50 ms
                        // steps and rechecks instead of launching the activity again.
                        if (isPausedNow)
                        {
                            do
                            {
                                await Task.Delay(50);
                            }
                            while (isPausedNow);
                            Debug.Log(string.Format("OBB Main file seems to be available and accessible (but not mounted): '{0}'.\nAlready paused, will check for resources again...", obbFilePath));
                        }
                        else
                        {
                            Debug.Log(string.Format("OBB Main file seems to be available and accessible (but not mounted): '{0}'.\nWill invoke DummyActivity, so Unity mounts it...", obbFilePath));
                            // Launching the activity is expected to pause the app; the loop checks
                            // every 2000 ms and leaves once isPausedNow is false. If no pause has
                            // arrived by the first check, it leaves after 2 s.
                            RunDummyActivity();
                            do
                            {
                                await Task.Delay(2000);
                            }
                            while (isPausedNow);
                            Debug.Log("Dummy Activity finished, trying to check for resources again...");
                        }
                    }
                    else
                    {
                        // Permissions are requested only from API level 23 on; below that, or when
                        // all are already granted, an unreadable file falls through to the
                        // reinstall error.
                        if (androidAPILevel >= 23) // M
                        {
                            var permissionsInfo = AndroidPermissionsRequester.GetPermissionsState(neededPermissions);
                            var pendingPermissionsCount = permissionsInfo.Count(pi => !pi.granted);
                            if (pendingPermissionsCount > 0)
                            {
                                Debug.Log(string.Format("OBB file exists but is not accessible (permissions problem): '{0}'.\nwill request missing permissions: {1}.", obbFilePath, string.Join(",", permissionsInfo.Where(pi => !pi.granted).Select(pi => pi.name).ToArray())));
                                // The explanation dialog is awaited, so the system permission
                                // request comes only after the user dismisses it.
                                await ModalConfirmWindow.QueueModalConfirmMessageAsync(
                                    Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Header"),
                                    Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Message"),
                                    false,
                                    Loc.Get("idContinue"),
                                    "Cancel",
                                    GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default
                                );

                                // permissionsInfo is replaced with the state returned by the
                                // system request, which the denial check below reads.
                                permissionsInfo = await AndroidPermissionsRequester.RequestPermissionsAsync(permissionsInfo, 100);

                                if (permissionsInfo.Any(pi => !pi.granted))
                                {
                                    Debug.LogError(string.Format("User denied some requested permissions ({0}). Cannot continue, permissions must be granted first.", string.Join(",", permissionsInfo.Where(pi => !pi.granted).Select(pi => pi.name).ToArray())));

                                    NotifyUserAboutError("PermissionsDenied", false);

                                    break;
                                }

                                // All granted: restart the loop so the file access check runs
                                // again with the new permissions.
                                continue;
                            }
                        }

                        Debug.LogError(string.Format("OBB file exists but is inaccessible (though permissions are granted) and cannot be mounted: '{0}'.\nApplication must be reinstalled.", obbFilePath));
                        NotifyUserAboutError("CannotContinue", true);
                        break;
                    }
                }
                else
                {
                    Debug.Log(string.Format("Will download Main OBB file: {0}...", obbFilePath));
                    // Starts the download, then polls every 100 ms until the main OBB path
                    // resolves and the loop checks resources again.
                    GooglePlayDownloader.FetchOBB();

                    do
                    {
                        await Task.Delay(100);
                    }
                    while (GetOBBFilePath(obbDirectory, OBBFileType.Main) == null);

                    Debug.Log("Main OBB file downloaded, will check if it's mounted...");
                }
            }           

            // Reached after every break, including success, so the pause listener is removed on
            // each way out of the loop.
            ApplicationPausedSignal.RemoveListener(OnApplicationPausedSignal);
        }

        private bool IsOBBFileMounted
        {
            // True when Application.dataPath itself points at an .obb file.
            get { return Application.dataPath.EndsWith(".obb"); }
        }

        private bool IsResourcesAvailable
        {
            get
            {
                TextAsset checkAsset = Resources.Load<TextAsset>(resNameToCheckAvailability);
                // A null asset and an asset with null text both count as unavailable.
                return (checkAsset != null) && (checkAsset.text != null);
            }
        }

        private string ObbDirectory
        {
            get { return GooglePlayDownloader.GetExpansionFilePath(); }
        }

        private void OnApplicationPausedSignal(bool paused)
        {
            isPausedNow = paused;
        }

        private void NotifyUserAboutError(string messageTag, bool reinstallNeeded)
        {
            // messageTag selects a key pair; for example "PermissionsDenied" gives
            // "AndroidOBBFailed.PermissionsDenied.Header" and
            // "AndroidOBBFailed.PermissionsDenied.Message".
            var header = Loc.Get(string.Format("AndroidOBBFailed.{0}.Header", messageTag));
            var message = Loc.Get(string.Format("AndroidOBBFailed.{0}.Message", messageTag));

            ModalConfirmWindow.QueueModalConfirmMessage(
                header,
                message,
                () => 
                {
                    // The store opens before Fail and the quit dispatch, and only for errors that
                    // need a reinstall.
                    if (reinstallNeeded)
                    {
                        StoreOpener.OpenStore();
                    }

                    // Fail ends the retained command as failed before the quit is dispatched.
                    Fail();
                    QuitFromApp.Dispatch(false);
                },
                Loc.Get("idQuitGame"),
                null,
                "Cancel",
                GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default
            );
        }

        private string GetOBBFilePath(string obbDirectory, OBBFileType obbType)
        {
            // A null directory yields null, which Execute treats the same as a missing file.
            if (obbDirectory == null)
            {
                return null;
            }

            return obbType == OBBFileType.Main ? GooglePlayDownloader.GetMainOBBPath(obbDirectory) : GooglePlayDownloader.GetPatchOBBPath(obbDirectory);
        }

        private bool IsOBBFileAccessible(string obbFilePath)
        {
            if (obbFilePath == null)
            {
                return false;
            }

            bool result = false;

            // Any exception from opening, such as a missing permission or a missing file, leaves
            // result false.
            try
            {
                FileStream fs = File.OpenRead(obbFilePath);
                if (fs != null)
                {
                    result = true;
                    fs.Close();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public int GetAndroidSDKLevel()
        {
            try
            {
                // Reads android.os.Build.VERSION.SDK_INT through raw JNI calls.
                IntPtr versionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
                IntPtr sdkIntFieldID = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");

                return AndroidJNI.GetStaticIntField(versionClass, sdkIntFieldID);
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
                return 0; // unknown anyway
            }
        }

        private static void RunDummyActivity()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject currentUnityActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass jc_DummyActivity = new AndroidJavaClass(dummyActivityClassName);
                if (jc_DummyActivity != null)
                {
                    jc_DummyActivity.CallStatic("Launch", currentUnityActivity);
                    // A Java exception raised by Launch stays pending in JNI; it is logged,
                    // described and cleared, and Execute still goes on to wait for a pause.
                    if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
                    {
                        Debug.LogError(string.Format("Exception occurred while attempting to start activity '{0}' - is the AndroidManifest.xml incorrect?", dummyActivityClassName));
                        AndroidJNI.ExceptionDescribe();
                        AndroidJNI.ExceptionClear();
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Cannot instantiate Java class: '{0}'!", dummyActivityClassName));
                }
            }
        }

        private enum OBBFileType
        {
            Main,
            Patch,
        }
    }
}
