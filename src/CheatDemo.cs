/*
 * Debug handlers for this panel. They set coins and stars directly from typed text, delete all
 * saved prefs and reload the main scene, or show and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class CheatDemo : MonoBehaviour
{
	public GameObject cheetDemo;

    public void OnGoldChange(string val)
    {
        int valInt = 0;
        // Text that does not parse as an int is ignored. The stored value and the label stay
        // unchanged.
        if(int.TryParse(val, out valInt))
        {
            Data.manager.coins = valInt;
            UI.manager.coinsText.text = val;
        }
    }

    public void OnGemsChange(string val)
    {
        int valInt = 0;
        if (int.TryParse(val, out valInt))
        {
            Data.manager.stars = valInt;
            UI.manager.starsText.text = val;
        }
    }

    public void ResetPrefs()
    {
        ObscuredPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
    }

	public void Enable(bool enable)
	{
		cheetDemo.SetActive(enable);
	}
}
