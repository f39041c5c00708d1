/*
 * Runs a courseware player session: it enters or exits a player around a table area, then opens,
 * reopens, rebuilds and closes courseware inside it, and reports each stage through begin,
 * progress, success and failure events. The isWorking flag gates the courseware operations.
 * EnterPlayer or the LoadSceneCo coroutine sets it true; ExitPlayer and ClosePlayer set it false.
 * Opening chains asynchronous callbacks: the course manager unpacks the lab file, then loads its
 * data, and then the scene constructor builds the scene, each stage starting only when the
 * previous one reports success. The course model, the resolved scene manager and LabCameraMgr's
 * registered cameras are shared across these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autofac;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RalvoRo.PlayerCore.Player {

    /// <summary>
    /// Holds the player session's mode, its working flag and the event delegates, and passes most
    /// courseware file work on to the course manager.
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    internal class CoursewarePlayer  : ICoursewarePlayer {

        /// <summary>
        /// Each event passes add and remove to a private delegate field declared below, so that
        /// this class can raise it directly. With no subscriber the field stays null, which is why
        /// every raise first checks it for null.
        /// </summary>
        [Obsolete]
        public event EventHandler<OpenPlayerSuccessEventArgs> OpenPlayerSuccessHandler {
            add {openPlayerSuccessHandler += value;}
            remove {openPlayerSuccessHandler -= value;}
        }
        [Obsolete]
        public event EventHandler<OpenPlayerFailureEventArgs> OpenPlayerFailureHandler {
            add {openPlayerFailureHandler += value;}
            remove {openPlayerFailureHandler -= value;}
        }
        [Obsolete]
        public event EventHandler<OpenPlayerBeginEventArgs> OpenPlayerBeginHandler {
            add {openPlayerBeginHandler += value;}
            remove {openPlayerBeginHandler -= value;}
        }
        [Obsolete]
        public event EventHandler<OpenPlayerProgressEventArgs> OpenPlayerProgressHandler {
            add {openPlayerProgressHandler += value;}
            remove {openPlayerProgressHandler -= value;}
        }
        public event EventHandler<OpenCoursewareSuccessEventArgs> OpenCoursewareSuccessHandler {
            add {openCoursewareSuccessHandler += value;}
            remove {openCoursewareSuccessHandler -= value;}
        }
        public event EventHandler<OpenCoursewareFailureEventArgs> OpenCoursewareFailureHandler {
            add {openCoursewareFailureHandler += value;}
            remove {openCoursewareFailureHandler -= value;}
        }
        public event EventHandler<OpenCoursewareBeginEventArgs> OpenCoursewareBeginHandler {
            add {openCoursewareBeginHandler += value;}
            remove {openCoursewareBeginHandler -= value;}
        }
        public event EventHandler<OpenCoursewareParsedEventArgs> OpenCoursewareParsedHandler {
            add {openCoursewareParsedHandler += value;}
            remove {openCoursewareParsedHandler -= value;}
        }
        public event EventHandler<OpenCoursewareProgressEventArgs> OpenCoursewareProgressHandler {
            add {openCoursewareProgressHandler += value;}
            remove {openCoursewareProgressHandler -= value;}
        }
        public event EventHandler<ClosePlayerSuccessEventArgs> ClosePlayerSuccessHandler {
            add {closePlayerSuccessHandler += value;}
            remove {closePlayerSuccessHandler -= value;}
        }
        public event EventHandler<ClosePlayerFailureEventArgs> ClosePlayerFailureHandler {
            add {closePlayerFailureHandler += value;}
            remove {closePlayerFailureHandler -= value;}
        }
        public event EventHandler<ClosePlayerBeginEventArgs> ClosePlayerBeginHandler {
            add {closePlayerBeginHandler += value;}
            remove {closePlayerBeginHandler -= value;}
        }
        public event EventHandler<ClosePlayerProgressEventArgs> ClosePlayerProgressHandler {
            add {closePlayerProgressHandler += value;}
            remove {closePlayerProgressHandler -= value;}
        }
        public event EventHandler<CloseCoursewareSuccessEventArgs> CloseCoursewareSuccessHandler {
            add {closeCoursewareSuccessHandler += value;}
            remove {closeCoursewareSuccessHandler -= value;}
        }
        public event EventHandler<CloseCoursewareFailureEventArgs> CloseCoursewareFailureHandler {
            add {closeCoursewareFailureHandler += value;}
            remove {closeCoursewareFailureHandler -= value;}
        }
        public event EventHandler<CloseCoursewareBeginEventArgs> CloseCoursewareBeginHandler {
            add {closeCoursewareBeginHandler += value;}
            remove {closeCoursewareBeginHandler -= value;}
        }
        public event EventHandler<CloseCoursewareProgressEventArgs> CloseCoursewareProgressHandler {
            add {closeCoursewareProgressHandler += value;}
            remove {closeCoursewareProgressHandler -= value;}
        }
        public event EventHandler<EnterPlayerEventArgs> EnterPlayerHandler {
            add {enterPlayerHandler += value;}
            remove {enterPlayerHandler -= value;}
        }
        public event EventHandler<ExitPlayerEventArgs> ExitPlayerHandler {
            add {exitPlayerHandler += value;}
            remove {exitPlayerHandler -= value;}
        }
        public ICoursePlayerSettings PlayerSettings {
            get {return playerSettings;}
        }
        public ICoursewareManager CourseMgr {
            get {return courseMgr;}
        }
        public CustomEnvironment Environment {
            get { return environment; }
        }
        public PlayModel CurPlayModel {
            get { return curPlayModel; }
        }
        public int CustomPlayType {
            get { return customPlayType; }
        }
        public bool IsWorking {
            get { return isWorking; }
        }
        internal string ConfigsPath {
            get { return configsPath;}
        }

        /// <summary>
        /// Created once in the constructor and shared by all sessions; courseMgr comes from the DI
        /// container rather than being built here.
        /// </summary>
        protected readonly CoursePlayerSettings playerSettings;
        protected readonly ICoursewareManager courseMgr;
        protected readonly SceneConstructor sceneConstructor;
        protected readonly CustomEnvironment environment;
        
        /// <summary>
        /// Current mode, defaulting to TD; EnterPlayer clamps any value outside TD..ED back to TD.
        /// </summary>
        protected PlayModel curPlayModel;
        protected int customPlayType;
        /// <summary>
        /// Gate checked by every open, reopen, rebuild, build and close of courseware; while false
        /// those calls fail immediately.
        /// </summary>
        protected bool isWorking;
        /// <summary>
        /// Root folder for the player scene bundle that LoadSceneCo reads.
        /// </summary>
        protected string configsPath;

        private EventHandler<OpenPlayerSuccessEventArgs> openPlayerSuccessHandler;
        private EventHandler<OpenPlayerFailureEventArgs> openPlayerFailureHandler;
        private EventHandler<OpenPlayerBeginEventArgs> openPlayerBeginHandler;
        private EventHandler<OpenPlayerProgressEventArgs> openPlayerProgressHandler;
        private EventHandler<OpenCoursewareSuccessEventArgs> openCoursewareSuccessHandler;
        private EventHandler<OpenCoursewareFailureEventArgs> openCoursewareFailureHandler;
        private EventHandler<OpenCoursewareBeginEventArgs> openCoursewareBeginHandler;
        private EventHandler<OpenCoursewareParsedEventArgs> openCoursewareParsedHandler;
        private EventHandler<OpenCoursewareProgressEventArgs> openCoursewareProgressHandler;
        private EventHandler<ClosePlayerSuccessEventArgs> closePlayerSuccessHandler;
        private EventHandler<ClosePlayerFailureEventArgs> closePlayerFailureHandler;
        private EventHandler<ClosePlayerBeginEventArgs> closePlayerBeginHandler;
        private EventHandler<ClosePlayerProgressEventArgs> closePlayerProgressHandler;
        private EventHandler<CloseCoursewareSuccessEventArgs> closeCoursewareSuccessHandler;
        private EventHandler<CloseCoursewareFailureEventArgs> closeCoursewareFailureHandler;
        private EventHandler<CloseCoursewareBeginEventArgs> closeCoursewareBeginHandler;
        private EventHandler<CloseCoursewareProgressEventArgs> closeCoursewareProgressHandler;
        private EventHandler<EnterPlayerEventArgs> enterPlayerHandler;
        private EventHandler<ExitPlayerEventArgs> exitPlayerHandler;

        public CoursewarePlayer() {
            playerSettings = new CoursePlayerSettings();
            courseMgr = DependencyInjection.Container.Resolve<ICoursewareManager>();
            sceneConstructor = new SceneConstructor();
            environment = new CustomEnvironment();

            curPlayModel = PlayModel.TD;
            customPlayType = 0;
            // On Android and iOS the bundle is read from the per-app persistent data folder; on
            // other platforms it comes from StreamingAssets.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                configsPath = Application.persistentDataPath;
            } else {
                configsPath = Application.streamingAssetsPath;
            }
        }

        /// <summary>
        /// Older entry path that loads a whole player scene rather than using a caller-supplied
        /// table. It clears any course first and starts LoadSceneCo on the scheduler. The outcome
        /// arrives later through the OpenPlayer events and a final EnterPlayer event.
        /// </summary>
        [Obsolete]
        public void OpenPlayer(PlayModel playModel, int customPlayType) {
            this.curPlayModel = playModel;
            this.customPlayType = customPlayType;
            ResetPlayer();
            if (null != openPlayerBeginHandler) {
                this.openPlayerBeginHandler(this, new OpenPlayerBeginEventArgs());
            }
            Scheduler.Instance.StartCoroutine(LoadSceneCo());
        }

        /// <summary>
        /// Destroys the free camera's parent chain and unregisters both lab cameras. It clears
        /// isWorking before raising the exit event, so handlers already see the player as stopped,
        /// and then clears the course objects and model.
        /// </summary>
        [Obsolete]
        public void ClosePlayer() {
            var start = Time.realtimeSinceStartup;
            if (null != closePlayerBeginHandler) {
                this.closePlayerBeginHandler(this, new ClosePlayerBeginEventArgs());
            }
            RemoveCameras();
            LabCameraMgr.Instance.UnRegisterCamera(LabCameraType.FreeModeCamera);
            LabCameraMgr.Instance.UnRegisterCamera(LabCameraType.LModeCamera);
            if (null != closePlayerProgressHandler) {
                this.closePlayerProgressHandler(this, new ClosePlayerProgressEventArgs(1.0f));
            }
            if (null != closePlayerSuccessHandler) {
                this.closePlayerSuccessHandler(this, new ClosePlayerSuccessEventArgs(1.0f));
            }
            isWorking = false;
            if (null != exitPlayerHandler) {
                this.exitPlayerHandler(this, new ExitPlayerEventArgs(true));
            }
            ResetPlayer();
            if (null != closePlayerProgressHandler) {
                this.closePlayerProgressHandler(this, new ClosePlayerProgressEventArgs(1.0f));
            }
            if (null != closePlayerSuccessHandler) {
                this.closePlayerSuccessHandler(this, new ClosePlayerSuccessEventArgs(Time.realtimeSinceStartup - start));
            }
        }

        /// <summary>
        /// Starts a session on a table area supplied by the caller. Inputs are normalised first:
        /// for example, a negative customPlayType becomes 0. A table size of zero or less on either
        /// axis, or a null equipRoot, ends the call with a false EnterPlayer event and leaves
        /// isWorking false.
        /// </summary>
        public void EnterPlayer(PlayModel playModel, int customPlayType, Vector3 tableCenter, Vector2 tableSize, Transform equipRoot) {
            if (playModel < PlayModel.TD || playModel > PlayModel.ED) {
                playModel = PlayModel.TD;
            }
            this.curPlayModel = playModel;
            this.customPlayType = Math.Max(0, customPlayType);
            if (tableSize.x <= 0 || tableSize.y <= 0) {
                isWorking = false;
                if (null != enterPlayerHandler) {
                    this.enterPlayerHandler(this, new EnterPlayerEventArgs(false));
                }
                return;
            }
            if (null == equipRoot) {
                isWorking = false;
                if (null != enterPlayerHandler) {
                    this.enterPlayerHandler(this, new EnterPlayerEventArgs(false));
                }
                return;
            }
            // The table data goes into the shared scene manager, where ExitPlayer later clears it
            // again.
            var sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>() as SceneManager;
            sceneMgr.EquipRoot = equipRoot;
            sceneMgr.TableCenter = tableCenter;
            sceneMgr.TableSize = tableSize;
            // Only in this branch does the player build a table platform and set up the camera
            // assist; otherwise the caller's own scene provides them.
            if ((playModel == PlayModel.TD || curPlayModel == PlayModel.ED) || PlayerCoreEntry.CoursePlayer.PlayerSettings.IsDebugMode) {
                // The platform is a RectTransform whose sizeDelta is the table size. Rotating it
                // by -90° about X moves its XY plane onto the horizontal XZ plane, so a size of
                // (2, 1) spans 2 units along X and 1 along Z around tableCenter.
                var go = new GameObject("[TablePlatform]");
                sceneMgr.TablePlatform = go.GetOrAddComponent<RectTransform>();
                sceneMgr.TablePlatform.position = tableCenter;
                sceneMgr.TablePlatform.sizeDelta = tableSize;
                sceneMgr.TablePlatform.rotation = Quaternion.Euler(-90, 0, 0);
                InitPlayerComponents();
            }
            isWorking = true;
            if (null != enterPlayerHandler) {
                this.enterPlayerHandler(this, new EnterPlayerEventArgs(isWorking));
            }
        }

        /// <summary>
        /// Undoes EnterPlayer: it clears the table data and destroys the platform object. It clears
        /// isWorking before any handler runs. Cameras are removed and the course is reset only
        /// under the same mode and debug test that EnterPlayer uses.
        /// </summary>
        public void ExitPlayer() {
            var sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>() as SceneManager;
            sceneMgr.TableCenter = Vector3.zero;
            sceneMgr.TableSize = Vector2.zero;
            sceneMgr.EquipRoot = null;
            if (null != sceneMgr.TablePlatform) {
                GameObject.Destroy(sceneMgr.TablePlatform.gameObject);
            }
            sceneMgr.TablePlatform = null;
            isWorking = false;
            if ((CurPlayModel == PlayModel.TD || CurPlayModel == PlayModel.ED) || PlayerCoreEntry.CoursePlayer.PlayerSettings.IsDebugMode) {
                RemoveCameras();
                LabCameraMgr.Instance.UnRegisterCamera(LabCameraType.FreeModeCamera);
                LabCameraMgr.Instance.UnRegisterCamera(LabCameraType.LModeCamera);
                ResetPlayer();
            }
            if (null != exitPlayerHandler) {
                this.exitPlayerHandler(this, new ExitPlayerEventArgs(true));
            }
        }

        /// <summary>
        /// Full open of a lab file. The stages report progress 0.25 after unpacking, 0.5 after
        /// loading and 1.0 after the scene is built, and each failing stage raises a failure event
        /// with its own message. If the player is not working, only a failure event fires; an empty
        /// path fires a begin event first and then the failure.
        /// </summary>
        public void OpenCourseware(string labFilePath) {
            if (!IsWorking) {
                if (null != openCoursewareFailureHandler) {
                    this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(string.Empty, "courseware player is not working."));
                }
                return;
            }
            var start = Time.realtimeSinceStartup;
            if (string.IsNullOrEmpty(labFilePath)) {
                if (null != openCoursewareBeginHandler) {
                    this.openCoursewareBeginHandler(this, new OpenCoursewareBeginEventArgs(string.Empty));
                }
                if (null != openCoursewareFailureHandler) {
                    this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(string.Empty, "lab file path is null or empty."));
                }
                return;
            }
            // The lab name is the file name without its extension, for example
            // "C:/labs/optics.lab" gives "optics", and it labels every later event.
            var labName = Path.GetFileNameWithoutExtension(labFilePath);
            if (null != openCoursewareBeginHandler) {
                this.openCoursewareBeginHandler(this, new OpenCoursewareBeginEventArgs(labName));
            }
            // The rest runs in the unpack callback, so this method returns before the courseware
            // is open.
            CourseMgr.UnpackCoursewareAsync(labFilePath, (success) => {
                if (!success) {
                    if (null != openCoursewareFailureHandler) {
                        this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(labName, "unzip lab file failed."));
                    }
                    return;
                }
                if (null != openCoursewareProgressHandler) {
                    this.openCoursewareProgressHandler(this, new OpenCoursewareProgressEventArgs(labName, 0.25f));
                }
                ConstructCourseware(labFilePath, start);
            });
        }

        /// <summary>
        /// Reloads the lab file that is already recorded in the course model, without unpacking it
        /// again. Scene objects and model data are cleared first, so progress starts at 0.25 and
        /// the rest follows the same load and build path as OpenCourseware.
        /// </summary>
        public void ReopenCourseware() {
            if (!IsWorking) {
                if (null != openCoursewareFailureHandler) {
                    this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(string.Empty, "courseware player is not working."));
                }
                return;
            }
            var start = Time.realtimeSinceStartup;
            if (null == courseMgr || null == courseMgr.CourseModel || string.IsNullOrEmpty(courseMgr.CourseModel.LabFilePath)) {
                if (null != openCoursewareBeginHandler) {
                    this.openCoursewareBeginHandler(this, new OpenCoursewareBeginEventArgs(string.Empty));
                }
                if (null != openCoursewareFailureHandler) {
                    this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(string.Empty, "there is no lab file loaded."));
                }
                return;
            }
            // Both values are read before the model is cleared just below, so the begin event and
            // the later stages still carry them.
            var labFilePath = courseMgr.CourseModel.LabFilePath;
            var labName = courseMgr.CourseModel.LabName;
            if (null != openCoursewareBeginHandler) {
                this.openCoursewareBeginHandler(this, new OpenCoursewareBeginEventArgs(labName));
            }
            if (string.IsNullOrEmpty(labFilePath)) {
                if (null != openCoursewareFailureHandler) {
                    this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(string.Empty, "lab file path is null or empty."));
                }
                return;
            }
            ClearCourseObjects();
            PlayerCoreEntry.CourseModel.Clear();
            if (null != openCoursewareProgressHandler) {
                this.openCoursewareProgressHandler(this, new OpenCoursewareProgressEventArgs(courseMgr.CourseModel.LabName, 0.25f));
            }
            ConstructCourseware(labFilePath, start);
        }

        /// <summary>
        /// Rebuilds the scene from the loaded course model: existing lab objects are destroyed but
        /// the model data is kept. The callback gets false if the player is not working or no lab
        /// file is loaded; otherwise the scene constructor reports the result.
        /// </summary>
        public void RebuildCourseware(Action<bool> callback) {
            if (!IsWorking) {
                if (null != callback) {
                    callback(false);
                }
                return;
            }
            if (null == courseMgr || null == courseMgr.CourseModel || string.IsNullOrEmpty(courseMgr.CourseModel.LabFilePath)) {
                if (null != callback) {
                    callback(false);
                }
                return;
            }
            ClearCourseObjects();
            sceneConstructor.ConstructAsync(callback);
        }

        /// <summary>
        /// Closes the loaded courseware while keeping the player session working. Progress is
        /// reported at 0.5 before the objects and model are cleared and at 1.0 after, and success
        /// carries the elapsed seconds.
        /// </summary>
        public void CloseCourseware() {
            if (!IsWorking) {
                if (null != closeCoursewareFailureHandler) {
                    this.closeCoursewareFailureHandler(this, new CloseCoursewareFailureEventArgs(string.Empty, "courseware player is not working."));
                }
                return;
            }
            var start = Time.realtimeSinceStartup;
            if (null == courseMgr || null == courseMgr.CourseModel || string.IsNullOrEmpty(courseMgr.CourseModel.LabFilePath)) {
                if (null != closeCoursewareBeginHandler) {
                    this.closeCoursewareBeginHandler(this, new CloseCoursewareBeginEventArgs(string.Empty));
                }
                if (null != closeCoursewareFailureHandler) {
                    this.closeCoursewareFailureHandler(this, new CloseCoursewareFailureEventArgs(string.Empty, "there is no lab file loaded."));
                }
                return;
            }
            var labName = courseMgr.CourseModel.LabName;
            if (null != closeCoursewareBeginHandler) {
                this.closeCoursewareBeginHandler(this, new CloseCoursewareBeginEventArgs(labName));
            }
            if (null != closeCoursewareProgressHandler) {
                this.closeCoursewareProgressHandler(this, new CloseCoursewareProgressEventArgs(labName, 0.5f));
            }
            ResetCourseware();
            if (null != closeCoursewareProgressHandler) {
                this.closeCoursewareProgressHandler(this, new CloseCoursewareProgressEventArgs(labName, 1.0f));
            }
            if (null != closeCoursewareSuccessHandler) {
                this.closeCoursewareSuccessHandler(this, new CloseCoursewareSuccessEventArgs(labName, Time.realtimeSinceStartup - start));
            }
        }

        /// <summary>
        /// The unpack, load, parse and save calls that follow pass straight to the course manager
        /// and do not check isWorking.
        /// </summary>
        public bool UnpackCourseware(string labFilePath) {
            return CourseMgr.UnpackCourseware(labFilePath);
        }

        public void UnpackCoursewareAsync(string labFilePath, Action<bool> callback) {
            CourseMgr.UnpackCoursewareAsync(labFilePath, callback);
        }

        public bool LoadCourseware(string labFilePath) {
            return CourseMgr.LoadCourseware(labFilePath);
        }

        public void LoadCoursewareAsync(string labFilePath, Action<bool> callback) {
            CourseMgr.LoadCoursewareAsync(labFilePath, callback);
        }

        /// <summary>
        /// Same checks as RebuildCourseware, but it builds without first clearing existing lab
        /// objects.
        /// </summary>
        public void BuildCoursewareAsync(Action<bool> callback) {
            if (!IsWorking) {
                if (null != callback) {
                    callback(false);
                }
                return;
            }
            if (null == courseMgr || null == courseMgr.CourseModel || string.IsNullOrEmpty(courseMgr.CourseModel.LabFilePath)) {
                if (null != callback) {
                    callback(false);
                }
                return;
            }
            sceneConstructor.ConstructAsync(callback);
        }

        public void ParseCourseware(string labFilePath, Action<CourseModel> finishedCallback, Action<string> errorCallback) {
            courseMgr.ParseCourseware(labFilePath, finishedCallback, errorCallback);
        }

        public void ParseCourseContent(string labFilePath, Action<CourseContent> finishedCallback, Action<string> errorCallback) {
            courseMgr.ParseCourseContent(labFilePath, finishedCallback, errorCallback);
        }

        public void SaveCourseware(string dstDirPath, string fileName, Action<bool> finishedCallback, Action<float> progressCallback, Action<string> errorCallback) {
            courseMgr.SaveCourseware(dstDirPath, fileName, finishedCallback, progressCallback, errorCallback);
        }
        /// <summary>
        /// Loads the player scene bundle, then the scene itself, and reports open-player progress
        /// as it goes. A bundle that fails to load raises a failure event and an EnterPlayer event
        /// carrying the unchanged isWorking value.
        /// </summary>
        private IEnumerator LoadSceneCo() {            
            var start = Time.realtimeSinceStartup;
            var bundlePath = PlayerCoreEntry.CoursePlayer.ConfigsPath + "/AssetBundles/scene/playerscene.ab";
            var request = AssetBundle.LoadFromFileAsync(bundlePath);
            yield return request;
            if (null == request.assetBundle) {
                var errorMsg = string.Format("can not load assetbundle from {0}", bundlePath);
                Debug.LogErrorFormat("[CoursewarePlayer] {0}", errorMsg);
                if (null != openPlayerFailureHandler) {
                    this.openPlayerFailureHandler(this, new OpenPlayerFailureEventArgs(errorMsg));
                }
                if (null != enterPlayerHandler) {
                    this.enterPlayerHandler(this, new EnterPlayerEventArgs(isWorking));
                }
                yield break;
            }
            // Progress runs from 0.5 to 1.0 across the scene load: a scene progress of 0.4 is
            // reported as 0.5 + 0.4 × 0.5 = 0.7.
            if (null != openPlayerProgressHandler) {
                this.openPlayerProgressHandler(this, new OpenPlayerProgressEventArgs(0.5f));
            }
            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("PlayerScene", LoadSceneMode.Single);
            // The loop ends once the load reports 0.9 or more, so the last value reported inside
            // it is below 0.95 before the jump to 1.0.
            while (operation.progress < 0.9f) {
                if (null != openPlayerProgressHandler) {
                    this.openPlayerProgressHandler(this, new OpenPlayerProgressEventArgs(0.5f + operation.progress * 0.5f));
                }
                yield return null;
            }
            // Passing false releases the bundle's file data but keeps the scene assets already
            // loaded from it.
            request.assetBundle.Unload(false);
            if (null != openPlayerProgressHandler) {
                this.openPlayerProgressHandler(this, new OpenPlayerProgressEventArgs(1.0f));
            }
            // InitPlayerComponents reads the free-mode and L-mode cameras from LabCameraMgr, so it
            // waits for the new scene to register the free camera first.
            yield return new WaitUntil(()=>{
                return LabCameraMgr.Instance.GetCamera(LabCameraType.FreeModeCamera) != null;
            });
            InitPlayerComponents();
            Resources.UnloadUnusedAssets();
            if (null != openPlayerSuccessHandler) {
                this.openPlayerSuccessHandler(this, new OpenPlayerSuccessEventArgs(Time.realtimeSinceStartup - start));
            }
            isWorking = true;
            if (null != enterPlayerHandler) {
                this.enterPlayerHandler(this, new EnterPlayerEventArgs(isWorking));
            }
        }

        /// <summary>
        /// Second half of opening. It loads and parses the lab data, positions the camera from the
        /// current scene's settings, and then builds the scene. startTime comes from the caller, so
        /// the success event reports seconds since the whole open began, including unpacking.
        /// </summary>
        private void ConstructCourseware(string labFilePath, float startTime) {
            var labName = Path.GetFileNameWithoutExtension(labFilePath);
            CourseMgr.LoadCoursewareAsync(labFilePath, (loaded) => {
                if (!loaded) {
                    if (null != openCoursewareFailureHandler) {
                        this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(labName, "parse lab data failed."));
                    }
                    return;
                }
                if (null != openCoursewareProgressHandler) {
                    this.openCoursewareProgressHandler(this, new OpenCoursewareProgressEventArgs(labName, 0.5f));
                }
                if (null != openCoursewareParsedHandler) {
                    this.openCoursewareParsedHandler(this, new OpenCoursewareParsedEventArgs(labName));
                }
                // The camera is placed before the scene build begins and after the model is
                // loaded, because the camera setting is read from the model's current scene.
                InitCameraView();
                sceneConstructor.ConstructAsync((constructed) => {
                    if (!constructed) {
                        if (null != openCoursewareFailureHandler) {
                            this.openCoursewareFailureHandler(this, new OpenCoursewareFailureEventArgs(labName, "construct scene failed."));
                        }
                        return;
                    }
                    if (null != openCoursewareProgressHandler) {
                        this.openCoursewareProgressHandler(this, new OpenCoursewareProgressEventArgs(labName, 1.0f));
                    }
                    if (null != openCoursewareSuccessHandler) {
                        this.openCoursewareSuccessHandler(this, new OpenCoursewareSuccessEventArgs(labName, Time.realtimeSinceStartup - startTime));
                    }
                });
            });
        }

        /// <summary>
        /// Adds or reuses the free-camera assist on the free-mode camera and sets all six mouse and
        /// touch strengths to 0.5. It also gives the assist a default watch point as a child of
        /// that camera. Both lab cameras must already be registered, because their CameraObject is
        /// read without a null check.
        /// </summary>
        private void InitPlayerComponents() {
            var controlCamera = LabCameraMgr.Instance.GetCamera(LabCameraType.FreeModeCamera).CameraObject;
            var fovCamera = LabCameraMgr.Instance.GetCamera(LabCameraType.LModeCamera).CameraObject;
            var labFreeCameraAssist = controlCamera.gameObject.GetOrAddComponent<LabFreeCameraAssist>();
            labFreeCameraAssist.mouseMoveStrength = 0.5f;
            labFreeCameraAssist.mouseRotateStrength = 0.5f;
            labFreeCameraAssist.mouseZoomStrength = 0.5f;
            labFreeCameraAssist.touchMoveStrength = 0.5f;
            labFreeCameraAssist.touchRotateStrength = 0.5f;
            labFreeCameraAssist.touchZoomStrength = 0.5f;
            labFreeCameraAssist.controlCamera = controlCamera;
            labFreeCameraAssist.fovCamera = fovCamera;
            // The position and rotation of this child are local to the control camera, so the
            // watch point moves with it.
            var defaultWatchTrans = new GameObject("DefalutWatchPosition").transform;
            defaultWatchTrans.SetParent(controlCamera.transform);
            defaultWatchTrans.localPosition = new Vector3(0.05092937f, 0.1619212f, 1.758214f);
            defaultWatchTrans.localRotation = Quaternion.Euler(-24, 0, 0);
            labFreeCameraAssist.defaultWatchTrans = defaultWatchTrans;
        }

        /// <summary>
        /// Does nothing unless the main camera has the assist that InitPlayerComponents adds, or
        /// the current scene has no valid camera setting. Otherwise it applies that setting's
        /// position, angles, distance and field of view.
        /// </summary>
        private void InitCameraView() {            
            var assist = Camera.main.gameObject.GetComponent<LabFreeCameraAssist>();
            if (null == assist) {
                return;
            }            
            CourseCameraSetting cameraSetting = null;
            if (null != courseMgr.CourseModel && null != courseMgr.CourseModel.CurScene) {
                cameraSetting = courseMgr.CourseModel.CurScene.CameraSetting;
            }
            if (null != cameraSetting && cameraSetting.IsValid) {
                var cameraPos = cameraSetting.Position;
                var cameraRotation = cameraSetting.EulerAngle;
                LabCameraOperater.GetInstance().SetCameraAngle(cameraPos, cameraRotation, cameraSetting.Distance, cameraSetting.FieldOfView, false);
            }
        }

        private void ResetPlayer() {
            ResetCourseware();
        }

        private void ResetCourseware() {
            ClearCourseObjects();
            PlayerCoreEntry.CourseModel.Clear();
        }

        /// <summary>
        /// The IDs are read before the ID manager is cleared, so scene listeners learn which
        /// objects are going away, and then get a single all-destroyed call. When no lab scene
        /// manager is resolved, the registries are still cleared but no notification is sent.
        /// </summary>
        private void ClearCourseObjects() {
            var guidList = MonoSingleton<LabObjectIdManager>.Instance.GetAllGuids();
            var labSceneMgr = DependencyInjection.Container.Resolve<ILabSceneMgr>();            
            if (null != labSceneMgr) {
                labSceneMgr.InvokeOnDestroyLabObject(guidList);
                labSceneMgr.InvokeOnDestroyAllLabObject();
            }
            MonoSingleton<LabObjectIdManager>.Instance.Clear();
            Singleton<LabObjectManager>.Instance.ResetLabObjDict();
        }

        /// <summary>
        /// Destroys the free camera's object and each of its ancestors except the topmost root.
        /// Unity defers Destroy until the end of the frame, so walking up through t.parent after
        /// each call still works.
        /// </summary>
        private void RemoveCameras() {
            var freeCamera = LabCameraMgr.Instance.GetCamera(LabCameraType.FreeModeCamera);
            if (null != freeCamera && freeCamera.CameraObject) {
                var t = freeCamera.CameraObject.transform;
                while (null != t.parent) {
                    GameObject.Destroy(t.gameObject);
                    t = t.parent;
                }
            }
        }

    }
}
