/*
 * Holds one notice as a plain title and contents string pair.
 */
using UnityEngine;

public class GameNoticeInfo
{
    public string title;
    public string contents;
}
