/*
 * Runs the main menu. Start resets game speed and SpawEnemy's enemy count and level, shows the
 * banner and an interstitial ad, and once per process fetches the Android activity and a Java
 * plugin object into static fields. Button handlers toggle Canvas panels and save or read the
 * "levelcurrent" preference. startGame loads the game scene asynchronously behind a loading image.
 * share, moreGame and rate post calls to the plugin on the Android UI thread and rely on those
 * statics having been set by Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour {

    public static AndroidJavaObject activityContext = null;
    private Transform loadingImg;
    public static AndroidJavaObject toastExample = null;
    // Use this for initialization
    void Start () {
        // Restores normal time in case the previous scene left the game paused.
        Time.timeScale = 1;

        loadingImg = GameObject.Find("Canvas").transform.FindChild("Loading").transform.FindChild("Image");

        SpawEnemy.numEnemy = 0;
        SpawEnemy.level = 1;

        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, StartApp.StartAppWrapper.BannerPosition.TOP);
        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
        // The static fields outlive scene reloads, so the Java lookup runs only the first time the
        // menu starts.
        if (toastExample == null)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.plugins.lanronix.ToastExample"))
            {
                if (pluginClass != null)
                {
                    toastExample = pluginClass.CallStatic<AndroidJavaObject>("instance");
                    // The plugin is given the activity before any of its other calls are made.
                    toastExample.Call("setContext", activityContext);
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject.Find("Canvas").transform.FindChild("GroupQuitDialog").gameObject.SetActive(true);
        }
    }

    void startGame()
    {
        GameObject.Find("Canvas").transform.FindChild("Loading").gameObject.SetActive(true);
        StartCoroutine(loadLevel());
    }

    private IEnumerator loadLevel() {

        // The banner is removed before the switch so it does not stay over the game scene.
        StartApp.StartAppWrapper.removeBanner(StartApp.StartAppWrapper.BannerPosition.TOP);
        AsyncOperation async = Application.LoadLevelAsync("scene");
        while (!async.isDone)
        {
            int progress = (int)(async.progress * 100);
            // Spin speed rises with load progress; at 50 percent the image turns 5000 degrees per
            // second.
            loadingImg.Rotate(new Vector3(0, 0, -progress * 100 * Time.deltaTime));
            yield return new WaitForSeconds(Time.deltaTime);
        }

    }

    public void continueGame()
    {
        // Falls back to level 1 when nothing was saved.
        SpawEnemy.level = PlayerPrefs.GetInt("levelcurrent", 1);
        startGame();
    }

    public void newGame()
    {
        GameObject.Find("Canvas").transform.FindChild("GroupQuestion").gameObject.SetActive(true);
    }

    public void yesQuestion()
    {
        GameObject.Find("Canvas").transform.FindChild("GroupQuestion").gameObject.SetActive(false);
        // Starting over overwrites the saved level and saves it at once.
        PlayerPrefs.SetInt("levelcurrent", 1);
        PlayerPrefs.Save();
        SpawEnemy.level = 1;
        startGame();
    }

    public void noQuestion()
    {
        GameObject.Find("Canvas").transform.FindChild("GroupQuestion").gameObject.SetActive(false);
    }

    public void showHelpDialog()
    {
        
        GameObject.Find("Canvas").transform.FindChild("ImageHelp").gameObject.SetActive(true);
    }

    public void clickOverHelp()
    {
        GameObject.Find("Canvas").transform.FindChild("ImageHelp").gameObject.SetActive(false);
    }

    public void rateGame()
    {        
        GameObject.Find("Canvas").transform.FindChild("GroupQuitDialog").gameObject.SetActive(false);
        rate();
    }

    public void yes()
    {
        GameObject.Find("Canvas").transform.FindChild("GroupQuitDialog").gameObject.SetActive(false);
        moreGame();
    }

    public void no()
    {
        Application.Quit();
    }


    public void share()
    {
        // Java UI calls must run on the activity's UI thread, so each call is wrapped in a
        // runnable.
        activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            toastExample.Call("shareGame");
        }));
    }

    public void moreGame()
    {
        activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            toastExample.Call("moreGame","TORLETRO");
        }));
    }

    public void rate()
    {
        activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            toastExample.Call("rate");
        }));
    }
}
