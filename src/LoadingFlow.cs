/*
 * Boots the app: splash screens run alongside a chain that loads remote config, signs in to social
 * services, loads player config, and then starts purchasing, analytics and ads. Each step sets its
 * flag from its success and failure callbacks alike and calls AttemptToEnterGame, which loads the
 * Game scene once splash, purchasing, analytics, ads and player config are all done; social
 * sign-in is logged but not waited for. The PlayerConfig completion is pushed onto an ActionQueue
 * flushed in Update, so InitPhase2 runs during an Update call. Escape quits at any time.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingFlow : AppFlow {

    /// <summary>
    /// Each flag turns true once its step finishes, whether it succeeded or failed.
    /// </summary>
    private bool analyticsInitialized;
    private bool adsInitialized;
    private bool splashScreenFinished;
    private bool purchasingInitialized;
    private bool playerConfigInitialized;
    private bool socialGameServicesInitialized;
    ActionQueue _actionQueue = new ActionQueue();

    protected override void Start() {
        base.Start();

        Logger.Log("[LoadingFlow] Beginning Loading Flow");

        StartCoroutine("_StartSplashScreens");

        StartCoroutine(InitPhase1());
    }

    protected override void Update() {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }

        _actionQueue.Flush();
    }

    System.Collections.IEnumerator InitPhase1() {

        yield return new WaitForSeconds(0.5f);

        // Local config is loaded before the remote download, and trial mode is only queried from
        // the platform when the config enables it.
        AppConfig.Initialize("Config/Config");
        yield return StartCoroutine(AppConfig.DownloadConfig());
        if (AppConfig.Get<bool>("General.TrialModeEnabled", false)) {
            BuildConfig.SetIsTrial(Platform.Main.IsTrialMode());
        } else {
            BuildConfig.SetIsTrial(false);
        }

        Platform.Init();
        SingletonBehaviour<SocialGameServices>.Create();
        SingletonBehaviour<SocialGameServices>.Main.Init();

        // The first launch uses an interactive sign-in; storing 1 makes every later launch sign in
        // silently.
        bool silentlyLogin = !(PlayerPrefs.GetInt("RequestedUserSignIn", 0) == 0);
        PlayerPrefs.SetInt("RequestedUserSignIn", 1);
        SingletonBehaviour<SocialGameServices>.Main.SignIn((success) => {
            socialGameServicesInitialized = true;
            // The handler is attached before Load so the completion is not missed, and it clears
            // LoadComplete so it runs only once. Player config loads after the sign-in callback
            // whether sign-in succeeded or not.
            PlayerConfig.LoadComplete += () => {
                _actionQueue.QueueAction(() => {
                    PlayerConfig.LoadComplete = null;
                    playerConfigInitialized = true;
                    InitPhase2();
                });
            };
            PlayerConfig.Load();
        }, silentlyLogin);
    }

    void InitPhase2() {

        SingletonMonoBehaviour<PurchaseManager>.Create();
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized += PurchaseManagerInitialized;
        // Success and failure share one handler, which removes itself from both events so it runs
        // once.
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize += PurchaseManagerInitialized;
        SingletonMonoBehaviour<PurchaseManager>.Main.Init();

        SingletonBehaviour<Cydalor.Core.Analytics.Analytics>.Create();
        SingletonBehaviour<Cydalor.Core.Analytics.Analytics>.Main.RegisterProvider(new FlurryAnalyticsProvider());
        SingletonBehaviour<Cydalor.Core.Analytics.Analytics>.Main.InitProviders(() => {
            analyticsInitialized = true;
            AttemptToEnterGame();
        }, () => {
            analyticsInitialized = true;
            AttemptToEnterGame();
        });

        SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.RegisterAdProvider(new UnityAdProvider(), "UnityAd");
        SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.RegisterAdProvider(new ChartboostAdProvider(), "Chartboost");
        SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Create();
        // With ads enabled, the flag waits for the boot ad preload to finish or fail; otherwise it
        // is set at once.
        SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.Init(() => {
            if (PlayerConfig.Get<bool>("AdsEnabled", true)) {
                SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.PreloadAd("Interstitial");
                SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.PreloadAd("Boot", () => {
                    adsInitialized = true;
                    AttemptToEnterGame();
                }, () => {
                    adsInitialized = true;
                    AttemptToEnterGame();
                });
            } else {
                adsInitialized = true;
                AttemptToEnterGame();
            }
        }, () => {
            adsInitialized = true;
            AttemptToEnterGame();
        });
    }

    void PurchaseManagerInitialized() {
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitialized;

        RegisterPurchaseHandlers();
        purchasingInitialized = true;
        AttemptToEnterGame();
    }

    void PurchaseManagerInitializeFailed() {
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitialized;

        purchasingInitialized = true;
        AttemptToEnterGame();
    }

    void RegisterPurchaseHandlers() {
        SingletonMonoBehaviour<PurchaseManager>.Main.RegisterPurchaseHandler(new RemoveAdsHandler(), typeof(RemoveAdsHandler).ToString());
        SingletonMonoBehaviour<PurchaseManager>.Main.RegisterPurchaseHandler(new PurchasePlayerHandler(), typeof(PurchasePlayerHandler).ToString());
    }

    System.Collections.IEnumerator _StartSplashScreens() {
        yield return StartCoroutine(Cydalor.Core.UI.SplashScreenManager.Main.RunSplashScreens());
        Cydalor.Core.UI.SplashScreenManager.Main.StopAll();
        splashScreenFinished = true;
        AttemptToEnterGame();
    }

    /// <summary>
    /// Called after every step, it only acts once all five required flags are true. The boot count
    /// starts at 0, so the first entry stores 1 and logs a cold session, and later boots log a
    /// normal session.
    /// </summary>
    void AttemptToEnterGame() {
        Logger.Log(string.Format("Attempting to enter game: splashScreenFinished[{0}] purchasingInitialized[{1}] analyticsInitialized[{2}] adsInitialized[{3}] playerConfigInitialized[{4}] socialGameServicesInitialized[{5}]",
                                 splashScreenFinished, purchasingInitialized, analyticsInitialized, adsInitialized, playerConfigInitialized, socialGameServicesInitialized));
        if (splashScreenFinished &&
            purchasingInitialized &&
            analyticsInitialized &&
            adsInitialized &&
            playerConfigInitialized) {

            int bootCount = PlayerConfig.Get("AppBootCount", 0);
            bootCount++;
            PlayerConfig.Set("AppBootCount", bootCount);
            if (bootCount <= 1) {
                Cydalor.Core.Analytics.Analytics.Main.LogEvent("StartColdSession");
            } else {
                Cydalor.Core.Analytics.Analytics.Main.LogEvent("StartSession");
            }

            SceneManager.Main.GoToScene("Game");
        }
    }
}
