public class PawnUIInfo
{
	// 캐릭터 인덱스
	public int charTableIndex;
	// 보유 여부
	public bool possession;
}
