/*
 * Makes sure Android expansion (OBB) resources can be loaded before startup continues; on other
 * platforms it does nothing. Execute retains the command and loops until a marker text resource
 * loads, and only then releases. While looking, it checks whether dataPath is a mounted .obb and
 * locates the main OBB file. It starts a download if that file is absent, launches a Java activity
 * if the file is readable, or requests storage permissions on API 23 and above if it is not. Pause
 * state from ApplicationPausedSignal is kept in isPausedNow so the loop can wait for the launched
 * activity. Unrecoverable cases break out after queuing a modal error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;


namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using System.IO;
    using UnityEngine;
    using strange.extensions.command.impl;
    using Signals;
    using View.UI;
    using PlatformSpecific;
    using Data;


    public class InitAndroidOBBCommand : Command
    {
        # region Injection

        [Inject]
        public ApplicationPausedSignal       ApplicationPausedSignal { get; set; }

        [Inject]
        public IStoreOpener                  StoreOpener             { get; set; }

        [Inject]
        public QuitFromApp                   QuitFromApp             { get; set; }

        [Inject]
        public IModalConfirmWindow           ModalConfirmWindow      { get; set; }

        #endregion // Injection

        # region Internal Implementation

        /// <summary>
        /// Chooses which expansion path GetOBBFilePath asks GooglePlayDownloader for.
        /// </summary>
        private enum OBBFileType
        {
            Main,
            Patch
        }

        /// <summary>
        /// Written by the pause-signal listener and polled by the wait loops in Execute.
        /// </summary>
        private bool   isPausedNow;

        /// <summary>
        /// Name of a TextAsset in Resources; loading it successfully counts as proof that the OBB
        /// content can be reached.
        /// </summary>
        private static readonly string resNameToCheckAvailability = "res_check";
        /// <summary>
        /// Storage permissions that are checked and requested on API level 23 and above when the
        /// main OBB file cannot be opened.
        /// </summary>
        private static readonly string[] neededPermissions = new []
        {
            "android.permission.WRITE_EXTERNAL_STORAGE",
            "android.permission.READ_EXTERNAL_STORAGE"
        };
        /// <summary>
        /// Java class whose static Launch method is called by RunDummyActivity with the current
        /// Unity activity.
        /// </summary>
        private static readonly string dummyActivityClassName = "com.galralio.reloadobbplugin.DummyActivity";

        # endregion // Internal Implementation

        public override async void Execute()
        {
            // Returns before Retain, so on other platforms the command completes synchronously.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // Registered before the loop and removed after it; every exit from the loop is a
            // break, so removal always runs once the loop ends.
            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);

            // Queried once. A JNI failure yields 0, which skips the permission branch.
            var sdkLevel = GetAndroidSDKLevel();

            // Only the resources-available path calls Release. Error paths leave completion to the
            // modal's confirm action, which calls Fail.
            Retain();

            // Each pass re-examines the state from scratch. A continue restarts the checks after
            // permissions are granted or a pause ends. Falling off the bottom retries after a
            // download or an activity launch.
            while (true)
            {
                Debug.Log($"OS: {SystemInfo.operatingSystem} (API level: {sdkLevel}). Current application data path: '{Application.dataPath}'.");
                if (IsResourcesAvailable)
                {
                    Debug.Log($"Resources are seems to be available...");
                    Release();
                    break;
                }

                // The OBB is mounted but the marker resource is missing, so waiting cannot help;
                // the user is told to reinstall.
                if (IsOBBFileMounted)
                {
                    Debug.LogError(
                        $"OBB file is mounted but resources are not available (cannot find mandatory resource named '{resNameToCheckAvailability}'). Application must be reinstalled.");
                    NotifyUserAboutError("CannotContinue", true);
                    break;
                }

                var obbDirectory = ObbDirectory;
                // Without an expansion directory no OBB path can be built, so the loop stops and
                // asks the user to mount external storage.
                if (obbDirectory == null)
                {
                    Debug.LogError("Android external storage directory is not mounted. Cannot continue, it must be mounted first!");
                    NotifyUserAboutError("ExternalDirNotMounted", false);
                    break;
                }

                var obbMainFilePath = GetOBBFilePath(obbDirectory, OBBFileType.Main);

                // A null path is treated as a missing file: the else branch downloads it and waits
                // until the path becomes non-null.
                if (obbMainFilePath != null)
                {
                    if (IsOBBFileAccessible(obbMainFilePath))
                    {
                        // The do-while waits at least one 2-second step before testing
                        // isPausedNow, which gives the pause signal from the launched activity
                        // time to arrive. It then keeps waiting until the app resumes.
                        if (!isPausedNow)
                        {
                            Debug.Log(
                                $"OBB Main file seems to be available and accessible (but not mounted): '{obbMainFilePath}'.\nWill invoke DummyActivity, so Unity mounts it...");
                            RunDummyActivity();
                            do
                            {
                                await Task.Delay(2000);
                            }
                            while (isPausedNow);

                            Debug.Log("Dummy Activity finished, trying to check for resources again...");
                        }
                        else
                        {
                            // The app is already paused, so no activity is launched. The loop
                            // polls every 50 ms until the app resumes, then starts the checks
                            // over.
                            while (isPausedNow)
                            {
                                await Task.Delay(50);
                            }

                            Debug.Log(
                                $"OBB Main file seems to be available and accessible (but not mounted): '{obbMainFilePath}'.\nAlready paused, will check for resources again...");
                            continue;
                        }
                    }
                    else
                    {
                        // Runtime permission requests apply only from API 23. Below that, or when
                        // everything is already granted, control falls through to the reinstall
                        // error.
                        if (sdkLevel >= 23)
                        {
                            var permissions = AndroidPermissionsRequester.GetPermissionsState(neededPermissions);
                            var numNotGranted = permissions.Count(pi => !pi.granted);
                            if (numNotGranted > 0)
                            {
                                Debug.Log(
                                    $"OBB file exists but is not accessible (permissions problem): '{obbMainFilePath}'.\nwill request missing permissions: {string.Join(",", permissions.Where(pi => !pi.granted).Select(pi => pi.name).ToArray())}.");

                                // The explanatory modal is awaited before the system permission
                                // prompt is shown.
                                await ModalConfirmWindow.QueueModalConfirmMessageAsync(Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Header"),
                                    Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Message"), false, Loc.Get("idContinue"), "Cancel");

                                // Returns the updated states. Any permission still denied is
                                // fatal; if all are granted, the loop restarts to try opening the
                                // file again.
                                permissions = await AndroidPermissionsRequester.RequestPermissionsAsync(
                                    permissions);
                                if (permissions.Any(pi => !pi.granted))
                                {
                                    Debug.LogError(
                                        $"User denied some requested permissions ({string.Join(",", permissions.Where(pi => !pi.granted).Select(pi => pi.name).ToArray())}). Cannot continue, permissions must be granted first.");
                                    NotifyUserAboutError("PermissionsDenied", false);
                                    break;
                                }

                                continue;
                            }
                        }

                        // Reached when the file exists but cannot be opened and permissions are
                        // not the cause.
                        Debug.LogError(
                            $"OBB file exists but is inaccessible (though permissions are granted) and cannot be mounted: '{obbMainFilePath}'.\nApplication must be reinstalled.");
                        NotifyUserAboutError("CannotContinue", true);
                        break;
                    }
                }
                else
                {
                    Debug.Log($"Will download Main OBB file: {obbMainFilePath}...");
                    // Starts the download, then polls every 100 ms with no timeout until a main
                    // OBB path appears.
                    GooglePlayDownloader.FetchOBB();

                    while (GetOBBFilePath(obbDirectory, OBBFileType.Main) == null)
                    {
                        await Task.Delay(100);
                    }

                    Debug.Log("Main OBB file downloaded, will check if it's mounted...");
                }
            }

            ApplicationPausedSignal.RemoveListener(OnApplicationPausedSignal);
        }

        /// <summary>
        /// A dataPath that ends in .obb is taken as the sign that the expansion file is mounted.
        /// </summary>
        private bool IsOBBFileMounted   => Application.dataPath.EndsWith(".obb");

        /// <summary>
        /// True only when the TextAsset loads and its text is non-null; a missing asset gives null
        /// and fails the type pattern.
        /// </summary>
        private bool IsResourcesAvailable => Resources.Load<TextAsset>(resNameToCheckAvailability) is TextAsset t && t.text != null;

        private string ObbDirectory => GooglePlayDownloader.GetExpansionFilePath();

        private void OnApplicationPausedSignal(bool paused)
        {
            isPausedNow = paused;
        }

        /// <summary>
        /// Builds localization keys from the tag, for example "PermissionsDenied" gives
        /// AndroidOBBFailed.PermissionsDenied.Header and .Message. The confirm action opens the
        /// store when a reinstall is needed, then fails the command and dispatches QuitFromApp with
        /// false.
        /// </summary>
        private void NotifyUserAboutError(string messageTag, bool reinstallNeeded)
        {
            var header = Loc.Get($"AndroidOBBFailed.{messageTag}.Header");
            var footer = Loc.Get($"AndroidOBBFailed.{messageTag}.Message");
            ModalConfirmWindow.QueueModalConfirmMessage(header, footer,
                () =>
                {
                    if (reinstallNeeded)
                    {
                        StoreOpener.OpenStore();
                    }

                    Fail();
                    QuitFromApp.Dispatch(false);
                }, Loc.Get("idQuitGame"), null, "Cancel");
        }

        /// <summary>
        /// A null directory gives null; otherwise the enum picks the main or patch path lookup.
        /// </summary>
        private string GetOBBFilePath(string obbDirectory, OBBFileType obbType)
        {
            if (obbDirectory == null)
            {
                return null;
            }

            return obbType == OBBFileType.Main
                ? GooglePlayDownloader.GetMainOBBPath(obbDirectory)
                : GooglePlayDownloader.GetPatchOBBPath(obbDirectory);
        }

        /// <summary>
        /// Tests access by opening the file for reading and closing it at once. Any exception
        /// counts as inaccessible.
        /// </summary>
        private bool IsOBBFileAccessible(string obbFilePath)
        {
            if (obbFilePath == null)
            {
                return false;
            }
            var result = false;
            try
            {
                if (File.OpenRead(obbFilePath) is FileStream fs)
                {
                    result = true;
                    fs.Close();
                }
            }
            catch (Exception)
            {
                //ignore
            }

            return result;
        }

        /// <summary>
        /// Reads android.os.Build.VERSION.SDK_INT through JNI. It returns 0 and logs the exception
        /// if the lookup throws.
        /// </summary>
        public int GetAndroidSDKLevel()
        {
            try
            {
                var buildClass = AndroidJNI.FindClass("android/os/Build$VERSION");
                var sdkIntFieldID = AndroidJNI.GetStaticFieldID(buildClass, "SDK_INT", "I");
                return AndroidJNI.GetStaticIntField(buildClass, sdkIntFieldID);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }
        /// <summary>
        /// Gets currentActivity from UnityPlayer and passes it to the static Launch method. A
        /// pending JNI exception is described and then cleared so it does not stay pending on the
        /// Java side.
        /// </summary>
        private static void RunDummyActivity()
        {
            using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                var currActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
                var ac = new AndroidJavaClass(dummyActivityClassName);
                if (ac != null)
                {
                    ac.CallStatic("Launch", currActivity);
                    if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
                    {
                        Debug.LogError($"Exception occurred while attempting to start activity '{dummyActivityClassName}' - is the AndroidManifest.xml incorrect?");
                        AndroidJNI.ExceptionDescribe();
                        AndroidJNI.ExceptionClear();
                    }
                }
                else
                {
                    Debug.LogError($"Cannot instantiate Java class: '{dummyActivityClassName}'!");
                }
            }
        }
    }
}
