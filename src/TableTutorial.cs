using UnityEngine;

/// <summary>
/// One tutorial table row; LevelMin and LevelMax bound the player levels at which it unlocks.
/// </summary>
public class TableTutorial
{
    /// <summary>
    /// 型
    /// </summary>
    public string Kind;

	/// <summary>
	/// 開放レベル下限
	/// </summary>
	public int LevelMin;

	/// <summary>
	/// 開放レベル上限
	/// </summary>
	public int LevelMax;

    /// <summary>
    /// メッセージ
    /// </summary>
    public string TextKey;

    /// <summary>
    /// 引数
    /// </summary>
    public long Data;

    /// <summary>
    /// チュートリアルの種類
    /// </summary>
    public TutKind KindType;
}
