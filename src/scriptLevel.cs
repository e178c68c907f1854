/*
 * A plain data holder pairing a level name with an integer ID.
 */
using UnityEngine;

public sealed class scriptLevel
{
    public string m_name = string.Empty;

    public int m_iD;
}
