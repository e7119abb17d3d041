/*
 * Start-up for the loading scene. Awake records the desktop resolution and returns early if init
 * has already run or the main scene is active; otherwise it sets the globals, the 2x texture
 * platform and the resolution scale, then calls Init. Init runs once and starts Unity Services
 * initialization for the "production" environment, then creates the global managers. Update polls
 * that task; when it completes or fails to start, StartScene creates the platform object and loads
 * the main scene. After an early return from Awake the task is never set, so this instance loads
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.EssentialKit;
using System.Threading.Tasks;
using Unity.Services.Core.Environments;
public class SceneLoad : MonoBehaviour
{

    #region --------------- unity lifecycle ---------------

    public Camera CameraGame;
    public tk2dCamera tk2dCameraGame;
    public PackDownloadManager ThePackDownloadManager;

    public GameObject PrefabPlatformAmazon;
    public GameObject PrefabPlatformGooglePlay;
    public GameObject PrefabPlatformiOS;
    public GameObject PrefabPlatformMacAppStore;
    public GameObject PrefabPlatformWindowsUniversal;
    public GameObject PrefabPlatformWeb;
    public GameObject PrefabPlatformPc;

    private bool dontStart = false;
    private Task taskUgs;
    private bool taskUgsFailed;

    public static UnityEngine.Resolution desktopResolution;

    void Awake()
    {
        desktopResolution = UnityEngine.Screen.currentResolution;
        if (Globals.HasRunInit || SceneManager.GetActiveScene().name == Globals.SCENE_MAIN)
        {
            dontStart = true;
            return;
        }
        
        Globals.sceneLoad = this;
        Application.runInBackground = false;
        // check if device can handle 2x 
        try {
            if (this.CameraGame.pixelHeight >= 1080 && SystemInfo.maxTextureSize >= 4096)
            {
                Globals.Is2x = true;
            }
        }
        catch (System.Exception)
        {
        }
        
        Globals.Is2x = true;
        tk2dSystem.CurrentPlatform = Globals.TK2DSYSTEM_2X;
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
        Init();
    }
    #endregion

    public void Init()
    {
        // Globals.HasRunInit makes the managers below get created only once.
        if (Globals.HasRunInit)
        {
            return;
        }
        Globals.HasRunInit = true;

        try
        {
            var options = new Unity.Services.Core.InitializationOptions()
            .SetEnvironmentName("production");
            // The task is stored and polled in Update instead of awaited; an exception thrown
            // while starting it sets taskUgsFailed so loading still goes ahead.
            this.taskUgs = Unity.Services.Core.UnityServices.InitializeAsync(options);
        }
        catch (System.Exception)
        {
            this.taskUgsFailed = true;
        }
        

        Globals.packDownloadManager = ThePackDownloadManager;
        Globals.textManager = new TextManager();
        Globals.textManager.Refresh();
        Globals.ReplacePcBuildText();
        Globals.textPuzzleManager = new TextManager();
        // Existing options and goal manager are kept, while the text managers are created anew.
        if (Globals.options == null)
        {
            Globals.options = new Options();
        }
        Globals.CameraGame = CameraGame;
        if (Globals.goalManager == null)
        {
            Globals.goalManager = new GoalManager();
        }
    }

    private void StartScene()
    {
        if (Globals.platform == null)
        {
            Globals.platform = new NorvitiaPlatform();
        }
        if (!dontStart)
        {
            // Loading in the default single mode replaces the loading scene with the main scene.
            SceneManager.LoadSceneAsync(Globals.SCENE_MAIN);
        }
    }
    void Update()
    {
        // && binds tighter than ||, so this reads (task set and completed) or failed; a faulted
        // task also counts as completed, and both fields are cleared so StartScene runs only once.
        if (this.taskUgs != null && this.taskUgs.IsCompleted || this.taskUgsFailed)
        {
            this.taskUgs = null;
            this.taskUgsFailed = false;
            StartScene();
        }
    }
}
