/*
 * Shows or hides a menu panel and quits the application, for UI buttons to call.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public GameObject menuPanel;

    public void ShowPanel()
    {
        menuPanel.SetActive(true);
    }

    public void HidePanel()
    {
        menuPanel.SetActive(false);
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
