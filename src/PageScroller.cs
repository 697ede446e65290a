using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the pages of a selection screen, one page per item, and marks the page shown in a row of
/// dots.
/// </summary>
public abstract class PageScroller : MonoBehaviour
{
    public Transform container, dotContainer;
    public Sprite dotSprite, selectedDotSprite;
    internal int page;

    // Shows item i on the screen.
    protected abstract void Show(int i);

    public void NextPage()
    {
        Turn(page + 1);
    }

    public void PreviousPage()
    {
        Turn(page - 1);
    }

    // The arrows stop at the first and the last page.
    void Turn(int i)
    {
        if (i < 0 || i >= container.childCount) return;
        SetPage(i);
        SetPageSelection(i);
    }

    internal void SetPage(int i)
    {
        page = i;
        Show(i);
    }

    internal void SetPageSelection(int i)
    {
        int j = 0;
        foreach (Transform dot in dotContainer)
        {
            dot.GetComponent<Image>().sprite = j++ == i ? selectedDotSprite : dotSprite;
        }
    }
}

public class HeroScroller : PageScroller
{
    protected override void Show(int i) { UI.manager.SetHeroDataUI(i); }
}

public class LevelScroller : PageScroller
{
    protected override void Show(int i) { UI.manager.SetLevelDataUI(i); }
}

public class BallScroller : PageScroller
{
    protected override void Show(int i) { UI.manager.SetBallDataUI(i); }
}
