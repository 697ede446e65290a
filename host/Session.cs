/*
 * Program hands each input line to Run, which splits it into a verb and up to two arguments,
 * changes the engine's input, screen or ad state, and then advances one step. A click goes through
 * Click, which finds a component type and a public method by name and invokes it; show builds a
 * text report from the scene's managers. The result is empty unless the verb is unknown, a click
 * target is missing, or show is asked. The constructor must run first, since it resets the engine
 * and loads the scene the other methods read. End pauses the application, which is when Data
 * saves.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;
using AppAdvisory.social;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Plays Unity's part: loads the scene "main" and runs the player's commands on it, one frame
/// per input.
/// </summary>
public class Session
{
    /// <summary>
    /// The prefs path and the scene builder are set before LoadScene, so Data's Awake reads the
    /// file named on the command line.
    /// </summary>
    public Session(string prefsPath)
    {
        // A new run of the program: the stand-ins start afresh too
        Engine.Reset();
        // Ad, leaderboard and Android call records are cleared, so a new Session in the same
        // process starts from zero counts.
        RewardBasedVideoAd.closeEarly = false;
        InterstitialAd.shown = LeaderboardManager.timesShown = 0;
        AndroidJavaObject.calls.Clear();
        ObscuredPrefs.path = prefsPath;
        SceneManager.builders["main"] = MainScene.Build;
        SceneManager.LoadScene("main");
    }

    static float F(string s)
    {
        // Invariant culture, so "0.5" parses as one half whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public string Run(string line)
    {
        // The line splits into at most three parts, so the last keeps its spaces: "click UI.Foo a
        // b" gives "click", "UI.Foo" and "a b". Empty and blank lines give no parts.
        string[] a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (a.Length == 0) return "";
        switch (a[0])
        {
            case "click": return Click(a[1].Split('.'), a.Length > 2 ? a[2] : "");
            case "touch":
                // The first touch begins a press; any later touch while one is held is a move that
                // replaces finger 0. A missing coordinate throws, which Program reports as an
                // error line.
                Touch t = new Touch { fingerId = 0, phase = Input.touches.Count == 0 ? TouchPhase.Began : TouchPhase.Moved,
                    position = new Vector2(F(a[1]), F(a[2])) };
                if (Input.touches.Count == 0) Input.touches.Add(t);
                else Input.touches[0] = t;
                break;
            case "release":
                // The touch is kept with phase Ended rather than removed.
                if (Input.touches.Count > 0)
                {
                    Touch r = Input.touches[0];
                    r.phase = TouchPhase.Ended;
                    Input.touches[0] = r;
                }
                break;
            // Only escape is known. Any other key, or a bare "key", falls to the unknown-command
            // answer.
            case "key" when a.Length > 1 && a[1] == "escape":
                Input.keysDown.Add(KeyCode.Escape);
                break;
            case "pause":
            case "resume":
                // Data saves its progress when the pause arrives with true.
                Engine.ApplicationPause(a[0] == "pause");
                break;
            case "wait":
                // At time scale 0 a frame still counts its unscaled step
                for (float left = F(a[1]); left > 0.0001f;)
                {
                    // Each step uses up fixedDeltaTime scaled by timeScale: with a step of 0.02,
                    // "wait 1" runs 50 steps at scale 1 and 25 at scale 2. The 0.0001 margin keeps
                    // float rounding from adding one extra step.
                    left -= Time.fixedDeltaTime * (Time.timeScale > 0 ? Time.timeScale : 1);
                    Engine.Step();
                }
                return "";
            case "video" when a.Length > 1:
                // Anything other than "early" clears the flag. No frame runs for this command.
                RewardBasedVideoAd.closeEarly = a[1] == "early";
                return "";
            case "screen":
                Screen.width = int.Parse(a[1]);
                Screen.height = int.Parse(a[2]);
                break;
            case "show": return Show();
            default: return "unknown command: " + line + "\n";
        }
        // touch, release, key, pause, resume and screen all fall through to here, and each runs
        // exactly one step.
        Engine.Step();
        return "";
    }

    // What a button's onClick does: a public method of the scene's component of that type.
    string Click(string[] cm, string arg)
    {
        // The name must be a full type name in the game's assembly. Engine.Find is called through
        // reflection because the type is only known at run time.
        Type type = typeof(UI).Assembly.GetType(cm[0]);
        Component c = type == null || !type.IsSubclassOf(typeof(Component)) ? null
            : (Component)typeof(Engine).GetMethod("Find").MakeGenericMethod(type).Invoke(null, null);
        // Only the first two dot-separated parts are used, type then method, and GetMethod finds
        // public methods only.
        MethodInfo m = c == null || cm.Length < 2 ? null : type.GetMethod(cm[1]);
        if (m == null) return "no such component or method: " + string.Join(".", cm) + "\n";
        ParameterInfo[] ps = m.GetParameters();
        // Only the first parameter gets a value, converted from the text: "3" becomes the int 3,
        // and a missing argument is the empty string.
        object[] args = ps.Length == 0 ? null : new object[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
        // DoNotWrapExceptions lets the method's own exception message reach Program's error line,
        // rather than a TargetInvocationException.
        m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        Engine.Step();
        return "";
    }

    // Shown to the player: active, and no canvas group above it hidden. Hp bars show in the grid.
    static bool Seen(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) return false;
        for (; t != null; t = t.parent)
        {
            CanvasGroup cg = t.GetComponent<CanvasGroup>();
            // && binds before ||, so an object is hidden by any group on its chain with alpha
            // below 1, or by lying under the hp bar pool.
            if (cg != null && cg.alpha < 1 || t == UI.manager.hpBarPooler.transform) return false;
        }
        return true;
    }

    static string V(Vector3 v)
    {
        // Coordinates print with two decimals in invariant culture: a ball at (1.234, −5) prints
        // as (1.23, -5.00).
        return FormattableString.Invariant($"({v.x:0.00}, {v.y:0.00})");
    }

    string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("state: " + BackButton.manager.gameState + ", time scale " + Time.timeScale);
        StringBuilder groups = new StringBuilder("shown:");
        // Texts are printed only when non-empty. Group names are added only for objects with their
        // own CanvasGroup that pass Seen, in scene order.
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (!Seen(go.transform)) continue;
            TextMeshProUGUI ugui = go.GetComponent<TextMeshProUGUI>();
            TextMeshPro tmp = go.GetComponent<TextMeshPro>();
            string text = ugui != null ? ugui.text : tmp != null ? tmp.text : null;
            if (!string.IsNullOrEmpty(text)) sb.AppendLine("  " + go.name + ": " + text);
            if (go.GetComponent<CanvasGroup>() != null) groups.Append(" " + go.name);
        }
        UI ui = UI.manager;
        // These popups have no group of their own, so each is checked one by one and added to the
        // same shown line.
        foreach (GameObject popup in new[] { ui.gameOverPopup, ui.welcomeBackPopup, ui.tutorial, ui.rewardWrapper, IAP.manager.popup, Engine.Find<CheatDemo>().cheetDemo })
            if (Seen(popup.transform)) groups.Append(" " + popup.name);
        sb.AppendLine(groups.ToString());
        // The pictures of the shown selection or gift screen; "(off)" for a button that can't be pressed
        foreach (Image i in new[] { ui.heroName, ui.heroSelectedImage, ui.levelNameImage, ui.levelSelectedImage,
            ui.ballNameImage, ui.ballSelectedImage, ui.rewardImage })
            if (Seen(i.transform)) sb.AppendLine("  " + i.name + ": " + i.sprite?.name + (i.GetComponent<Button>()?.interactable == false ? " (off)" : ""));
        foreach (Transform t in new[] { ui.heroSelectionContainer, ui.heroSelectionDotContainer, ui.levelSelectionContainer,
            ui.levelSelectionDotContainer, ui.ballSelectionContainer, ui.ballSelectionDotContainer })
            if (Seen(t)) sb.AppendLine("  " + t.name + ": " + string.Join(" ", t.Cast<Transform>().Select(c => c.GetComponent<Image>().sprite?.name)));
        sb.AppendLine("chosen: " + Hero.manager.selectedHero.name.name + ", " + Level.manager.selectedLevel.nameSprite.name + ", "
            + Ball.manager.selectedBall.sprite.name);
        // Only game backgrounds are checked, so the title background never appears. Clouds are
        // named with their local x.
        sb.AppendLine("scenery: " + RandomBG.manager.gameBGs.FirstOrDefault(b => b.activeSelf)?.name + string.Concat(Engine.SceneObjects()
            .Where(g => g.GetComponent<CloudAnimation>() != null).Select(g => FormattableString.Invariant($", {g.name} x {g.transform.localPosition.x:0.00}"))));
        Rect r = Camera.main.rect;
        sb.AppendLine(FormattableString.Invariant($"camera rect: x {r.x:0.00} y {r.y:0.00} w {r.width:0.00} h {r.height:0.00}"));
        MyAudio audio = MyAudio.manager;
        // The music source is appended to the pooled ones, so both kinds are listed by clip name
        // while playing.
        sb.AppendLine("playing: " + string.Join(" ", audio.audioSourcePooler.pooledSources.Append(audio.musicSource)
            .Where(s => s.isPlaying).Select(s => s.clip.name)));
        sb.AppendLine("android calls: " + string.Join(" ", AndroidJavaObject.calls) + "; leaderboard shown " + LeaderboardManager.timesShown
            + "; interstitials shown " + InterstitialAd.shown);
        Hero hero = Hero.manager;
        sb.AppendLine("hero at " + V(hero.anim.transform.position) + (hero.lineRenderer.enabled ? ", aiming at " + V(hero.target.transform.position) : "")
            + ", balls:" + string.Concat(hero.cannonPooler.pooledObjects.Where(b => b.activeSelf).Select(b => " " + V(b.transform.position))));
        MoveDownMonsters grid = MoveDownMonsters.manager;
        sb.AppendLine("grid: " + grid.lineNumber + " lines made");
        // Monsters are listed highest line first, then by column within a line. TrimEnd drops the
        // trailing space when a monster's sprite is null.
        foreach (MonsterHealth m in grid.monstersOnScreen.OrderByDescending(m => m.lineNumber).ThenBy(m => m.columnNumber))
            sb.AppendLine(("  line " + m.lineNumber + " column " + m.columnNumber + " " + m.monsterSize + " health " + m.health + " " + m.itemType
                + " " + m.GetComponent<SpriteRenderer>().sprite?.name).TrimEnd());
        return sb.ToString();
    }

    public void End()
    {
        // A final pause with true, so Data saves before the program exits.
        Engine.ApplicationPause(true);
    }
}
