/*
 * Only button ID 0 does anything, loading the main menu; other IDs are ignored.
 */
using UnityEngine;

public sealed class scriptCreditsButtons : MonoBehaviour
{
    public int m_iD; // 0Credits, 1Homepage, 2Facebook, 3Twitter

    void OnClick()
    {
        switch(m_iD)
        {
            case 0:
            {
                Application.LoadLevel("sceneMainMenu");
                break;
            }
        }
    }
}
