/*
 * A click on a button with m_iD 0 loads the main menu.
 */
using UnityEngine;

public sealed class scriptInstructionsButtons : MonoBehaviour
{
    public int m_iD = 0;

    private void OnClick()
    {
        if (m_iD == 0)
        {
            Application.LoadLevel("sceneMainMenu");
        }
    }
}
