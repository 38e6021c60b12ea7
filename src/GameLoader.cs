/*
 * Runs the startup loading screen. It shows a random dancingOoblets object and background colour,
 * then, in strict sequence, loads the data, audio, saveable references, item and UI libraries from
 * Resources and starts the services, before fading to black and loading the main menu scene. Each
 * stage shows one message, mirrors async progress in the meter, pads with short realtime waits,
 * and hands its loaded asset to DataManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class GameLoader : MonoBehaviour
{
    public Image meter;
    public TMP_Text loadingText;
    public const bool help = false;
    public GameObject[] dancingOoblets;
    public Color[] colors;

    void Awake()
    {
        // Loading runs at low priority while the screen animates; Load restores Normal just before
        // the scene load.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Time.timeScale = 1;

        messages = new string[]{
            "Brightening everyone’s day",
            "Practicing patience",
            "Instilling empathy",
            "Deleting negative reviews",
            "Finding inner beauty",
            "Preening gleamies",
            "Swooshling swooshlers"
        };

        // Shuffles the seven messages before "Making you wait" is appended, so that line is always
        // last. LoadGame shows it at messages.Length - 1, while stages 0 to 5 draw from the
        // shuffled seven.
        HelperMonkey.RandomizeBuiltinArray(messages);
        
        messages = HelperMonkey.NewPushToArray(messages,"Making you wait");

        Camera.main.backgroundColor = colors[Random.Range(0,colors.Length)];
        StartCoroutine(Load());
    }

    string[] messages;
    IEnumerator Load()
    { 
        yield return null;
        dancingOoblets[Random.Range(0,dancingOoblets.Length)].SetActive(true);

        // The fade-in is started without waiting, so it runs alongside the first loads.
        StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(0.5f,0,FadeInFadeOut.fademode.alpha));

        yield return StartCoroutine(LoadData(0));
        yield return StartCoroutine(LoadAudio(1));
        yield return StartCoroutine(LoadReferences(2));
        yield return StartCoroutine(LoadItems(3));
        yield return StartCoroutine(LoadUI(4));
        yield return StartCoroutine(LoadServices(5));
        
        Application.backgroundLoadingPriority = ThreadPriority.Normal;
        yield return StartCoroutine(LoadGame(messages.Length - 1));
    }

    IEnumerator LoadData(int msgIndex)
    {
        loadingText.text = messages[msgIndex];
        yield return null;
        DataManager.I();
        var asyncLoadLevel = Resources.LoadAsync("DataLibrary");
        while (!asyncLoadLevel.isDone)
        {
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.25f);
        // The as-cast leaves the field null if the asset is missing or of another type.
        DataManager.I().dataLibrary = asyncLoadLevel.asset as DataLibrary;
        yield return new WaitForSecondsRealtime(0.25f);
    }

    IEnumerator LoadUI(int msgIndex)
    {
        loadingText.text = messages[msgIndex];
        yield return null;
        DataManager.I();
        var asyncLoadLevel = Resources.LoadAsync("UILibrary");
        while (!asyncLoadLevel.isDone)
        {
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.25f);
        DataManager.I().uiLibrary= asyncLoadLevel.asset as UILibrary;
        yield return new WaitForSecondsRealtime(0.25f);
    }

    IEnumerator LoadServices(int msgIndex)
    {
        loadingText.text = messages[msgIndex];
        yield return null;
        GameObject gb = new GameObject();
        gb.name = "Services";
        ServiceManager services = gb.AddComponent<ServiceManager>();
        yield return new WaitForSecondsRealtime(0.25f);
        // The stage waits on the value Initialize returns; the meter is then set to 1 directly,
        // since this stage reports no progress.
        yield return services.Initialize();
        meter.fillAmount = 1;
        yield return new WaitForSecondsRealtime(0.25f);
    }

    IEnumerator LoadItems(int msgIndex)
    {
        loadingText.text = messages[msgIndex];
        yield return null;
        DataManager.I();
        var asyncLoadLevel = Resources.LoadAsync("ItemLibrary");
        while (!asyncLoadLevel.isDone)
        {
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.25f);
        DataManager.I().itemLibrary= asyncLoadLevel.asset as ItemLibrary;
        yield return new WaitForSecondsRealtime(0.25f);
    }

    IEnumerator LoadAudio(int msgIndex)
    {
        loadingText.text = messages[msgIndex];
        yield return null;

        var asyncLoadLevel = Resources.LoadAsync("AudioLibrary");
        while (!asyncLoadLevel.isDone)
        {
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.25f);
        DataManager.I().audioLibrary = asyncLoadLevel.asset as AudioLibrary;
        yield return new WaitForSecondsRealtime(0.25f);
    }

    IEnumerator LoadGame(int msgIndex)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        loadingText.text = messages[msgIndex];
        yield return null;
        StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(1,0,FadeInFadeOut.fademode.alpha));
        // The scene load starts only once the screen is fully black.
        while(!FadeInFadeOut.TotallyBlack()){yield return null;}
        var asyncLoadLevel = SceneManager.LoadSceneAsync("NewMainMenu");
        while (!asyncLoadLevel.isDone){
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
    }

    IEnumerator LoadReferences(int msgIndex)
    {
        // In the editor this stage shows a fixed label instead of message 2.
        if(Application.isEditor)
        {
            loadingText.text = "Loading references";
        }
        else
        {
            loadingText.text = messages[msgIndex];
        }
        
        yield return null;

        var asyncLoadLevel = Resources.LoadAsync("SaveableReferencesList");
        while (!asyncLoadLevel.isDone)
        {
            meter.fillAmount = asyncLoadLevel.progress;
            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.25f);
        DataManager.I().saveRefs= asyncLoadLevel.asset as SaveableReferencesList;
        yield return new WaitForSecondsRealtime(0.25f);
    }
}
